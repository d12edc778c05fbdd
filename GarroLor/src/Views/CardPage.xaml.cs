/*
 * Shows a card page with a masked entry whose masking an icon toggles, and records a fixed page
 * marker through the data access object on leaving. The constructor starts the entry masked with
 * the matching glyph. ShowPass flips the masking and swaps the glyph to match. Both the
 * back-button override and OnNavigatedFrom write the same marker.
 */
using GarroLor.Database;
using GarroLor.Resources;
using Prism.Navigation;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardPage : ContentPage, INavigationAware
    {
        /// <summary>
        /// Created per page instance; here it is only used to record the page marker.
        /// </summary>
        protected DataAccess _databaseAccess;

        public CardPage()
        {
            _databaseAccess = new DataAccess();
            InitializeComponent();
            // Masking is set before the icon so the entry and the glyph below start in agreement.
            SenhaCartao.IsPassword = true;
            this.Eye.Source = new FontImageSource
            {
                FontFamily = "FAS",
                Glyph = "\uf06e",
                Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor)
            };
        }

        protected override bool OnBackButtonPressed()
        {
            // The marker is written before the default back handling runs; navigating away also
            // writes it through OnNavigatedFrom.
            _databaseAccess.SetCurrentPage("back_viewcard");
            return base.OnBackButtonPressed();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            _databaseAccess.SetCurrentPage("back_viewcard");
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        public void ShowPass(object sender, EventArgs e)
        {
            // The glyph is chosen from the new state: masked shows the first glyph, unmasked shows
            // the second.
            SenhaCartao.IsPassword = !SenhaCartao.IsPassword;
            if (SenhaCartao.IsPassword)
            {
                this.Eye.Source = new FontImageSource
                {
                    FontFamily = "FAS",
                    Glyph = "\uf06e",
                    Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor)
                };
            }
            else
            {
                this.Eye.Source = new FontImageSource
                {
                    FontFamily = "FAS",
                    Glyph = "\uf070",
                    Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor)
                };
            }
        }
    }
}
