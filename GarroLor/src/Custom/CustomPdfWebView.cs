/*
 * Declares a WebView subtype that adds no members of its own.
 */
using Xamarin.Forms;

namespace GarroLor.Custom
{
    public class CustomPdfWebView : WebView
    {
    }
}
