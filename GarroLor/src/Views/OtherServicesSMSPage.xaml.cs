/*
 * Code-behind for a Xamarin.Forms page that passes its radio group to the view model through a
 * static property when built, and records "back" through DataAccess whenever the page is left by
 * the back button or by Prism navigation.
 */
using Prism.Navigation;
using GarroLor.Database;
using GarroLor.ViewModels;
using Plugin.InputKit.Shared.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherServicesSMSPage : ContentPage, INavigationAware
    {
        protected DataAccess _dataAccess = new DataAccess();

        public OtherServicesSMSPage()
        {
            InitializeComponent();
            // The property is static, so each newly built page replaces the group reference stored
            // by any earlier instance.
            OtherServicesSMSPageViewModel.RadioGroup = AlertaRadioGroup;
        }

        protected override bool OnBackButtonPressed()
        {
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
