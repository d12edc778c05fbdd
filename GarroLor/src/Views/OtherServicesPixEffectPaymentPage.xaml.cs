/*
 * Page code that masks a password entry on load and lets a tap handler toggle that masking,
 * swapping the icon glyph to match; both glyphs share one font family and the configured icon
 * colour.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherServicesPixEffectPaymentPage : ContentPage
    {
        public OtherServicesPixEffectPaymentPage()
        {
            InitializeComponent();
            // Starts masked, so the glyph below must equal the one ShowPass uses for the masked
            // state.
            Senha.IsPassword = true;
            Eye.Source = new FontImageSource() { FontFamily = "FAS", Glyph = "\uf06e", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
        }

        public void ShowPass(object sender, EventArgs e)
        {
            // The flip happens first, so the glyph is then chosen from the new state.
            Senha.IsPassword = !Senha.IsPassword;
            if (Senha.IsPassword)
            { Eye.Source = new FontImageSource() { FontFamily = "FAS", Glyph = "\uf06e", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) }; }
            else
            { Eye.Source = new FontImageSource() { FontFamily = "FAS", Glyph = "\uf070", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) }; }
        }
    }
}
