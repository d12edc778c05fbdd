/*
 * On iOS only, sets the navigation bar colors: a hex background from the Parametros resources and
 * white text.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Mvvm;
using GarroLor.Resources;
using GarroLor.ViewModels;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationMenuPage : NavigationPage
    {
        public NavigationMenuPage ()
        {
            // Android and other platforms keep the default bar colors.
            if(Device.RuntimePlatform == "iOS")
            {
                this.BarBackgroundColor = Color.FromHex(GarroLor.Resources.Resources.Parametros.IosHeaderBackgroundColor);
                this.BarTextColor = Color.White;
            }

            InitializeComponent();
        }
    }
}
