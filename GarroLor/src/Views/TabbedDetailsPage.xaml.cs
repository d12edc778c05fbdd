/*
 * Tabbed page that records the current screen through DataAccess.SetCurrentPage. Adding an
 * InvoicesPage, LastEntriesPage or PointsPage child stores a matching key, and a back press or
 * navigating away stores "tabbed".
 */
using GarroLor.Database;
using GarroLor.Resources;
using Prism.Navigation;
using GarroLor.Models;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedDetailsPage : TabbedPage, INavigationAware
    {
        protected DataAccess _dataAccess;
        public TabbedDetailsPage()
        {
            // Created before InitializeComponent, because adding the XAML tabs calls OnChildAdded,
            // which uses it.
            _dataAccess = new DataAccess();
            InitializeComponent();

            // Only Android gets tab bar colors from the hex resource parameters; other platforms
            // keep their defaults.
            if (Device.RuntimePlatform == "Android")
            {
                Tabs.BarBackgroundColor = Color.FromHex(GarroLor.Resources.Resources.Parametros.TabbedPageBackgroundColor);
                Tabs.BarTextColor = Color.FromHex(GarroLor.Resources.Resources.Parametros.TabbedPageTextColor);
            }
        }
        protected override void OnChildAdded(Element child)
        {
            // Types are compared exactly, so subclasses don't match, and when several tabs are
            // added the last matching one's key remains.
            if (child.GetType() == typeof(InvoicesPage))
            {
                _dataAccess.SetCurrentPage("invoices_menu");
            }
            if (child.GetType() == typeof(LastEntriesPage))
            {
                _dataAccess.SetCurrentPage("lastentries_menu");
            }
            if (child.GetType() == typeof(PointsPage))
            {
                _dataAccess.SetCurrentPage("points_menu");
            }
            base.OnChildAdded(child);
        }

        protected override bool OnBackButtonPressed()
        {
            // The key is stored before base handling, and the base result is returned unchanged.
            _dataAccess.SetCurrentPage("tabbed");
            return base.OnBackButtonPressed();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // This stores the same key as the back button.
            _dataAccess.SetCurrentPage("tabbed");
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
