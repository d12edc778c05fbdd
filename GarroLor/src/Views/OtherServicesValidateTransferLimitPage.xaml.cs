/*
 * Shows a Xamarin.Forms page with a masked card-password entry that the user can reveal or hide by
 * tapping an icon. Whenever the user leaves the page, the marker "back" is written through
 * DataAccess as the current page.
 */
using GarroLor.Database;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherServicesValidateTransferLimitPage : ContentPage, INavigationAware
    {
        protected DataAccess _dataAccess;

        public OtherServicesValidateTransferLimitPage()
        {
            // The page creates its own DataAccess instance, which the leave handlers below use to
            // record the page marker.
            _dataAccess = new DataAccess();

            InitializeComponent();

            // The entry starts masked, so the initial icon must use the same glyph that ShowPass
            // sets for the masked state.
            SenhaCartao.IsPassword = true;
            Eye.Source = new FontImageSource() { FontFamily = "FAS", Glyph = "\uf06e", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
        }

        protected override bool OnBackButtonPressed()
        {
            _dataAccess.SetCurrentPage("back");
            return base.OnBackButtonPressed();
        }
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Navigating away records the same "back" marker that the hardware back button writes.
            _dataAccess.SetCurrentPage("back");
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
           
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }

        public void ShowPass(object sender, System.EventArgs e)
        {
            // The mask is flipped first and the icon is then chosen from the new state, so the
            // icon always matches the entry.
            this.SenhaCartao.IsPassword = !this.SenhaCartao.IsPassword;
            if (this.SenhaCartao.IsPassword)
            {
                this.Eye.Source = new FontImageSource() { FontFamily = "FAS", Glyph = "\uf06e", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
            }
            else
            {
                this.Eye.Source = new FontImageSource() { FontFamily = "FAS", Glyph = "\uf070", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
            }
        }
    }
}
