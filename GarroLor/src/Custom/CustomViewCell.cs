/*
 * Adds a bindable SelectedBackgroundColor, defaulting to Color.Default, to ViewCell. The class
 * only stores the value; applying it is left to whatever code reads the property.
 */
using Xamarin.Forms;

namespace GarroLor.Custom
{
    public class CustomViewCell : ViewCell
    {
        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(CustomViewCell), Color.Default);

        public Color SelectedBackgroundColor
        {
            get => (Color)GetValue(SelectedBackgroundColorProperty);
            set => SetValue(SelectedBackgroundColorProperty, value);
        }
    }
}
