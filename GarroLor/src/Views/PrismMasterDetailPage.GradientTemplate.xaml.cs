/*
 * Builds a control template that draws a page's content over a full-height linear gradient
 * background.
 */
using MagicGradients;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    public partial class PrismMasterDetailPage : MasterDetailPage
    {
        private static ControlTemplate CreateGradientTemplate()
        {
            // Each time the template is instantiated, this factory builds a fresh grid.
            return new ControlTemplate(() =>
            {
                var grid = new Grid();
                grid.Children.Add(new GradientView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    GradientSource = new CssGradientSource
                    {
                        Stylesheet = "linear-gradient(0deg, rgb(246,130,31),rgb(15,58,127),rgb(0,19,75)"
                    }
                });
                // Added after the gradient in the same cell, so the page content draws on top of
                // it.
                grid.Children.Add(new ContentPresenter());
                return grid;
            });
        }
    }
}
