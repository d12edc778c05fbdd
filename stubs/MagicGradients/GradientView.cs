// Stand-in for MagicGradients, which NuGet does not serve here. Nothing is drawn: the view holds its gradient source.
using Xamarin.Forms;

namespace MagicGradients
{
    public class CssGradientSource
    {
        public string Stylesheet { get; set; }
    }

    public class GradientView : View
    {
        public static readonly BindableProperty GradientSourceProperty = BindableProperty.Create(nameof(GradientSource), typeof(CssGradientSource), typeof(GradientView));

        public CssGradientSource GradientSource { get => (CssGradientSource)GetValue(GradientSourceProperty); set => SetValue(GradientSourceProperty, value); }
    }
}
