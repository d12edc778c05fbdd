/*
 * Code-behind that only builds the view declared in the page's XAML, compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfAcceptPage : ContentPage
    {
        public PdfAcceptPage()
        {
            InitializeComponent();
        }
    }
}
