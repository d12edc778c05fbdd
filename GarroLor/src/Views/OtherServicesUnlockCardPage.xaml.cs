/*
 * Chains Return-key focus through the form's entries and passes "back" to SetCurrentPage when the
 * back button is pressed or Prism navigates away.
 */
using static GarroLor.Models.Acesso;
using GarroLor.Database;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OtherServicesUnlockCardPage : ContentPage, INavigationAware, INavigatedAware
	{
		protected DataAccess _dataAccess = new DataAccess();

		public OtherServicesUnlockCardPage()
		{
			InitializeComponent();

			// Decided once at construction: a CPF client goes Numero to CPF, others Numero to ID;
			// both then reach Nascimento.
			if (Cliente.TipoIdentificacao == Enum.AppEnumerators.TipoIdentificacao.CPF)
				Numero.ReturnCommand = new Command(() => { CPF.Focus(); });
			else
				Numero.ReturnCommand = new Command(() => { ID.Focus(); });
			CPF.ReturnCommand = new Command(() => { Nascimento.Focus(); });
			ID.ReturnCommand = new Command(() => { Nascimento.Focus(); });
		}

		protected override bool OnBackButtonPressed()
		{
			_dataAccess.SetCurrentPage("back");
			return base.OnBackButtonPressed();
		}

		public void OnNavigatedFrom(INavigationParameters parameters)
		{
			// Same marker as OnBackButtonPressed, covering other ways of leaving.
			_dataAccess.SetCurrentPage("back");
		}

		public void OnNavigatedTo(INavigationParameters parameters)
		{

		}

		public void OnNavigatingTo(INavigationParameters parameters)
		{

		}
	}
}
