/*
 * Shows one invoice and its entries. OnNavigatedTo takes the tapped invoice from the "fatura"
 * parameter and the shared LancamentosFatura from Models.Acesso. It then sets the visibility and
 * size flags the page binds to, according to the invoice phase, and starts ObterLancamentos to
 * load the entries off the UI thread. The commands copy the boleto line or Pix code to the
 * clipboard (registering the boleto first when its line reads "registrar"), request the invoice by
 * email, open the installment page or open the PDF. Helpers that rethrow add their error to
 * ErrorList, and the catching method adds its own entry, shows a toast and calls SendListErrors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using GarroLor.Classes;
using static GarroLor.Custom.Util;
using GarroLor.Interfaces;
using GarroLor.Models;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using static GarroLor.Models.MensagemErro;

namespace GarroLor.ViewModels
{
	public class InvoicePageViewModel : ViewModelBase
	{
		private Models.LancamentosFatura _lancamentosFatura;
		private Models.Fatura _fatura;
		private ObservableCollection<Lancamento> _lancamentosCollection;
		private bool _gridVisible;
		/// <summary>
		/// Backing field for both BotaoLinhaDigitavelVisible and BotaoPixVisible, so setting either
		/// property changes the value read from both.
		/// </summary>
		private bool _botaoLinhaDigitalVisible = false;
		private string  _invoiceTitle;
		private string _iconLinhaDigitavel;
		private string _iconTotalOutrosCreditos;
		private string _iconTotalOutrosDebitos;
		private string _iconTotalComprasFatura;
		private string _iconValorPagamentoMinimo;
		private string _iconValorFatura;
		private string _iconDataVencimento;
		/// <summary>
		/// Width kept as a string: OnNavigatedTo sets "180" when the action buttons are shown and
		/// "280" when they are hidden.
		/// </summary>
		private string _widthButton = "180";
		private bool _sendInvoiceByEmailVisible;
		private bool _copyToClipboardVisible;
		private bool _copyPixToClipboardVisible;
		private bool _parcelarFaturaVisible;
		private bool _pdfViewVisible;
		/// <summary>
		/// Inserted between the base name and the size suffix by every Icon* setter below.
		/// </summary>
		private string _iconColor = string.Empty;
		private bool _arrowVisible = true;
		private bool _stackBotoesVisible;
		private bool _comBotoes;
		private bool _semBotoes;
		private string _paddingBotoes = string.Empty;
		/// <summary>
		/// Height of the details stack: 90 without the action buttons, 145 with them.
		/// </summary>
		private int _alturaStackDetalhes = 90;

		public ICommand ClipboardCommand { get; set; }
		public ICommand MailingInvoiceCommand { get; set; }
		public ICommand ParcelarFaturaCommand { get; set; }
		public ICommand VisualizarPDFCommand { get; set; }
		public ICommand ClipboardPixCommand { get; set; }
		public string InvoiceTitle
		{
			get => _invoiceTitle;
			set => SetProperty(ref _invoiceTitle, value);
		}
		public string IconDataVencimento
		{
			get => _iconDataVencimento;
			// The assigned value is ignored; the stored name is built from _iconColor, so if it
			// held "white" this would become "ic_date_range_white_600_18dp.png". The other Icon*
			// setters follow the same pattern.
			set => SetProperty(ref _iconDataVencimento, $"ic_date_range_{_iconColor}_600_18dp.png");
		}
		public string IconValorFatura
		{
			get => _iconValorFatura;
			set => SetProperty(ref _iconValorFatura, $"ic_attach_money_{_iconColor}_600_18dp.png");
		}
		public string IconValorPagamentoMinimo
		{
			get => _iconValorPagamentoMinimo;
			set => SetProperty(ref _iconValorPagamentoMinimo, $"ic_attach_money_{_iconColor}_600_18dp.png");
		}
		public string IconTotalComprasFatura
		{
			get => _iconTotalComprasFatura;
			set => SetProperty(ref _iconTotalComprasFatura, $"ic_attach_money_{_iconColor}_600_18dp.png");
		}
		public string IconTotalOutrosDebitos
		{
			get => _iconTotalOutrosDebitos;
			set => SetProperty(ref _iconTotalOutrosDebitos, $"ic_attach_money_{_iconColor}_600_18dp.png");
		}
		public string IconTotalOutrosCreditos
		{
			get => _iconTotalOutrosCreditos;
			set => SetProperty(ref _iconTotalOutrosCreditos, $"ic_attach_money_{_iconColor}_600_18dp.png");
		}
		public string IconLinhaDigitavel
		{
			get => _iconLinhaDigitavel;
			set => SetProperty(ref _iconLinhaDigitavel, $"ic_keyboard_{_iconColor}_600_18dp.png");
		}
		public bool GridVisible
		{
			get => _gridVisible;
			set => SetProperty(ref _gridVisible, value);
		}
		public ObservableCollection<Lancamento> LancamentosCollection
		{
			get => _lancamentosCollection;
			set => SetProperty(ref _lancamentosCollection, value);
		}
		public Models.Fatura Fatura
		{
			get => _fatura;
			set => SetProperty(ref _fatura, value);
		}
		public Models.LancamentosFatura LancamentosFatura
		{
			get => _lancamentosFatura;
			set => SetProperty(ref _lancamentosFatura, value);
		}
		public bool CopyToClipboardVisible
		{
			get => _copyToClipboardVisible;
			set => SetProperty(ref _copyToClipboardVisible, value);
		}

		public bool CopyPixToClipboardVisible
		{
			get => _copyPixToClipboardVisible;
			set => SetProperty(ref _copyPixToClipboardVisible, value);
		}

		public bool ParcelarFaturaVisible
		{
			get => _parcelarFaturaVisible;
			set => SetProperty(ref _parcelarFaturaVisible, value);
		}

		public bool BotaoLinhaDigitavelVisible
		{
			get => _botaoLinhaDigitalVisible;
			set => SetProperty(ref _botaoLinhaDigitalVisible, value);
		}

		/// <summary>
		/// Reads and writes the same field as BotaoLinhaDigitavelVisible, so the two can never
		/// differ.
		/// </summary>
		public bool BotaoPixVisible
		{
			get => _botaoLinhaDigitalVisible;
			set => SetProperty(ref _botaoLinhaDigitalVisible, value);
		}

		public bool SendInvoiceByEmailVisible
		{
			get => _sendInvoiceByEmailVisible;
			set => SetProperty(ref _sendInvoiceByEmailVisible, value);
		}

		public bool PDFViewVisible
		{
			get => _pdfViewVisible;
			set => SetProperty(ref _pdfViewVisible, value);
		}

		public bool ArrowVisible
		{
			get => _arrowVisible;
			set => SetProperty(ref _arrowVisible, value);
		}

		public bool StackBotoesVisible
		{
			get => _stackBotoesVisible;
			set => SetProperty(ref _stackBotoesVisible, value);
		}

		/// <summary>
		/// OnNavigatedTo always sets ComBotoes and SemBotoes as opposites, so the view can show one
		/// layout or the other.
		/// </summary>
		public bool ComBotoes
		{
			get => _comBotoes;
			set => SetProperty(ref _comBotoes, value);
		}

		public bool SemBotoes
		{
			get => _semBotoes;
			set => SetProperty(ref _semBotoes, value);
		}

		public int AlturaStackDetalhes
		{
			get => _alturaStackDetalhes;
			set => SetProperty(ref _alturaStackDetalhes, value);
		}

		public string WidthButton
		{
			get => _widthButton;
			set => SetProperty(ref _widthButton, value);
		}

		public string PaddingBotoes
		{
			get => _paddingBotoes;
			set => SetProperty(ref _paddingBotoes, value);
		}

		public InvoicePageViewModel(
			INavigationService navigationService,
			IPageDialogService dialogService)
			: base(navigationService, dialogService)
		{
			// Gives LancamentosFatura a non-null value before navigation; OnNavigatedTo replaces
			// it with the shared Models.Acesso.Lancamentos.
			LancamentosFatura = new LancamentosFatura();
			ClipboardCommand = new Command(ClipboardSet);
			ClipboardPixCommand = new Command(ClipboardPixSet);
			MailingInvoiceCommand = new Command(SendInvoiceByEmail);
			ParcelarFaturaCommand = new Command(ParcelarFaturaAsync);
			VisualizarPDFCommand = new Command(VisualizarPDFAsync);
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			// InvoicesPageViewModel.OnActiveTabChangedAsync reads this marker. "invoice" matches
			// none of its excluded markers, so when the list tab becomes active again it reruns
			// its OnNavigatedTo.
			_dataAccess.SetCurrentPage("invoice");

			if (parameters.ContainsKey("fatura"))
			{
				Fatura = (Models.Fatura)parameters["fatura"];
				// These set the copy flags from the invoice's own data first. The switch below may
				// then force them back to false for open or non-payable invoices, so this order
				// must be kept.
				PrepararVisualizacaoPix(Fatura);
				PrepararVisualizacaoLinhaDigitavel(Fatura);
			}

			Cliente = Models.Acesso.Cliente;
			Configuracao = Models.Acesso.Configuracao;
			LancamentosFatura = Models.Acesso.Lancamentos;
			// The phase comes from the invoice stored in FaturaVisualizada by the list page, not
			// from the "fatura" parameter, although the list page sets both to the same invoice.
			switch (LancamentosFatura.FaturaVisualizada.FaseFatura)
			{
				case "Aberta":
					InvoiceTitle = "Fatura Aberta";
					SendInvoiceByEmailVisible = false;
					ParcelarFaturaVisible = false;
					CopyToClipboardVisible = false;
					CopyPixToClipboardVisible = false;
					ArrowVisible = false;
					StackBotoesVisible = false;
					ComBotoes = false;
					SemBotoes = true;
					AlturaStackDetalhes = 90;
					WidthButton = "280";
					break;
				case "Fechada":
					InvoiceTitle = "Fatura Fechada";
					// InvoicesPageViewModel.ProcessarXML sets LinhaDigitavelVisible only on the
					// second invoice of the list, so only that one gets the button layout.
					if (Fatura.LinhaDigitavelVisible)
					{
						StackBotoesVisible = true;
						ComBotoes = true;
						SemBotoes = false;
						AlturaStackDetalhes = 145;
						// This branch only switches these buttons on; they stay false unless a
						// previous assignment set them.
						if (Models.Acesso.CanAskEmailInvoice)
						{
							SendInvoiceByEmailVisible = true;
						}

						if (Models.Acesso.CanParcelateInvoice)
						{
							ParcelarFaturaVisible = true;
						}

						WidthButton = "180";
					}
					else
					{
						SendInvoiceByEmailVisible = false;
						ParcelarFaturaVisible = false;
						CopyToClipboardVisible = false;
						CopyPixToClipboardVisible = false;
						ArrowVisible = false;
						StackBotoesVisible = false;
						ComBotoes = false;
						SemBotoes = true;
						AlturaStackDetalhes = 90;
						WidthButton = "280";
					}

					break;
				// Any phase other than "Aberta" or "Fechada" changes only the title, arrow and
				// width, leaving the button flags as they were.
				default:
					InvoiceTitle = "Fatura";
					ArrowVisible = false;
					WidthButton = "280";
					break;
			}

			// Requires Fatura, so the "fatura" parameter must have been passed. Nothing here sets
			// PDFViewVisible back to false.
			if (Fatura.Url_Fatura.Length > 0)
			{
				PDFViewVisible = true;
			}

			// Async void: it returns at its first await, so OnNavigatedTo finishes before the
			// entries arrive.
			ObterLancamentos();
		}

		private async void ObterLancamentos()
		{
			if (Commom.DoIHaveConnection())
			{
				try
				{
					using (UserDialogs.Instance.Loading(_loadingMessage, null, null, true))
					{
						try
						{
							// The continuation rethrows the task's AggregateException, so awaiting
							// it surfaces the failure of ProcessarXML here. After the loading
							// dialog is disposed, it reaches the AggregateException catch below.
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

					// A status code of "0" counts as success; any other code shows the server
					// message, or the fallback text, in a red toast.
					if (LancamentosFatura.Status.Codigo == "0")
					{
						if (LancamentosFatura.Lancamentos != null && LancamentosFatura.Lancamentos.Count > 0)
						{
							// The grid is shown only when at least one entry arrived; an empty or
							// null list leaves GridVisible unchanged.
							LancamentosCollection = new ObservableCollection<Lancamento>(LancamentosFatura.Lancamentos);
							GridVisible = true;
							Commom.GreenToast(LancamentosFatura.Status.Mensagem, "Lançamentos recuperados com sucesso.", 2);
						}
						else
						{
							Commom.OrangeToast(LancamentosFatura.Status.Mensagem, "Não foram encontrados lançamentos.", 2);
						}
					}
					else
					{
						Commom.RedToast(LancamentosFatura.Status.Mensagem, "Não foi possível recuperar os lançamentos.", 0);
					}
				}
				catch (AggregateException ae)
				{
					Commom.RedToast("Não foi possível recuperar os lançamentos.");
					ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Fatura", "ObterLancamentos", $"{_appVersion} - {_currentPlatform}", ae));
					SendListErrors();
				}
				catch (Exception ex)
				{
					Commom.RedToast("Erro ao obter os lançamentos da fatura.");
					ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Fatura", "ObterLancamentos", $"{_appVersion} - {_currentPlatform}", ex));
					SendListErrors();
				}
			}
			else
			{
				Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread via Task.Run. It refills LancamentosFatura.Lancamentos in
		/// place from the service XML, using the "lancto" elements.
		/// </summary>
		private void ProcessarXML()
		{
			var listLancamentosFatura = new List<Lancamento>();
			try
			{
				// Clearing first keeps entries from a previous load from being duplicated when the
				// page is opened again.
				if (LancamentosFatura.Lancamentos.Count > 0)
				{
					LancamentosFatura.Lancamentos.Clear();
				}

				ListBuilder<Lancamento>.Build(_services.GetLancamentos(Models.Acesso.Lancamentos).DocumentElement, "lancto", ref listLancamentosFatura);
				LancamentosFatura.Lancamentos.AddRange(listLancamentosFatura);
			}
			catch (Exception ex)
			{
				// Adds this error to ErrorList and rethrows it; ObterLancamentos adds its own
				// entry and then calls SendListErrors.
				ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Fatura", "ProcessarXML", $"{_appVersion} - {_currentPlatform}", ex));
				throw ex;
			}
		}

		private void ClipboardSet()
		{
			try
			{
				// A line equal to "registrar", compared case-insensitively, means the boleto must
				// be registered before a copyable line exists.
				if (string.Equals(LancamentosFatura.FaturaVisualizada.LinhaDigitavel, "registrar", StringComparison.OrdinalIgnoreCase))
				{
					if (RegistrarBoleto())
					{
						// Copies from Fatura because RegistrarBoleto writes the new line there,
						// not into FaturaVisualizada.
						CopiarLinhaDigitavel(Fatura.LinhaDigitavel);
					}
				}
				else
				{
					CopiarLinhaDigitavel(LancamentosFatura.FaturaVisualizada.LinhaDigitavel);
				}
			}
			catch (Exception ex)
			{
				Commom.RedToast("Não foi possível copiar a Linha Digitável.");
				ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Fatura", "ClipboardSet", $"{_appVersion} - {_currentPlatform}", ex));
				SendListErrors();
			}
		}

		private void ClipboardPixSet()
		{
			try
			{
				CopiarQRCodePix(LancamentosFatura.FaturaVisualizada.QRCodePix);
			}
			catch (Exception ex)
			{
				Commom.RedToast("Não foi possível copiar a Linha Digitável.");
				ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Fatura", "ClipboardSet", $"{_appVersion} - {_currentPlatform}", ex));
				SendListErrors();
			}
		}

		/// <summary>
		/// Returns true only when the service gives no alert message and status code "0"; in that
		/// case it stores the returned line in Fatura.LinhaDigitavel. An alert message takes
		/// precedence over the status: it is shown and the result stays false. Exceptions are
		/// logged and rethrown to ClipboardSet.
		/// </summary>
		private bool RegistrarBoleto()
		{
			bool ret = false;
			try
			{
				var retorno = _services.SendRegistration(Models.Acesso.Cliente.Rede, Models.Acesso.Cliente.Codigo, Fatura.SequencialFatura);
				var registro = new RetornoRegistro(retorno.DocumentElement);

				if (registro.MensagemAlerta.Length > 0)
				{
					Commom.Alert(registro.MensagemAlerta, _dialogService);
				}
				else if (registro.Status.Codigo != "0")
				{
					Commom.RedToast(registro.Status.Mensagem.Length > 0 ? registro.Status.Mensagem : "Não foi possível registrar o boleto.");
				}
				else
				{
					Fatura.LinhaDigitavel = registro.LinhaDigitavel;
					ret = true;
				}
			}
			catch (Exception ex)
			{
				ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Fatura", "RegistrarBoleto", $"{_appVersion} - {_currentPlatform}", ex));
				throw ex;
			}

			return ret;
		}

		/// <summary>
		/// Being async void, its exceptions would not reach ClipboardSet's catch, so it handles and
		/// reports them itself.
		/// </summary>
		private async void CopiarLinhaDigitavel(string linhaDigitavel)
		{
			try
			{
				DependencyService.Get<IAppEssentials>().ClipboardSet(linhaDigitavel);

				// Reads the clipboard back to confirm the copy. Only a non-empty result is
				// checked, not that it equals the copied line.
				var linha = await DependencyService.Get<IAppEssentials>().ClipboardGet();
				if (linha.Length > 0)
				{
					Commom.Alert("Linha Digitável", $"A linha digitável {linha} foi copiada com sucesso.", _dialogService);
				}
				else
				{
					Commom.Alert("Erro", "Não foi possível copiar a Linha Digitável.", _dialogService);
				}
			}
			catch (Exception ex)
			{
				Commom.RedToast("Não foi possível copiar a Linha Digitável.");
				ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Fatura", "CopiarLinhaDigitavel", $"{_appVersion} - {_currentPlatform}", ex));
				SendListErrors();
			}
		}

		private async void CopiarQRCodePix(string qrcodepix)
		{
			try
			{
				DependencyService.Get<IAppEssentials>().ClipBoardPixSet(qrcodepix);

				var qrcodePix = await DependencyService.Get<IAppEssentials>().ClipboardGet();
				if (qrcodePix.Length > 0)
				{
					Commom.Alert("Pix Copia e Cola", $"O código do Pix {qrcodePix} foi copiado com sucesso", _dialogService);
				}
				else
				{
					Commom.Alert("Erro", "Não foi possível copiar o código do Pix", _dialogService);
				}
			}
			catch (Exception ex)
			{
				Commom.RedToast("Não foi possível copiar o código do Pix.");
				ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Fatura", "CopiarQRCodePix", $"{_appVersion} - {_currentPlatform}", ex));
				SendListErrors();
			}
		}

		private void SendInvoiceByEmail()
		{
			try
			{
				var retorno = new RetornoEnvio();
				ListBuilder<RetornoEnvio>.Build(_services.SendInvoiceByEmail(Fatura.SequencialFatura).DocumentElement, "erro", ref retorno);

				// Success is recognized only by the exact message "OK"; any other text is shown as
				// the error.
				if (retorno.Status.Mensagem != "OK")
				{
					Commom.RedToast(retorno.Status.Mensagem, "Não foi possível enviar a fatura.", 0);
				}
				else
				{
					Commom.Alert("Atenção", retorno.Status.Mensagem, $"Fatura enviada com sucesso para o email {Models.Acesso.Cliente.Email}.", _dialogService);
				}
			}
			catch (Exception ex)
			{
				Commom.RedToast("Não foi possível enviar a fatura.");
				ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Fatura", "SendInvoiceByEmail", $"{_appVersion} - {_currentPlatform}", ex));
				SendListErrors();
			}
		}

		/// <summary>
		/// Visibility of the copy button. It is hidden when the invoice is not flagged, when the
		/// line is empty, or when the line contains "indisponível"; for example, "Indisponível"
		/// lowercases and matches. "registrar" and any other text show the button.
		/// </summary>
		private void PrepararVisualizacaoLinhaDigitavel(Fatura fatura)
		{
			if (Fatura.LinhaDigitavelVisible)
			{
				if (fatura.LinhaDigitavel.Length == 0)
				{
					CopyToClipboardVisible = false;
				}
				else if (Fatura.LinhaDigitavel.ToLower().Contains("indisponível"))
				{
					CopyToClipboardVisible = false;
				}
				else if (Fatura.LinhaDigitavel.ToLower().Contains("registrar"))
				{
					// Shown on purpose: ClipboardSet registers the boleto before copying in this
					// case.
					CopyToClipboardVisible = true;
				}
				else
				{
					CopyToClipboardVisible = true;
				}
			}
			else
			{
				CopyToClipboardVisible = false;
			}
		}

		/// <summary>
		/// Same rules as PrepararVisualizacaoLinhaDigitavel, applied to the Pix code, without the
		/// "registrar" case.
		/// </summary>
		private void PrepararVisualizacaoPix(Fatura fatura)
		{
			if (Fatura.QRCodePixVisible)
			{
				if (fatura.QRCodePix.Length == 0)
				{
					CopyPixToClipboardVisible = false;
				}
				else if (Fatura.QRCodePix.ToLower().Contains("indisponível"))
				{
					CopyPixToClipboardVisible = false;
				}
				else
				{
					CopyPixToClipboardVisible = true;
				}
			}
			else
			{
				CopyPixToClipboardVisible = false;
			}
		}

		private async void ParcelarFaturaAsync()
		{
			// Blocks other service navigation until NavigateAsync completes, then allows it again.
			CanNavigateOtherService = false;
			await _navigationService.NavigateAsync("OtherServicesInvoiceInstallmentPage");
			CanNavigateOtherService = true;
		}

		private async void VisualizarPDFAsync()
		{
			// PdfWebViewPage receives the invoice URL under the "urlfatura" key; OnNavigatedTo
			// shows this command only when the URL is non-empty.
			var navigationParameters = new NavigationParameters
			{
				{"urlfatura",Fatura.Url_Fatura }
			};

			CanNavigateOtherService = false;
			await _navigationService.NavigateAsync("PdfWebViewPage", navigationParameters);
		}
	}
}
