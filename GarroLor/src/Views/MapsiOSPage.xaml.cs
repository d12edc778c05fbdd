/*
 * Same flow as MapsPage, but with MapsiOSPageViewModel and the map control named map. Both leave
 * paths also record "stores_map", so the saved page key does not show which map variant was open.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms.Maps;
using GarroLor.Custom;
using GarroLor.Database;
using GarroLor.ViewModels;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapsiOSPage : ContentPage, INavigationAware
    {
        protected DataAccess _dataAccess = new DataAccess();

        public MapsiOSPage()
        {
            InitializeComponent();

            this.BindingContext = new MapsiOSPageViewModel();

            // Static assignment: the last constructed MapsiOSPage decides which map control the
            // view model type uses.
            MapsiOSPageViewModel.Mapa = map;
        }

        protected override bool OnBackButtonPressed()
        {
            _dataAccess.SetCurrentPage("stores_map");

            return base.OnBackButtonPressed();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Prism calls this when navigating away from the page.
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
