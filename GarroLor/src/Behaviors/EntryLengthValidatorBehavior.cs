/*
 * Caps an Entry's text length: attaching subscribes to TextChanged, detaching unsubscribes, and
 * any change that goes over MaxLength trims the text.
 */
using Xamarin.Forms;

namespace GarroLor.Behaviors
{
    public class EntryLengthValidatorBehavior : Behavior<Entry>
    {
        public int MaxLength { get; set; }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= OnEntryTextChanged;
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;

            if (entry.Text != null && entry.Text.Length > MaxLength)
            {
                var entryTxt = entry.Text;
                // Drops the last character, which may not be the one just typed. Assigning Text
                // raises TextChanged again, so 7 characters with MaxLength 5 shrink to 6 and then
                // to 5.
                entryTxt = entryTxt.Remove(entryTxt.Length - 1);
                entry.Text = entryTxt;
            }
        }
    }
}
