/*
 * Shows a XAML-defined page that tells its own DataAccess instance the current page is "back" when
 * the user leaves, by the hardware back button or a Prism navigation away; arriving records
 * nothing.
 */
using GarroLor.Database;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherServicesPage : ContentPage, INavigationAware
    {
        protected DataAccess _dataAccess = new DataAccess();

        public OtherServicesPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Set before the base handler runs, so it is recorded even if that handler keeps the
            // page open.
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
