/*
 * Extends Picker with a bindable string property, SearchBarText, that defaults to an empty string;
 * setting it triggers no change callback in this class.
 */
using Xamarin.Forms;

namespace GarroLor.Custom
{
    public class CustomPickerWithSearchBar : Picker
    {

        public static readonly BindableProperty SearchBarTextProperty = BindableProperty.Create(propertyName: "SearchBarText", returnType: typeof(string), declaringType: typeof(CustomPickerWithSearchBar), defaultValue: string.Empty);

        public string SearchBarText
        {
            get => ((string)GetValue(SearchBarTextProperty));
            set => SetValue(SearchBarTextProperty, value);
        }
    }
}
