using System;
using System.Globalization;
using GarroLor.Classes;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Converters
{
    /// <summary>
    /// Hides the row separator of the last item of the SfListView given as parameter.
    /// </summary>
    public class SeparatorVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var itens = ((SfListView)parameter).DataSource.DisplayItems;

            return value == null || itens.Count == 0 || itens[itens.Count - 1] != value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    /// <summary>
    /// Alternating row colour: the item's index, even or odd.
    /// </summary>
    public class IndexToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int indice && indice % 2 == 1 ? Color.FromHex("#F2F2F2") : Color.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    /// <summary>
    /// Hands the tapped item of a ListView to the command; also written as a markup extension.
    /// </summary>
    public class ItemTappedEventArgsConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((Xamarin.Forms.ItemTappedEventArgs)value).Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();

        public object ProvideValue(IServiceProvider serviceProvider) => this;
    }

    /// <summary>
    /// Card number masked by Commom.CardMask; shorter than 10 characters it is shown as it is.
    /// </summary>
    public class MaskedCardConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string numero = value as string;

            return numero == null || numero.Length < 10 ? numero : Commom.CardMask(numero);
        }

        // The masked text shown for a saved card leaves the card's number as it is.
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is string texto && texto.Contains("*") ? Binding.DoNothing : value;
    }

    /// <summary>
    /// true gives the size passed as parameter, false gives 0.
    /// </summary>
    public class BoolToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? double.Parse(parameter.ToString(), CultureInfo.InvariantCulture) : 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    /// <summary>
    /// true when the value has text.
    /// </summary>
    public class NullToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
