/*
 * Entry that shapes typed text as NN/NN/NNNN by adding slashes as the user types, splits an
 * eight-character paste, and blanks whitespace-only input.
 */
using Xamarin.Forms;

namespace GarroLor.Custom
{
    public class CustomNascimentoEntry : Entry
    {
        public CustomNascimentoEntry()
        {
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry));
            TextChanged += OnTextChanged;            
        }

        public void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = sender as Entry;

            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                entry.Text = string.Empty;                
            }
            else if (e.OldTextValue != null)
            {
                // Eight characters arriving at once into an empty field, such as "01021990",
                // become "01/02/1990".
                if (e.NewTextValue.Length == 8 && e.OldTextValue.Length == 0)
                {
                    string text1 = e.NewTextValue.Substring(0, 2) + "/" + e.NewTextValue.Substring(2, 2) + "/" + e.NewTextValue.Substring(4, 4);
                    entry.Text = text1;
                }
                else
                {
                    if (e.NewTextValue.Length > e.OldTextValue.Length)
                    {
                        // Typing the second character turns "12" into "12/", and the fifth turns
                        // "12/03" into "12/03/". The resulting TextChanged sees lengths 3 or 6, so
                        // no second slash is added.
                        if (e.NewTextValue.Length == 2 || e.NewTextValue.Length == 5)
                        {
                           string text = e.NewTextValue + "/";
                            entry.Text = text;                            
                        }
                        else
                        {
                            entry.Text = e.NewTextValue;
                        }
                    }
                    else if (e.NewTextValue.Length < e.OldTextValue.Length)
                    {
                        entry.Text = e.NewTextValue;
                    }
                    
                }
            }
        }
    }
}
