/*
 * Code-behind for a Xamarin.Forms page that passes its radio group control to the view model
 * through a static property, and records "back" through DataAccess when the back button is pressed
 * or navigation leaves the page.
 */
using GarroLor.Database;
using GarroLor.ViewModels;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherServicesInvoicePage : ContentPage, INavigationAware
    {
        protected DataAccess _dataAccess = new DataAccess();

        public OtherServicesInvoicePage()
        {
            InitializeComponent();

            // The property is static, so the view model holds the group of the most recently
            // constructed page.
            OtherServicesInvoicePageViewModel.RadioGroup = FaturaRadioGroup;
        }

        protected override bool OnBackButtonPressed()
        {
            _dataAccess.SetCurrentPage("back");
            // "back" is recorded before the base handler decides whether the press is consumed.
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
        
    }
}
