/*
 * Entry that groups a card number into four blocks of four joined by dots, either while the user
 * types or when 16 characters arrive in an empty field at once.
 */
using Xamarin.Forms;

namespace GarroLor.Custom
{
    public class CustomCardNumberEntry : Entry
    {
        public int MaxLength { get; set; }

        public CustomCardNumberEntry()
        {
            MaxLength = int.MaxValue;
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry));
            TextChanged += OnTextChanged;
        }

        public void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;

            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                entry.Text = string.Empty;
            }
            else if (e.OldTextValue != null)
            {
                // A 16-character paste such as 1234567890123456 becomes 1234.5678.9012.3456. The
                // event raised by that write reaches the growth branch, where length 19 adds
                // nothing.
                if (e.NewTextValue.Length == 16 && e.OldTextValue.Length == 0)
                {
                    string ne = e.NewTextValue;

                    string newText = ne.Substring(0, 4) + "." + ne.Substring(4, 4) + "." + ne.Substring(8, 4) + "." + ne.Substring(12, 4);
                    entry.Text = newText;
                }
                else if (e.NewTextValue.Length > e.OldTextValue.Length)
                {
                    // The lengths include dots already added. '1234' becomes '1234.', then 9 and
                    // 14 add the next dots, giving 19 characters after the last block.
                    if (e.NewTextValue.Length == 4 || e.NewTextValue.Length == 9 || e.NewTextValue.Length == 14)
                    {
                        string dot = ".";
                        entry.Text = e.NewTextValue + dot;
                    }
                    else
                    {
                        entry.Text = e.NewTextValue;
                    }
                }
                else if (e.NewTextValue.Length < e.OldTextValue.Length)
                {
                    // Deleting keeps the text as typed, and no dot is removed.
                    entry.Text = e.NewTextValue;
                }
            }
        }
    }
}
