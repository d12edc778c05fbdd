/*
 * Holds no logic of its own: InitializeComponent builds the compiled XAML view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoresFilterPage : ContentPage
    {
        public StoresFilterPage()
        {
            InitializeComponent();
        }
    }
}
