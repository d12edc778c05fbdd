/*
 * Wires a card-cancellation page's controls to its view model and records navigation away. After
 * the XAML loads, the motive radio group and second-copy checkbox go into static view-model
 * properties. Leaving by the hardware back button or through navigation stores "back" via
 * DataAccess.
 */
using GarroLor.Database;
using Prism.Navigation;
using Xamarin.Forms;
using GarroLor.ViewModels;
using Plugin.InputKit.Shared.Controls;

namespace GarroLor.Views
{
    public partial class OtherServicesCancelCardPage : ContentPage, INavigationAware
    {
        protected DataAccess _dataAccess = new DataAccess();

        public OtherServicesCancelCardPage()
        {
            InitializeComponent();

            // These properties are static, so the view model reads the controls of whichever page
            // instance was constructed most recently.
            OtherServicesCancelCardPageViewModel.RadioGroup = this.MotivoRadioGroup;
            OtherServicesCancelCardPageViewModel.CheckBoxSegundaVia = this.CheckBoxSegundaVia;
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
        public void OnNavigatedTo(INavigationParameters parameters) { }
        public void OnNavigatingTo(INavigationParameters parameters) { }
    }
}
