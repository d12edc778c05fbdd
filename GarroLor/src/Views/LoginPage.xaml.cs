/*
 * Code-behind for the login page. It masks the password field, hands its access button to the view
 * model through a static member, and resets the button caption to "Acessar" on each navigation
 * callback. A click disables the button and shows "Acessando..." only when both the number and
 * password fields have text. Pressing Return in the number field moves focus to the password
 * field.
 */
using GarroLor.Resources;
using GarroLor.ViewModels;

using Prism.Navigation;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage, INavigationAware
    {
        /// <summary>
        /// Turns true on the first click. Nothing in this class sets it back.
        /// </summary>
        private bool _buttonClicked = false;
        private readonly Button botao;

        public LoginPage()
        {
            if (Device.RuntimePlatform == Device.iOS)
                NavigationPage.SetBackButtonTitle(this, "Voltar");

            InitializeComponent();

            // Assigned through the type name, so view-model code can reach this page's button
            // without holding a page reference.
            LoginPageViewModel.btnAcessar = btnAcessar;

            botao = this.FindByName<Button>("btnAcessar");

            Numero.ReturnCommand = new Command(() => ip());
            Senha.IsPassword = true;
            // This first glyph goes with the masked state set just above. ShowPass swaps it when
            // the mask toggles.
            Eye.Source = new FontImageSource() { FontFamily = "FAS", Glyph = "\uf06e", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            botao.Text = "Acessar";
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            botao.Text = "Acessar";
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            botao.Text = "Acessar";
        }

        private void BtnAcessar_Clicked(object sender, System.EventArgs e)
        {
            var button = (Button)sender;

            //Caso o botão não tenha sido clickado
            if (!_buttonClicked)
            {
                _buttonClicked = !_buttonClicked;
                button.IsEnabled = false;
            }

            // Text must be neither null nor empty, which already makes both lengths at least one.
            if (Numero.Text != null && Numero.Text != "" &&
                Senha.Text != null && Senha.Text != "" &&
                Numero.Text.Length > 0 && Senha.Text.Length > 0)
            {
                button.Text = "Acessando...";
            }
        }

        private void ip()
        {
            Senha.Focus();
        }

        public void ShowPass(object sender, System.EventArgs e)
        {
            Senha.IsPassword = !Senha.IsPassword;

            // Runs after the flip, so a masked field gets the first glyph again and visible text
            // gets the second.
            if (Senha.IsPassword)
            {
                Eye.Source = new FontImageSource() { FontFamily = "FAS", Glyph = "\uf06e", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
            }
            else
            {
                Eye.Source = new FontImageSource() { FontFamily = "FAS", Glyph = "\uf070", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
            }
        }
    }
}
