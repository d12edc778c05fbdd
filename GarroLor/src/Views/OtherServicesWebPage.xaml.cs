/*
 * A Xamarin.Forms page whose whole layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherServicesWebPage : ContentPage
    {
        public OtherServicesWebPage()
        {
            // Builds the XAML-declared content into this page.
            InitializeComponent();
        }
    }
}
