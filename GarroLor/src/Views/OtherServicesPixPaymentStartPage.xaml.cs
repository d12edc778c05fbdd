/*
 * Code-behind for a Xamarin.Forms content page whose only logic is loading its XAML-defined
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace GarroLor.Views
{
    public partial class OtherServicesPixPaymentStartPage : ContentPage
    {
        public OtherServicesPixPaymentStartPage()
        {
            // Builds the controls declared in the page's XAML, so they exist before anything uses
            // them.
            InitializeComponent();
        }
    }
}
