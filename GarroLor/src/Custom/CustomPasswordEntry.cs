using Xamarin.Forms;

namespace GarroLor.Custom
{
    /// <summary>
    /// Focusing the field always wipes what was typed, so the user must re-enter the whole password
    /// each time.
    /// </summary>
    public class CustomPasswordEntry : Xamarin.Forms.Entry
    {
        public CustomPasswordEntry()
        {
            this.FontSize = Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Small, typeof(Entry));
            this.Focused += OnTextFocus;
        }


        /**
         * Bei Focus werden der Inhalt des Textfeld gelöscht.
         * @param object sender contains des Entry-Objekt
         * @param FocusEventArgs e enthält Focusevent
         */
        void OnTextFocus(object sender, FocusEventArgs e)
        {
            Entry entry = sender as Entry;
            // A null Text is left as it is; only non-empty text is replaced by an empty string.
            if (entry.Text == null)
            {
                return;
            }

            if (entry.Text.Length > 0)
            {
                entry.Text = "";
            }

        }
    }    
}
