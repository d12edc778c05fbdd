/*
 * Xamarin.Forms page whose content is defined in build-time-compiled XAML; it adds no logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherServicesProofPaymentsPage : ContentPage
    {
        public OtherServicesProofPaymentsPage()
        {
            // Builds the XAML-declared content, which must run before any named element is used.
            InitializeComponent();
        }
    }
}
