/*
 * Formats digit input as an amount with two decimals: a comma before the last two digits and a dot
 * between each group of three in the integer part, for up to 12 digits. On every change in length,
 * any dots and commas are stripped and the text is rebuilt from the remaining character count, so
 * typing and deleting share the same masks. Writing Text raises TextChanged again, but stripping
 * the new separators gives the same count and the same string, so the echo settles.
 */
using System;
using Xamarin.Forms;

namespace GarroLor.Custom
{
    public class CustomDoubleEntry : Entry
    {
        #region Propriedades
        /// <summary>
        /// Defaults to int.MaxValue in the constructor.
        /// </summary>
        public int MaxLength { get; set; }
        #endregion

        public CustomDoubleEntry()
        {
            MaxLength = int.MaxValue;
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry));
            TextChanged += OnTextChanged;
        }

        public void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = sender as Entry;

            // Empty or blank input clears the box without further formatting.
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                entry.Text = string.Empty;
                return;
            }

            string input = null;
            // A null OldTextValue means there was no previous text, and the change is left
            // unformatted.
            if (e.OldTextValue != null)
            {
                if (e.NewTextValue.Length > e.OldTextValue.Length)
                {
                    // Only dots and commas are removed, so any other character still counts toward
                    // the length that picks the mask.
                    input = e.NewTextValue.Replace(".", "").Replace(",", "");
                    switch (input.Length)
                    {
                        case 3:
                            // Example: typing 123 shows 1,23; the echo strips back to 123 and
                            // rebuilds 1,23.
                            entry.Text = input.Substring(0, 1) + "," + input.Substring(1, 2);
                            break;
                        case 4:
                            entry.Text = input.Substring(0, 2) + "," + input.Substring(2, 2);
                            break;
                        case 5:
                            entry.Text = input.Substring(0, 3) + "," + input.Substring(3, 2);
                            break;
                        case 6:
                            // Six digits gain a thousands dot: 123456 becomes 1.234,56.
                            entry.Text = input.Substring(0, 1) + "." + input.Substring(1, 3) + "," + input.Substring(4, 2);
                            break;
                        case 7:
                            entry.Text = input.Substring(0, 2) + "." + input.Substring(2, 3) + "," + input.Substring(5, 2);
                            break;
                        case 8:
                            entry.Text = input.Substring(0, 3) + "." + input.Substring(3, 3) + "," + input.Substring(6, 2);
                            break;
                        case 9:
                            entry.Text = input.Substring(0, 1) + "." + input.Substring(1, 3) + "." + input.Substring(4, 3) + "," + input.Substring(7, 2);
                            break;
                        case 10:
                            entry.Text = input.Substring(0, 2) + "." + input.Substring(2, 3) + "." + input.Substring(5, 3) + "," + input.Substring(8, 2);
                            break;
                        case 11:
                            entry.Text = input.Substring(0, 3) + "." + input.Substring(3, 3) + "." + input.Substring(6, 3) + "," + input.Substring(9, 2);
                            break;
                        case 12:
                            entry.Text = input.Substring(0, 1) + "." + input.Substring(1, 3) + "." + input.Substring(4, 3) + "." + input.Substring(7, 3) + "," + input.Substring(10, 2);
                            break;
                        default:
                            // One or two digits, or more than twelve, are shown as bare characters
                            // without separators.
                            entry.Text = input;
                            break;
                    }
                }
                else if (e.NewTextValue.Length < e.OldTextValue.Length)
                {
                    // Deleting re-masks the rest: removing the last 6 from 1.234,56 leaves
                    // 1.234,5, whose five digits rebuild as 123,45.
                    input = e.NewTextValue.Replace(".", "").Replace(",", "");
                    switch (input.Length)
                    {
                        case 3:
                            entry.Text = input.Substring(0, 1) + "," + input.Substring(1, 2);
                            break;
                        case 4:
                            entry.Text = input.Substring(0, 2) + "," + input.Substring(2, 2);
                            break;
                        case 5:
                            entry.Text = input.Substring(0, 3) + "," + input.Substring(3, 2);
                            break;
                        case 6:
                            entry.Text = input.Substring(0, 1) + "." + input.Substring(1, 3) + "," + input.Substring(4, 2);
                            break;
                        case 7:
                            entry.Text = input.Substring(0, 2) + "." + input.Substring(2, 3) + "," + input.Substring(5, 2);
                            break;
                        case 8:
                            entry.Text = input.Substring(0, 3) + "." + input.Substring(3, 3) + "," + input.Substring(6, 2);
                            break;
                        case 9:
                            entry.Text = input.Substring(0, 1) + "." + input.Substring(1, 3) + "." + input.Substring(4, 3) + "," + input.Substring(7, 2);
                            break;
                        case 10:
                            entry.Text = input.Substring(0, 2) + "." + input.Substring(2, 3) + "." + input.Substring(5, 3) + "," + input.Substring(8, 2);
                            break;
                        case 11:
                            entry.Text = input.Substring(0, 3) + "." + input.Substring(3, 3) + "." + input.Substring(6, 3) + "," + input.Substring(9, 2);
                            break;
                        case 12:
                            entry.Text = input.Substring(0, 1) + "." + input.Substring(1, 3) + "." + input.Substring(4, 3) + "." + input.Substring(7, 3) + "," + input.Substring(10, 2);
                            break;
                        default:
                            // Deleting 1,23 down to 1,2 gives 12, which is shown without a comma.
                            entry.Text = input;
                            break;
                    }
                }
            }
        }
    }
}
