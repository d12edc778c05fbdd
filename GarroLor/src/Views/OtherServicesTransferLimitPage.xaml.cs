/*
 * Page whose only behavior is storing "back" through DataAccess.SetCurrentPage when the back
 * button is pressed or Prism navigates away from it; navigating to it does nothing.
 */
using GarroLor.Database;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherServicesTransferLimitPage : ContentPage, INavigationAware, INavigatedAware
    {
        protected DataAccess _dataAccess = new DataAccess();

        public OtherServicesTransferLimitPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            _dataAccess.SetCurrentPage("back");
            // Base handling still runs after the marker is stored, so the back press is not
            // swallowed.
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
