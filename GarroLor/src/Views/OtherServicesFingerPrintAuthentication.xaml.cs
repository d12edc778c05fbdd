/*
 * Code-behind for a Xamarin.Forms page that only builds its XAML-declared layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherServicesFingerPrintAuthentication : ContentPage
    {
        public OtherServicesFingerPrintAuthentication()
        {
            // Controls declared in the XAML exist only after this call.
            InitializeComponent();
        }
    }
}
