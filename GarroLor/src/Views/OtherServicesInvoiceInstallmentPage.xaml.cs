/*
 * Passes "back" to DataAccess.SetCurrentPage whenever the hardware back button is pressed or Prism
 * navigates away from this page; the hooks for arriving at the page do nothing.
 */
using GarroLor.Database;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherServicesInvoiceInstallmentPage : ContentPage, INavigationAware
    { 
        protected DataAccess _dataAccess = new DataAccess();

        public OtherServicesInvoiceInstallmentPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {

            _dataAccess.SetCurrentPage("back");

            // The base result decides whether the back press is consumed, so default back
            // navigation still runs after recording.
            return base.OnBackButtonPressed();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // This covers leaving the page without the back button.
            _dataAccess.SetCurrentPage("back");
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
