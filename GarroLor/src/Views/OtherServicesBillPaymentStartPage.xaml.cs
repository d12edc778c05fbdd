/*
 * Xamarin.Forms page with empty Prism navigation hooks; its one behaviour is storing "back" as the
 * current page through its own DataAccess when the back button is pressed.
 */
using GarroLor.Database;
using Prism.Navigation;
using Xamarin.Forms;

namespace GarroLor.Views
{
    public partial class OtherServicesBillPaymentStartPage : ContentPage, INavigatedAware
    {
        protected DataAccess _dataAccess = new DataAccess();

        public OtherServicesBillPaymentStartPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Stored before the base call, so it happens whatever the base returns.
            _dataAccess.SetCurrentPage("back");
            return base.OnBackButtonPressed();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {

        }
    }
}
