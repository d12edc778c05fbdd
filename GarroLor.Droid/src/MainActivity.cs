using Android.OS;
using Android.Views;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace GarroLor.Droid
{
    /// <summary>
    /// Activity principal: inicia o Xamarin.Forms e carrega o App com o inicializador da plataforma.
    /// </summary>
    public class MainActivity : FormsAppCompatActivity
    {
        public static MainActivity Instance { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            Instance = this;

            base.OnCreate(bundle);

            Forms.Init(this, bundle);

            LoadApplication(new App(new AndroidInitializer()));
        }

        #region Captura de tela

        /// <summary>
        /// Impede a captura da tela (FLAG_SECURE), usado ao exibir o cartão virtual.
        /// </summary>
        public void SetSecure()
        {
            Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
        }

        public void ClearSecure()
        {
            Window.ClearFlags(WindowManagerFlags.Secure);
        }

        #endregion
    }

    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registro dos tipos específicos da plataforma
        }
    }
}
