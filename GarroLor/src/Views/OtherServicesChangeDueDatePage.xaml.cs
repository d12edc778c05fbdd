/*
 * Xamarin.Forms page that passes "back" to the data access SetCurrentPage call when the back
 * button is pressed or Prism navigates away; arriving on the page does nothing.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherServicesChangeDueDatePage : ContentPage, INavigationAware
    {
        protected Database.DataAccess _dataAccess = new Database.DataAccess();
        public OtherServicesChangeDueDatePage()
        {
            InitializeComponent();
        }
        protected override bool OnBackButtonPressed()
        {
            // This runs before the base handler, so it happens whether or not the base call
            // cancels the back navigation.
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
    }
}
