/*
 * Code-behind for a Xamarin.Forms page that loads its compiled XAML and then sets a font-glyph tab
 * icon whose color depends on the running platform.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LastEntriesPage : global::Xamarin.Forms.ContentPage
    {
		public LastEntriesPage()
		{
			InitializeComponent();


			// Only iOS and Android get an icon here; on any other platform IconImageSource keeps
			// whatever the XAML gave it.
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
                    IconImageSource = new FontImageSource
                    {
                        FontFamily = "MD",
                        Glyph = "\uDB81\uDD72",
                        Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.TabbedIconColorIOS),
                        Size = Device.GetNamedSize(NamedSize.Title, typeof(ContentPage))
                    };
                    break;

                // This uses the same font, glyph and size as the iOS branch, but the color comes
                // from TabbedIconColor instead of TabbedIconColorIOS.
                case Device.Android:
                    IconImageSource = new FontImageSource
                    {
                        FontFamily = "MD",
                        Glyph = "\uDB81\uDD72",
                        Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.TabbedIconColor),
                        Size = Device.GetNamedSize(NamedSize.Title, typeof(ContentPage))
                    };
                    break;
            }
		}
    }

}
