using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SavedCardsLoginPage : ContentPage
    {
        /// <summary>
        /// Code-behind only loads XAML; Prism autowires the view model.
        /// </summary>
        public SavedCardsLoginPage()
        {
            // Must run first; compiled XAML builds every control here.
            InitializeComponent();
        }
    }
}
