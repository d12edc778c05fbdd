using GarroLor.Helpers;
using GarroLor.Helpers.Interfaces;
using Plugin.Vibrate;
using Prism.Navigation;
using Syncfusion.DataSource.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardPage : ContentPage, INavigationAware, INavigatedAware
    {
        /// <summary>
        /// Declares INavigationAware and INavigatedAware, yet the navigation callbacks must live in
        /// the other partial file.
        /// </summary>
        public CardPage()
        {
            // Builds the XAML-defined controls, so no named element can be touched before this
            // call.
            InitializeComponent();
        }
    }
}
