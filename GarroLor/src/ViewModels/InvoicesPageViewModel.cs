/*
 * Lists the customer's invoices in a tab page. The first time the page is reached, ObterFaturas
 * loads them from the service on a background task and keeps them in FaturasCollection. Later
 * visits reuse that collection instead of calling the service again. Tapping an invoice stores it,
 * with the whole LancamentosFatura, in Models.Acesso and navigates to InvoicePage, which reads
 * both from there. When the tab becomes active, OnActiveTabChangedAsync decides from the
 * current-page marker whether to run OnNavigatedTo again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GarroLor.Classes;
using static GarroLor.Custom.Util;
using GarroLor.Models;
using static GarroLor.Models.MensagemErro;
using Prism.Navigation;
using Prism.Services;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace GarroLor.ViewModels
{
	public class InvoicesPageViewModel : ViewModelBase, Prism.IActiveAware
	{

		private Models.Fatura _faturaAberta;
		private LancamentosFatura _lancamentosFaturas;
		private ObservableCollection<Models.Fatura> _faturasCollection;
		private bool _frameIsVisible;

		private bool _isActive;

		private Command<ItemTappedEventArgs> itemTappedCommand;
		
		public Command<ItemTappedEventArgs> ItemTappedCommand
		{
			get => itemTappedCommand;
			protected set => itemTappedCommand = value;
		}
		
		/// <summary>
		/// Empty accessors discard every subscription, so no handler is ever raised when IsActive
		/// changes.
		/// </summary>
		public event EventHandler IsActiveChanged
		{
			add { }
			remove { }
		}
		public LancamentosFatura LancamentosFatura
		{
			get => _lancamentosFaturas;
			set => SetProperty(ref _lancamentosFaturas, value);
		}

		public ObservableCollection<Models.Fatura> FaturasCollection
		{
			get => _faturasCollection;
			set => SetProperty(ref _faturasCollection, value);
		}

		public Models.Fatura FaturaAberta
		{
			get => _faturaAberta;
			set => SetProperty(ref _faturaAberta, value);
		}

		public bool FrameIsVisible
		{
			get => _frameIsVisible;
			set => SetProperty(ref _frameIsVisible, value);
		}

		public bool IsActive
		{
			get => _isActive;
			// Uses no SetProperty, so bindings get no change notification; becoming active
			// triggers the page-marker check.
			set
			{
				_isActive = value;
				if (_isActive)
				{
					OnActiveTabChangedAsync();
				}
			}
		}

		public InvoicesPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
			: base(navigationService, dialogService)
		{
			Titulo = "Faturas";
			ItemTappedCommand = new Command<ItemTappedEventArgs>(OnItemTapped);
		}

		/// <summary>
		/// The tapped item must be a Models.Fatura; any other item is ignored.
		/// </summary>
		private async void OnItemTapped(object obj)
		{
			var faturaClicada = (obj as ItemTappedEventArgs).ItemData as Models.Fatura;

			if (faturaClicada != null)
			{
				// Both assignments must happen before navigating, because
				// InvoicePageViewModel.OnNavigatedTo reads Models.Acesso.Lancamentos and its
				// FaturaVisualizada.
				LancamentosFatura.FaturaVisualizada = faturaClicada;
				Models.Acesso.Lancamentos = _lancamentosFaturas;

				var navigationParameters = new NavigationParameters
				{
					{"fatura",faturaClicada }
				};

				await _navigationService.NavigateAsync("InvoicePage", navigationParameters);
			}
		}

		public void OnActiveTabChangedAsync()
		{
			var currentPage = _dataAccess.GetCurrentPage();

			// Reloads only when the current marker contains none of these names. For example,
			// "invoice", set by the details page, passes the check, while "invoices_menu" skips
			// the reload.
			if (!currentPage.Contains("paymentcard_menu")
				&& !currentPage.Contains("invoices_menu")
				&& !currentPage.Contains("lastentries_menu")
				&& !currentPage.Contains("points_menu")
				&& !currentPage.Contains("greeting"))
				// Caso nenhuma página for a certa, chama o método OnNavigatedTo novamente
				OnNavigatedTo(null);
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			try
			{
				_dataAccess.SetCurrentPage("invoices");
				Cliente = Models.Acesso.Cliente;
				Configuracao = Models.Acesso.Configuracao;

				ObterFaturas();
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		private async void ObterFaturas()
		{
			if (Commom.DoIHaveConnection())
			{
				try
				{
					// Loads only once: after a successful load FaturasCollection is non-null, so
					// further calls skip the service. A failed or empty load leaves it null, so
					// the next call tries again.
					if (FaturasCollection == null)
					{
						using (UserDialogs.Instance.Loading(_loadingMessage, null, null, true))
						{
							try
							{
								await Task.Run(ProcessarXML).ContinueWith(t =>
								{
									if (t.IsFaulted)
									{
										throw t.Exception;
									}
								});
							}
							catch (AggregateException ae)
							{
								throw ae;
							}
						}

						// The list size is checked before the status, so an empty result shows the
						// orange toast even when the status code is not "0".
						if (LancamentosFatura.Faturas != null && LancamentosFatura.Faturas.Count > 0)
						{
							if (LancamentosFatura.Status.Codigo == "0")
							{
								// The first invoice of the list becomes the open one shown in the
								// frame.
								FaturaAberta = LancamentosFatura.Faturas[0];
								FaturasCollection = new ObservableCollection<Models.Fatura>(LancamentosFatura.Faturas.ToList());
								LancamentosFatura.Cliente = Cliente;
								FrameIsVisible = true;
								Commom.GreenToast(LancamentosFatura.Status.Mensagem, "Faturas recuperadas com sucesso.", 2);
							}
							else
							{
								Commom.RedToast(LancamentosFatura.Status.Mensagem, "Não foi possível recuperar as faturas.", 0);
							}
						}
						else
						{
							Commom.OrangeToast(LancamentosFatura.Status.Mensagem, "Não foram encontradas faturas.", 0);
						}
					}
				}
				catch (AggregateException ae)
				{
					Commom.RedToast("Não foi possível recuperar as faturas.");
					ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Faturas", "ObterFaturas", $"{_appVersion} - {_currentPlatform}", ae));
					SendListErrors();
				}
				catch (Exception ex)
				{
					Commom.RedToast("Erro ao obter as faturas.");
					ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Faturas", "ObterFaturas", $"{_appVersion} - {_currentPlatform}", ex));
					SendListErrors();
				}
			}
			else
			{
				Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
			}
		}

		private void ProcessarXML()
		{
			var listFatura = new List<Fatura>();
			try
			{
				var faturas = _services.GetFaturas().DocumentElement;
				// LancamentosFatura is rebuilt from the root element on each load; the invoices
				// come from its "fatura" children.
				LancamentosFatura = new LancamentosFatura(faturas);
				ListBuilder<Models.Fatura>.Build(faturas, "fatura", ref listFatura);
				LancamentosFatura.Faturas.AddRange(listFatura);

				// Only the second invoice gets the line and Pix flags. With three invoices, index
				// 1 is flagged and indexes 0 and 2 are not, which gives index 1 the button layout
				// and copy buttons in InvoicePageViewModel.
				if (LancamentosFatura.Faturas.Count >= 2)
				{
					LancamentosFatura.Faturas[1].LinhaDigitavelVisible = true;
					LancamentosFatura.Faturas[1].QRCodePixVisible = true;
				}
			}
			catch (Exception ex)
			{
				ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Faturas", "ProcessarXML", $"{_appVersion} - {_currentPlatform}", ex));
				throw ex;
			}
		}
	}
}
