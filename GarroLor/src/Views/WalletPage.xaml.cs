/*
 * Code-behind for a Prism-navigated page that writes the marker "back_viewcard" through DataAccess
 * when the user leaves the page by the back button or by navigation.
 */
using GarroLor.Database;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalletPage : ContentPage, INavigatedAware
    {
        protected DataAccess _databaseAccess = new DataAccess();

        public WalletPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Written before the base handler runs, so the marker is stored whatever that call
            // returns.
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
    }
}
