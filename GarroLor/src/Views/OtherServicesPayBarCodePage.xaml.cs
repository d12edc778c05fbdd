/*
 * Code-behind for a page whose SenhaCartao entry starts masked; ShowPass toggles the masking and
 * rebuilds the Eye icon with the matching glyph, using the same font family and configured color.
 */
using System;
using GarroLor.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OtherServicesPayBarCodePage : ContentPage
	{
		public OtherServicesPayBarCodePage()
		{
			InitializeComponent();

			// Starting masked matches the glyph set next, which ShowPass also uses for the masked
			// state.
			SenhaCartao.IsPassword = true;
			Eye.Source = new FontImageSource { FontFamily = "FAS", Glyph = "\uf06e", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
		}

		public void ShowPass(object sender, EventArgs e)
		{
			// The mask is flipped first, so the glyph below is chosen from the new state.
			SenhaCartao.IsPassword = !SenhaCartao.IsPassword;

			if (SenhaCartao.IsPassword)
				Eye.Source = new FontImageSource { FontFamily = "FAS", Glyph = "\uf06e", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
			else
				Eye.Source = new FontImageSource { FontFamily = "FAS", Glyph = "\uf070", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
		}
	}
}
