/*
 * Saved-cards page wired into Prism navigation that reports "back" to its DataAccess whenever the
 * user leaves, whether by the hardware back button or any navigation away.
 */
using GarroLor.Database;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SavedCardsListPage : ContentPage, INavigationAware
    {
        protected DataAccess _dataAccess = new DataAccess();
        
        public SavedCardsListPage()
        {
            InitializeComponent();
        }
        protected override bool OnBackButtonPressed()
        {
            // The marker is recorded before the base handler runs, so it is set whatever the base
            // call returns.
            _dataAccess.SetCurrentPage("back");
            return base.OnBackButtonPressed();
        }

        #region INavigationAware implementation

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Runs for every departure from this page, not only back navigation.
            _dataAccess.SetCurrentPage("back");
            //Page has been navigated from
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            //Page has been navigated to
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            //Page is about to navigate to
        }

        #endregion
    }
}
