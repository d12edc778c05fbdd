/*
 * Code-behind for a page with three chained text entries, the last of which is masked and can be
 * shown or hidden with a toggle that swaps the Eye image glyph. When the user leaves the page,
 * either through the back button or through Prism navigation away, it records "back" as the
 * current page.
 */
using GarroLor.Database;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddEditCardsPage : ContentPage, Prism.Navigation.INavigationAware
	{
		protected DataAccess _dataAccess;
		public AddEditCardsPage()
		{
			_dataAccess = new DataAccess();
			InitializeComponent();
			// Pressing return moves focus from name to number to password. The password entry gets
			// no return command.
			NomeCartao.ReturnCommand = new Command(() => NumeroCartao.Focus());
			NumeroCartao.ReturnCommand = new Command(() => SenhaCartao.Focus());
			// The entry starts masked, paired with the same glyph that ShowPass restores when
			// masking is turned back on.
			SenhaCartao.IsPassword = true;
			Eye.Source = new FontImageSource { FontFamily = "FAS", Glyph = "\uF06E", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
		}

		protected override bool OnBackButtonPressed()
		{
			// This path and OnNavigatedFrom both record "back".
			_dataAccess.SetCurrentPage("back");
			return base.OnBackButtonPressed();
		}

		public void OnNavigatedFrom(Prism.Navigation.INavigationParameters parameters)
		{
			_dataAccess.SetCurrentPage("back");
		}

		public void OnNavigatedTo(Prism.Navigation.INavigationParameters parameters)
		{
		}

		public void OnNavigatingTo(Prism.Navigation.INavigationParameters parameters)
		{
		}

		public void ShowPass(object sender, EventArgs e)
		{
			// ShowPass flips the masking first, then picks the glyph from the new state so the
			// icon always matches it.
			SenhaCartao.IsPassword = !SenhaCartao.IsPassword;
			if (SenhaCartao.IsPassword)
				Eye.Source = new FontImageSource { FontFamily = "FAS", Glyph = "\uF06E", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
			else
				Eye.Source = new FontImageSource { FontFamily = "FAS", Glyph = "\uF070", Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.IconColor) };
		}
	}
}
