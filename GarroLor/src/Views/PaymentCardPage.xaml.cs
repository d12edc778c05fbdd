/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentCardPage : ContentPage
    {
        public PaymentCardPage()
        {
            // Builds the controls declared in XAML.
            InitializeComponent();
        }
    }
}
