using GarroLor.Converters;
using GarroLor.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvoicesPage : ContentPage
    {
        /// <summary>
        /// Builds the XAML-declared layout first, then assigns the page's tab icon according to the
        /// running platform.
        /// </summary>
        public InvoicesPage()
        {
            InitializeComponent();
            // Only iOS and Android are handled; on any other platform IconImageSource is left
            // unset.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // iOS takes its icon color from TabbedIconColorIOS, while the glyph, font
                    // family and title-based size match the Android branch.
                    this.IconImageSource = new FontImageSource { FontFamily = "MD", Glyph = "\uDB80\uDDC1", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.TabbedIconColorIOS), Size = Device.GetNamedSize(NamedSize.Title, typeof(ContentPage)) };
                    break;
                case Device.Android:
                    // Android takes its icon color from TabbedIconColor, parsed from a hex string
                    // when the page is constructed.
                    this.IconImageSource = new FontImageSource { FontFamily = "MD", Glyph = "\uDB80\uDDC1", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.TabbedIconColor), Size = Device.GetNamedSize(NamedSize.Title, typeof(ContentPage)) };
                    break;
            }
        }
    }
}
