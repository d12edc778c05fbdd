using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherServicesPayBarCodePage : ContentPage
    {
        public OtherServicesPayBarCodePage()
        {
            // InitializeComponent must run first; it builds the XAML-declared controls this page
            // uses.
            InitializeComponent();
        }


    }
}
