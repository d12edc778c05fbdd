/*
 * Xamarin.Forms content page whose constructor only builds the controls declared in its XAML.
 */
using Xamarin.Forms;

namespace GarroLor.Views
{
    public partial class OtherServicesSynchronizationPage : ContentPage
    {
        public OtherServicesSynchronizationPage()
        {
            InitializeComponent();
        }
    }
}
