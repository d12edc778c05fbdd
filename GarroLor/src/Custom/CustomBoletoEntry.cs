/*
 * Entry that adds boleto separators as the user types digits, and reformats 47 characters arriving
 * at once in an empty field. Writing entry.Text inside the handler raises TextChanged again, so
 * separators are added only at exact lengths; this keeps a second separator from stacking.
 */
using Xamarin.Forms;

namespace GarroLor.Custom
{
    public class CustomBoletoEntry : Entry
    {
        public int MaxLength { get; set; }

        public CustomBoletoEntry()
        {
            MaxLength = int.MaxValue;
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry));
            TextChanged += OnTextChanged;
        }

        public void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;

            // Empty or whitespace input clears the field. A null OldTextValue gets no formatting.
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                entry.Text = string.Empty;
            }
            else if (e.OldTextValue != null)
            {
                /* PARA BOLETOS XXXXX.XXXXX XXXXX.XXXXXX XXXXX.XXXXXX X KNNNNNNNNNNNNNN */
                if (e.NewTextValue.Length == 47 && e.OldTextValue.Length == 0)
                {
                    // The result is 54 characters long. The event raised by that write falls into
                    // the growth branch and matches no separator length.
                    string ne = e.NewTextValue;

                    // Slices 5,5,5,6,5,6,1 and the rest, joined by dots and spaces;
                    // fewer than 33 characters would throw, so the length test guards it.
                    string newText = ne.Substring(0, 5) + "." + ne.Substring(5, 5) + " " + ne.Substring(10, 5) + "." + ne.Substring(15, 6) + " " + ne.Substring(21, 5) + "." + ne.Substring(26, 6) + " " + ne.Substring(32, 1) + " " + ne.Substring(33);
                    entry.Text = newText;
                }
                /* PARA BOLETOS 8XXXXXXX XXXXXXX XXXXXXX X XXXXXXX X */
                else if (e.NewTextValue.Length > e.OldTextValue.Length)
                {
                    // Text starting with 8 gets a hyphen after each 11 characters and a space
                    // after the next one. Typing reaches 11 and becomes 12 with '-', then reaches
                    // 13 and becomes 14 with ' ', and this repeats up to 53.
                    if (e.NewTextValue.StartsWith("8"))
                    {
                        if (e.NewTextValue.Length == 11 || e.NewTextValue.Length == 25 || e.NewTextValue.Length == 39 || e.NewTextValue.Length == 53)
                        {
                            string dot = "-";
                            entry.Text = e.NewTextValue + dot;
                        }
                        else if (e.NewTextValue.Length == 13 || e.NewTextValue.Length == 27 || e.NewTextValue.Length == 41)
                        {
                            string dot = " ";
                            entry.Text = e.NewTextValue + dot;
                        }
                    }
                    /* PARA BOLETOS XXXXX.XXXXX XXXXX.XXXXXX XXXXX.XXXXXX X KNNNNNNNNNNNNNN */
                    else
                    {
                        // The lengths count separators already added. '12345' becomes '12345.',
                        // and five more digits reach 11 and get a space. Then 17, 24, 30, 37 and
                        // 39 place the rest.
                        if (e.NewTextValue.Length == 5 || e.NewTextValue.Length == 17 || e.NewTextValue.Length == 30)
                        {
                            string dot = ".";
                            entry.Text = e.NewTextValue + dot;
                        }
                        else if (e.NewTextValue.Length == 11 || e.NewTextValue.Length == 24 || e.NewTextValue.Length == 37 || e.NewTextValue.Length == 39)
                        {
                            string dot = " ";
                            entry.Text = e.NewTextValue + dot;
                        }
                        else
                        {
                            entry.Text = e.NewTextValue;
                        }
                    }
                }
                else if (e.NewTextValue.Length < e.OldTextValue.Length)
                {
                    // Shrinking text is kept as typed. Separators are only added on growth.
                    entry.Text = e.NewTextValue;
                }
            }
        }
    }
}
