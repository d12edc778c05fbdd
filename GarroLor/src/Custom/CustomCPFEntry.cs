/*
 * Masks typing into the CPF pattern 000.000.000-00 in a small-font entry, and only when the
 * client's identification type is CPF; otherwise the text stays as typed. The handler rewrites
 * Text, which raises TextChanged again, so each branch must settle when it sees its own output.
 */
using System.Linq;
using GarroLor.Enum;
using GarroLor.Models;
using Xamarin.Forms;

namespace GarroLor.Custom
{
    public class CustomCPFEntry : Entry
    {
        public CustomCPFEntry()
        {
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry));

            // Read once at construction, so a later change to the client's type neither attaches
            // nor detaches the handler.
            if (Acesso.Cliente.TipoIdentificacao == AppEnumerators.TipoIdentificacao.CPF)
            {
                TextChanged += OnTextChanged;
            }
        }

        public void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = sender as Entry;

            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                entry.Text = string.Empty;
                return;
            }

            // A null OldTextValue means there was no previous text, and that change is left as is.
            if (e.OldTextValue != null)
            {
                // An 11- or 14-character value arriving at once into an empty box is treated as a
                // paste and re-masked from its 11 digits.
                var digits = new string(e.NewTextValue.Where(char.IsDigit).ToArray());
                if ((e.NewTextValue.Length == 14 || e.NewTextValue.Length == 11) && e.OldTextValue.Length == 0 && digits.Length == 11)
                {
                    //Validação CPF ao colar
                    var format = $"{digits.Substring(0, 3)}.{digits.Substring(3, 3)}.{digits.Substring(6, 3)}-{digits.Substring(9, 2)}";
                    // Example: pasting 12345678909 into an empty box gives 123.456.789-09.
                    entry.Text = format;
                }
                else if (e.NewTextValue.Length > e.OldTextValue.Length)
                {
                    // Separators follow the 3rd, 7th and 11th character: 123 becomes 123., 123.456
                    // becomes 123.456. and 123.456.789 becomes 123.456.789-; the echoed event is
                    // one character longer and only passes through.
                    if (e.NewTextValue.Length == 3 || e.NewTextValue.Length == 7 || e.NewTextValue.Length == 11)
                    {
                        var text = e.NewTextValue.Length == 11 ? e.NewTextValue + '-' : e.NewTextValue + '.';
                        entry.Text = text;
                    }
                    else
                    {
                        entry.Text = e.NewTextValue;
                    }
                }
                else if (e.NewTextValue.Length < e.OldTextValue.Length)
                {
                    // Deleting keeps whatever separators remain.
                    entry.Text = e.NewTextValue;
                }
            }
        }
    }
}
