/*
 * Shows a card password entry that starts masked and whose masking flips from an icon handler, and
 * records "back" through DataAccess when the back button is pressed or navigation leaves the page.
 * Of the Prism INavigationAware callbacks, only OnNavigatedFrom does any work.
 */
using GarroLor.Database;
using Prism.Navigation;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherServicesPurchaseAuthorizationPage : ContentPage, INavigationAware
    {
        protected DataAccess _dataAccess;
       
        public OtherServicesPurchaseAuthorizationPage() 
        {
            _dataAccess = new DataAccess();

            InitializeComponent();

            // The entry starts masked so that it matches the icon set on the next line, which is
            // the same icon ShowPass uses for the masked state.
            SenhaCartao.IsPassword = true;
            Eye.Source = new FontImageSource() { FontFamily = "FAS", Glyph = "\uF06E", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
        }

        protected override bool OnBackButtonPressed()
        {
            // The page is recorded before the base handler runs, whatever that handler returns.
            _dataAccess.SetCurrentPage("back");
            
            return base.OnBackButtonPressed();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("back");
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        public void ShowPass(object sender, EventArgs e)
        {
            // Each call flips the masking, and the branch below then picks the icon for the new
            // state.
            SenhaCartao.IsPassword = !SenhaCartao.IsPassword;

            if (SenhaCartao.IsPassword)
                Eye.Source = new FontImageSource() { FontFamily = "FAS", Glyph = "\uF06E", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
            else
                Eye.Source = new FontImageSource() { FontFamily = "FAS", Glyph = "\uF070", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
        }
    }
}
