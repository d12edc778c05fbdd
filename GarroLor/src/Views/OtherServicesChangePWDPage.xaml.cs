/*
 * Code-behind for a password-change form with three masked text fields: the current password, a
 * new password and its confirmation. The constructor masks all three fields, links the Return key
 * to move focus through them in order, and gives each field's icon its masked-state glyph. Three
 * click handlers each switch one field between hidden and visible text and swap its icon to match.
 * Leaving the page, whether by the back button or through Prism navigation, records "back" through
 * DataAccess.
 */
using System;
using GarroLor.Database;
using GarroLor.Models;
using GarroLor.Resources;
using Prism.Navigation;
using Prism.Services;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class OtherServicesChangePWDPage : ContentPage, INavigationAware
    {
        /// <summary>
        /// Created once per page in the constructor; the shown code uses it only to record the
        /// current page when the user leaves.
        /// </summary>
        protected DataAccess _dataAccess;

        public OtherServicesChangePWDPage()
        {
            _dataAccess = new DataAccess();

            InitializeComponent();

            // Return on the current-password field moves to the new one, and from there to the
            // confirmation field, which gets no ReturnCommand here.
            SenhaAtual.ReturnCommand = new Command(() => NovaSenha.Focus());
            NovaSenha.ReturnCommand = new Command(() => NovaSenhaConfirmada.Focus());

            // All three fields start masked, which matches the masked-state glyph given to each
            // icon below.
            SenhaAtual.IsPassword = true;
            NovaSenha.IsPassword = true;
            NovaSenhaConfirmada.IsPassword = true;

            // The handlers show this glyph while the field is masked and the other glyph while it
            // is visible.
            Eye1.Source = new FontImageSource { FontFamily = "FAS", Glyph = "\uf06e", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
            Eye2.Source = new FontImageSource { FontFamily = "FAS", Glyph = "\uf06e", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
            Eye3.Source = new FontImageSource { FontFamily = "FAS", Glyph = "\uf06e", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
        }

        /// <summary>
        /// Records "back" before the base class handles the back press.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            _dataAccess.SetCurrentPage("back");
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Records "back" on any navigation away from this page, not only a back press.
        /// </summary>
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

        /// <summary>
        /// Flips the masking on the current-password field, then sets the icon from the new state,
        /// so repeated taps alternate both.
        /// </summary>
        public void ShowPass1(System.Object sender, System.EventArgs e)
        {
            SenhaAtual.IsPassword = !SenhaAtual.IsPassword;

            if (SenhaAtual.IsPassword)
                Eye1.Source = new FontImageSource { FontFamily = "FAS", Glyph = "\uf06e", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
            else
                Eye1.Source = new FontImageSource { FontFamily = "FAS", Glyph = "\uf070", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
        }

        /// <summary>
        /// Same toggle as ShowPass1, for the new-password field and its icon.
        /// </summary>
        public void ShowPass2(System.Object sender, System.EventArgs e)
        {
            NovaSenha.IsPassword = !NovaSenha.IsPassword;

            if (NovaSenha.IsPassword)
                Eye2.Source = new FontImageSource { FontFamily = "FAS", Glyph = "\uf06e", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
            else
                Eye2.Source = new FontImageSource { FontFamily = "FAS", Glyph = "\uf070", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
        }

        /// <summary>
        /// Same toggle, for the confirmation field and its icon.
        /// </summary>
        public void ShowPass3(System.Object sender, System.EventArgs e)
        {
            NovaSenhaConfirmada.IsPassword = !NovaSenhaConfirmada.IsPassword;

            if (NovaSenhaConfirmada.IsPassword)
                Eye3.Source = new FontImageSource { FontFamily = "FAS", Glyph = "\uf06e", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
            else
                Eye3.Source = new FontImageSource { FontFamily = "FAS", Glyph = "\uf070", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
        }
    }
}
