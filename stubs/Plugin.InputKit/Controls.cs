// Stand-in for Plugin.InputKit (namespace Plugin.InputKit.Shared.Controls), which NuGet does not serve here. Nothing is
// drawn. A RadioButtonGroupView keeps one of the RadioButtons nested anywhere inside it checked; Click() on a radio
// button or check box does what a tap does (check or toggle, then run the command). Setting SelectedIndex or IsChecked
// from code runs no command.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    /// <summary>
    /// SelectedIndex and SelectedItem are plain properties, worked out from the nested buttons on
    /// each read. In InputKit they are bindable properties. Here neither can be the target of a
    /// XAML binding, and no change notification is raised when a different button gets checked.
    /// </summary>
    public class RadioButtonGroupView : StackLayout
    {
        /// <summary>Index of the checked button among the nested ones (-1 when none); setting it checks that button.</summary>
        public int SelectedIndex
        {
            get => Buttons().FindIndex(b => b.IsChecked);
            set { var buttons = Buttons(); for (int i = 0; i < buttons.Count; i++) buttons[i].IsChecked = i == value; }
        }

        public object SelectedItem => Buttons().FirstOrDefault(b => b.IsChecked)?.Value;

        internal List<RadioButton> Buttons()
        {
            var buttons = new List<RadioButton>();
            Collect(this, buttons);
            return buttons;
        }

        static void Collect(Element element, List<RadioButton> buttons)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
                if (child is RadioButton button) buttons.Add(button);
                else Collect(child, buttons);
        }
    }

    public class RadioButton : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay, propertyChanged: OnIsCheckedChanged);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(RadioButton));
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(RadioButton));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RadioButton), Color.Default);
        public static readonly BindableProperty TextFontSizeProperty = BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(RadioButton), 14d);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(RadioButton), Color.Default);
        public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create(nameof(ClickCommand), typeof(ICommand), typeof(RadioButton));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(RadioButton));

        public event EventHandler Clicked;

        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double TextFontSize { get => (double)GetValue(TextFontSizeProperty); set => SetValue(TextFontSizeProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public ICommand ClickCommand { get => (ICommand)GetValue(ClickCommandProperty); set => SetValue(ClickCommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        /// <summary>What a tap does: checks this button (the group unchecks the others), then raises Clicked and runs ClickCommand.</summary>
        public void Click()
        {
            IsChecked = true;
            Clicked?.Invoke(this, EventArgs.Empty);
            if (ClickCommand?.CanExecute(CommandParameter) == true)
                ClickCommand.Execute(CommandParameter);
        }

        static void OnIsCheckedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bool)newValue)
                return;
            Element element = ((Element)bindable).Parent;
            while (element != null && !(element is RadioButtonGroupView))
                element = element.Parent;
            if (element is RadioButtonGroupView group)
                foreach (var other in group.Buttons().Where(b => b != bindable))
                    other.IsChecked = false;
        }
    }

    public class CheckBox : View
    {
        public enum CheckType { Box, Check, Cross, Star, Material }

        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CheckBox));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CheckBox), Color.Default);
        public static readonly BindableProperty TextFontSizeProperty = BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(CheckBox), 14d);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(CheckBox), Color.Default);
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(CheckType), typeof(CheckBox), CheckType.Box);
        public static readonly BindableProperty CheckChangedCommandProperty = BindableProperty.Create(nameof(CheckChangedCommand), typeof(ICommand), typeof(CheckBox));

        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double TextFontSize { get => (double)GetValue(TextFontSizeProperty); set => SetValue(TextFontSizeProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public CheckType Type { get => (CheckType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }
        public ICommand CheckChangedCommand { get => (ICommand)GetValue(CheckChangedCommandProperty); set => SetValue(CheckChangedCommandProperty, value); }

        /// <summary>What a tap does: toggles IsChecked, then runs CheckChangedCommand.</summary>
        public void Click()
        {
            IsChecked = !IsChecked;
            if (CheckChangedCommand?.CanExecute(null) == true)
                CheckChangedCommand.Execute(null);
        }
    }
}
