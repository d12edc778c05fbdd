/*
 * Masks the SenhaCartao entry when the page is built and lets ShowPass switch the masking on and
 * off, changing the Eye icon glyph to match. Leaving the page, by back button or by navigation,
 * records "back" through DataAccess.SetCurrentPage.
 */
using GarroLor.Database;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherServicesPayQrCodePage : ContentPage
    {
        protected DataAccess _dataAccess;

        public OtherServicesPayQrCodePage()
        {
            _dataAccess = new DataAccess();

            InitializeComponent();

            SenhaCartao.IsPassword = true;

            Eye.Source = new FontImageSource { FontFamily = "FAS", Glyph = "\uF06E" };
            ((FontImageSource)Eye.Source).Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor);
        }

        protected override bool OnBackButtonPressed()
        {
            // Records "back" before the base handler decides whether the press is consumed.
            _dataAccess.SetCurrentPage("back");

            return base.OnBackButtonPressed();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("back");
        }

        public void OnNavigatedTo(INavigationParameters parameters) { }

        public void OnNavigatingTo(INavigationParameters parameters) { }

        public void ShowPass(object sender, EventArgs e)
        {
            // The state is flipped first, so the branch below reads the new state. Each branch
            // builds a fresh FontImageSource, which is why the colour is set again.
            SenhaCartao.IsPassword = !SenhaCartao.IsPassword;

            if (SenhaCartao.IsPassword)
            {
                Eye.Source = new FontImageSource { FontFamily = "FAS", Glyph = "\uF06E" };
                ((FontImageSource)Eye.Source).Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor);
            }
            else
            {
                Eye.Source = new FontImageSource { FontFamily = "FAS", Glyph = "\uF070" };
                ((FontImageSource)Eye.Source).Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor);
            }
        }
    }
}
