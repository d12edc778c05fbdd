/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled and whose constructor only loads
 * that markup.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvoicePage : ContentPage
    {
        public InvoicePage()
        {
            // Builds the page's XAML-declared controls; named elements stay null until this call
            // runs.
            InitializeComponent();
        }
    }
}
