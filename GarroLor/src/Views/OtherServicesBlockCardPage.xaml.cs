/*
 * Shows a toggle tied to whether the client's account is blocked. Arriving at or leaving the page
 * with status "Bloqueada" stores CanExecute as false and switches the toggle on, while switching
 * it off by hand stores CanExecute as true. Leaving through navigation or the back button records
 * "back" as the current page via DataAccess.
 */
using GarroLor.Database;
using Prism.Navigation;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static GarroLor.Models.Acesso;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherServicesBlockCardPage : ContentPage, INavigatedAware
    {
        protected DataAccess _dataAccess = new DataAccess();

        public OtherServicesBlockCardPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            _dataAccess.SetCurrentPage("back");
            return base.OnBackButtonPressed();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("back");

            if (Cliente.Conta.StatusConta.Equals("Bloqueada"))
            {
                Preferences.Set("CanExecute", false);
                // If this change raises Toggled, the handler writes nothing, because the toggle is
                // now on.
                toggled.IsToggled = true;
            }
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (Cliente.Conta.StatusConta.Equals("Bloqueada"))
            {
                Preferences.Set("CanExecute", false);
                toggled.IsToggled = true;
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }

        private void toggled_Toggled(object sender, ToggledEventArgs e)
        {
            // Only switching off writes a value, so turning the toggle on leaves CanExecute
            // unchanged.
            if (!toggled.IsToggled)
            {
                Preferences.Set("CanExecute", true);
            }
        }
    }
}
