/*
 * Sets the page's tab icon after the XAML loads by building a font-glyph image whose color comes
 * from a platform-specific resource parameter. iOS and Android get the same font family, size and
 * glyph but different colors, while other platforms leave the icon untouched.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GarroLor.Views
{
    public partial class PointsPage : ContentPage
    {
        public PointsPage()
        {
            // This runs first so the XAML-defined page exists before the icon property is
            // assigned.
            InitializeComponent();

            FontImageSource fontImageSourcePoints = null;
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:

                    // The size uses the Title named size for ContentPage, so the icon follows that
                    // platform's title font scale.
                    fontImageSourcePoints = new FontImageSource()
                    {
                        FontFamily = "MD",
                        Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.TabbedIconColorIOS),
                        Size = Device.GetNamedSize(NamedSize.Title, typeof(ContentPage)),
                        Glyph = "\U000f03a0",
                    };

                    IconImageSource = fontImageSourcePoints;
                    break;

                case Device.Android:

                    fontImageSourcePoints = new FontImageSource()
                    {
                        FontFamily = "MD",
                        Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.TabbedIconColor),
                        Size = Device.GetNamedSize(NamedSize.Title, typeof(ContentPage)),
                        Glyph = "\U000f03a0",

                    };
                    IconImageSource = fontImageSourcePoints;
                    break;

                // No icon is assigned here, so any icon set in XAML stays as it is.
                default:
                    break;
            }
        }
    }
}
