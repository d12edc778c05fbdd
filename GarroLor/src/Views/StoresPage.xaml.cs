/*
 * Xamarin.Forms page code-behind that records "stores_list" as the current page through its own
 * DataAccess instance, both when the back button is pressed and when Prism navigates away.
 */
using Prism.Navigation;
using Xamarin.Forms;

using GarroLor.Database;
using Prism.Navigation;

namespace GarroLor.Views
{
	public partial class StoresPage : ContentPage, INavigationAware
	{
		protected DataAccess _dataAccess = new DataAccess();
		public StoresPage()
		{
			InitializeComponent();
		}


		protected override bool OnBackButtonPressed()
		{
            // This runs before the base call, so it happens whether or not the base handler
            // consumes the back press.
            _dataAccess.SetCurrentPage("stores_list");

            return base.OnBackButtonPressed();
		}

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("stores_list");
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
