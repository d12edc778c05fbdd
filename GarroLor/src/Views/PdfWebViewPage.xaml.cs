/*
 * The constructor just loads the XAML-defined layout, which XamlCompilation compiles at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfWebViewPage : ContentPage
    {
        public PdfWebViewPage()
        {
            InitializeComponent();
        }
    }
}
