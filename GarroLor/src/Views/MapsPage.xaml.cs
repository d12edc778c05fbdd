/*
 * Hosts the stores map screen: the constructor builds the XAML, binds a new MapsPageViewModel and
 * passes the StoresMap control to it. Leaving the page, by back button or by navigation, records
 * "stores_map" through DataAccess.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Mvvm;
using Prism.Navigation;
using GarroLor.Custom;
using GarroLor.Database;
using GarroLor.ViewModels;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapsPage : ContentPage, INavigationAware
    {
        protected DataAccess _dataAccess = new DataAccess();

        public MapsPage()
        {
            InitializeComponent();

            this.BindingContext = new MapsPageViewModel();

            // Mapa is static, so it runs only after InitializeComponent creates StoresMap, and
            // each new page replaces the map the view model type holds.
            MapsPageViewModel.Mapa = StoresMap;
        }

        protected override bool OnBackButtonPressed()
        {
            // Records the page before the default back handling runs.
            _dataAccess.SetCurrentPage("stores_map");

            return base.OnBackButtonPressed();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("stores_map");
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            
        }
    }
}
