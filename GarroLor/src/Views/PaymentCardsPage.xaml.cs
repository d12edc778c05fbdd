/*
 * Sets up a tab page: the constructor loads its compiled XAML, then assigns a font-glyph tab icon
 * whose colour depends on the runtime platform.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentCardsPage : ContentPage
    {
        public PaymentCardsPage()
        {
            InitializeComponent();

            // Only iOS and Android get an icon; on any other platform IconImageSource stays unset.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // iOS takes its colour from TabbedIconColorIOS; font, glyph and size are the
                    // same as in the Android branch.
                    IconImageSource = new FontImageSource
                    {
                        FontFamily = "MD",
                        Glyph = "\uDB80\uDE22",
                        Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.TabbedIconColorIOS),
                        Size = Device.GetNamedSize(NamedSize.Title, typeof(ContentPage))
                    };
                    break;
                case Device.Android:
                    // Android uses TabbedIconColor, a hex string parsed by Color.FromHex.
                    IconImageSource = new FontImageSource
                    {
                        FontFamily = "MD",
                        Glyph = "\uDB80\uDE22",
                        Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.TabbedIconColor),
                        Size = Device.GetNamedSize(NamedSize.Title, typeof(ContentPage))
                    };
                    break;
            }
        }
    }
}
