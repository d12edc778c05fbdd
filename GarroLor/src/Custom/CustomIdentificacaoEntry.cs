/*
 * Entry with the small named font size. It blanks whitespace-only text only when the client's
 * identification type is ID at the moment the entry is created.
 */
using static GarroLor.Models.Acesso;
using Xamarin.Forms;
using GarroLor.Enum;

namespace GarroLor.Custom
{
    public class CustomIdentificacaoEntry : Entry
    {
        public CustomIdentificacaoEntry()
        {
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry));

            // This is checked once in the constructor, so a later change of
            // Cliente.TipoIdentificacao does not add or remove the handler.
            if (Cliente.TipoIdentificacao == AppEnumerators.TipoIdentificacao.ID)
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
            }
            return;
        }
    }
}
