/*
 * Runs the greeting (home) screen. Each time the page is shown, OnNavigatedTo reads the last
 * recorded page and the navigation parameters to decide whether to reload the client from the
 * service. It then fills greeting, invoice, best-day, limit, points and recharge properties from
 * the shared Acesso.Cliente and its pipe-separated OpcoesDisponiveis list. A reload runs
 * ProcessarXML on a worker thread and replaces Acesso.Cliente; if it fails, RedirecionarErroLogin
 * deletes the stored login and opens LoginPage. Commands open the details tabs, wallet, card page
 * and SMS alerts. OnNavigatedTo writes the Preferences keys LimiteMes and LimiteTotal before
 * GetCartao reads them.
 */
using Acr.UserDialogs;
using GarroLor.Classes;
using static GarroLor.Custom.Util;
using GarroLor.DatabaseModels;
using GarroLor.Models;
using static GarroLor.Models.MensagemErro;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GarroLor.ViewModels
{
    /// <summary>
    /// Holds display strings and visibility flags for the greeting page, mostly set in
    /// OnNavigatedTo. TemPontoAExpirar and ObservacaoSaldoVisible are only ever set to true here,
    /// so a later navigation never clears them.
    /// </summary>
    public class GreetingPageViewModel : ViewModelBase
    {
        private string _cumprimento;
        private string _melhorDiaCompra;
        private string _dataFatura;
        private string _saldoFatura;
        /// <summary>
        /// Reset to the bare page name at the start of every Detalhes call, so query strings never
        /// pile up across taps.
        /// </summary>
        private string _tabbedPagePath = string.Empty;
        private bool _temFatura;
        private bool _temMelhorDia;
        private bool _temLimiteMes;
        private string _corLimiteMes;
        private bool _temLimiteTotal;
        private string _corLimiteTotal;
        private bool _temMensagem;
        /// <summary>
        /// Starts true. It is cleared only when the client's single available option contains
        /// "Pontos".
        /// </summary>
        private bool _temSaldo = true;
        private bool _temMultSaldo;
        private bool _temPontos;
        private bool _temPontosAExpirar;
        private ObservableCollection<Alerta> _alertasCollection;
        private bool _inactive;
        private bool _observacaoSaldoVisible;
        private string _dataRecarga;
        private string _valorRecarga;
        private bool _temRecarga;
        /// <summary>
        /// Set by GetAlertas from the alerts response and passed to AlertsPage as "result".
        /// </summary>
        private Alertas _alertas;
        /// <summary>
        /// Holds the stored login loaded when the user arrives from the saved cards list.
        /// </summary>
        private Login _login;

        public DelegateCommand DetalhesCommand { get; }
        public DelegateCommand WalletCommand { get; }
        /// <summary>
        /// Holds at most one card, because GetCartao adds only while the collection is empty. Later
        /// navigations therefore keep the first card's limit texts.
        /// </summary>
        public ObservableCollection<CartaoGreeting> CartaoVirtual { get; }
        public System.Windows.Input.ICommand TapCommand { get; }
        /// <summary>
        /// The Inactive setter casts this to Xamarin.Forms Command. Assigning any other ICommand
        /// implementation through the public setter would make that cast throw
        /// InvalidCastException.
        /// </summary>
        public System.Windows.Input.ICommand AlertasCommand { get; set; }
        public System.Windows.Input.ICommand InformationCommand { get; set; }
        public DelegateCommand ShowDialogCommand { get; set; }

        /// <summary>
        /// Changes only when the value differs. It then asks AlertasCommand to re-query CanExecute
        /// and raises PropertyChanged by name instead of using SetProperty.
        /// </summary>
        public bool Inactive
        {
            get { return _inactive; }
            set
            {
                if (_inactive != value)
                {
                    _inactive = value;
                    ((Command)AlertasCommand).ChangeCanExecute();
                    RaisePropertyChanged("Inactive");
                }
            }
        }
        public string Cumprimento
        {
            get { return _cumprimento; }
            set { SetProperty(ref _cumprimento, value); }
        }

        public string MelhorDiaCompra
        {
            get { return _melhorDiaCompra; }
            set { SetProperty(ref _melhorDiaCompra, value); }
        }

        public string DataFatura
        {
            get { return _dataFatura; }
            set { SetProperty(ref _dataFatura, value); }
        }

        public string SaldoFatura
        {
            get { return _saldoFatura; }
            set { SetProperty(ref _saldoFatura, value); }
        }

        public bool TemFatura
        {
            get { return _temFatura; }
            set { SetProperty(ref _temFatura, value); }
        }

        public bool TemMelhorDia
        {
            get { return _temMelhorDia; }
            set { SetProperty(ref _temMelhorDia, value); }
        }

        public bool TemLimiteMes
        {
            get { return _temLimiteMes; }
            set { SetProperty(ref _temLimiteMes, value); }
        }

        /// <summary>
        /// Holds a color resource string from Resources.Parametros, chosen in OnNavigatedTo by
        /// whether the Lim.Mes option is present.
        /// </summary>
        public string CorLimiteMes
        {
            get { return _corLimiteMes; }
            set { SetProperty(ref _corLimiteMes, value); }
        }

        public bool TemLimiteTotal
        {
            get { return _temLimiteTotal; }
            set { SetProperty(ref _temLimiteTotal, value); }
        }

        /// <summary>
        /// Uses the same rule as CorLimiteMes, driven by the Lim.Total option.
        /// </summary>
        public string CorLimiteTotal
        {
            get { return _corLimiteTotal; }
            set { SetProperty(ref _corLimiteTotal, value); }
        }

        public bool TemMensagem
        {
            get { return _temMensagem; }
            set { SetProperty(ref _temMensagem, value); }
        }

        public bool TemSaldo
        {
            get { return _temSaldo; }
            set { SetProperty(ref _temSaldo, value); }
        }

        public bool TemMultSaldo
        {
            get { return _temMultSaldo; }
            set { SetProperty(ref _temMultSaldo, value); }
        }

        public bool TemPontos
        {
            get { return _temPontos; }
            set { SetProperty(ref _temPontos, value); }
        }

        public bool TemPontoAExpirar
        {
            get { return _temPontosAExpirar; }
            set { SetProperty(ref _temPontosAExpirar, value); }
        }

        public ObservableCollection<Alerta> AlertasCollection
        {
            get { return _alertasCollection; }
            set { SetProperty(ref _alertasCollection, value); }
        }

        /// <summary>
        /// Set to true by MontarFatura only when the invoice phase is "Aberta".
        /// </summary>
        public bool ObservacaoSaldoVisible
        {
            get { return _observacaoSaldoVisible; }
            set { SetProperty(ref _observacaoSaldoVisible, value); }
        }

        public string DataRecarga
        {
            get { return _dataRecarga; }
            set { SetProperty(ref _dataRecarga, value); }
        }

        public string ValorRecarga
        {
            get { return _valorRecarga; }
            set { SetProperty(ref _valorRecarga, value); }
        }

        /// <summary>
        /// Set to true by MontarRecarga, which only runs when both next-recharge date and value are
        /// non-empty.
        /// </summary>
        public bool TemRecarga
        {
            get { return _temRecarga; }
            set { SetProperty(ref _temRecarga, value); }
        }

        public Alertas Alertas
        {
            get { return _alertas; }
            set { SetProperty(ref _alertas, value); }
        }


        /// <summary>
        /// Builds every command once. Cliente is a snapshot of Acesso.Cliente taken here;
        /// ProcessarXML later replaces it, and GetAlertas reads its card number.
        /// </summary>
        public GreetingPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            try
            {
                CartaoVirtual = new ObservableCollection<CartaoGreeting>();
                // Prism re-evaluates this command whenever CanNavigateDetails raises
                // PropertyChanged, so Detalhes disables the button while its navigation is in
                // flight.
                DetalhesCommand = new DelegateCommand(Detalhes).ObservesCanExecute(() => CanNavigateDetails);
                WalletCommand = new DelegateCommand(Wallet);
                TapCommand = new Command(OnTapped);
                AlertasCommand = new Command(GetAlertas);
                InformationCommand = new Command<object>(ShowTooltip);
                _dialogService = dialogService;
                Cliente = Acesso.Cliente;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Records where the user came from, for example a token such as "invoices" or
            // "savedcardsList". The method overwrites it with "greeting" at the end unless a
            // detail page is still involved.
            var currentPage = _dataAccess.GetCurrentPage();
            // A value such as "Faturas|Pontos" becomes ["Faturas","Pontos"]. IndexOf below needs
            // an exact element match.
            var opcoes = new List<string>(Acesso.Cliente.OpcoesDisponiveis.Split('|'));

            try
            {
                if (Acesso.Cliente.Conta.isMultiSaldoVisible)
                {
                    TemMultSaldo = true;
                }
                else
                {
                    TemMultSaldo = false;
                }

                // On Android the success toast appears here. On iOS it appears later, when
                // currentPage is exactly "manual_login".
                if (parameters.ContainsKey("logged"))
                {
                    if (Device.RuntimePlatform == "Android")
                    {
                        var loginParam = parameters.GetValue<Login>("login");
                        var succesfullLogin = parameters.GetValue<bool>("logged");
                        var mensagem = parameters.ContainsKey("mensagem") ? parameters.GetValue<string>("mensagem") : "";
                        if (succesfullLogin) Commom.GreenToast(mensagem, "Acesso realizado com sucesso.", tamanho: 02);
                    }
                }

                if (parameters.ContainsKey("refresh"))
                {
                    // With refresh "S", a reload happens unless the user came from one of the
                    // listed detail pages. The value "N", sent by RecarregarGreeting, never
                    // reloads, which keeps an error retry from navigating back again and again.
                    if (parameters["refresh"].ToString() == "S" && !currentPage.Contains("invoices") && !currentPage.Contains("lastentries") && !currentPage.Contains("points") && !currentPage.Contains("stores_filter") && !currentPage.Contains("contact") && !currentPage.Contains("otherservices"))
                    {
                        ReloadPrincipal();
                    }
                }
                else
                {
                    // Without a refresh parameter, the stored login is updated only for arrivals
                    // from the saved cards list. Here the "app" exclusion guards only that update;
                    // ReloadPrincipal below runs whatever currentPage holds.
                    if (!currentPage.Contains("invoices") && !currentPage.Contains("lastentries") && !currentPage.Contains("points") && !currentPage.Contains("stores_filter") && !currentPage.Contains("contact") && !currentPage.Contains("otherservices") && !currentPage.Contains("app"))
                    {
                        // A stored login counts only if both the card number and password match
                        // the ones currently in Acesso.Cliente.Cartao.
                        if (currentPage.Contains("savedcardsList") && _dataAccess.Exists(Acesso.Cliente.Cartao.Numero, Acesso.Cliente.Cartao.Senha))
                        {
                            _login = _dataAccess.GetLogin(Acesso.Cliente.Cartao.Numero, Acesso.Cliente.Cartao.Senha);
                            if (!_login.Saved)
                            {
                                _login.Saved = true;
                            }
                            // Stamps the currently configured service URL on the stored login
                            // before saving it back.
                            _login.Url = Acesso.Configuracao.Url;
                            _dataAccess.UpdateLogin(_login);
                        }
                    }

                    // This call is not awaited, because ReloadPrincipal is async void and returns
                    // at its first await. The property fills below read whatever Acesso.Cliente
                    // holds at that moment.
                    ReloadPrincipal();
                }

                Configuracao = Acesso.Configuracao;

                Cumprimento = "Olá, " + Acesso.Cliente.Nome;

                if (opcoes.IndexOf("MelhorDia") != -1)
                {
                    TemMelhorDia = true;
                    MontarMelhorDiaCompra();
                }
                else
                {
                    TemMelhorDia = false;
                }

                if (opcoes.IndexOf("Faturas") != -1)
                {
                    TemFatura = true;
                    MontarFatura();
                }
                else
                {
                    TemFatura = false;
                }

                // Writes the LimiteMes preference that GetCartao reads. When the option is absent,
                // it also overwrites the shared client's monthly limit with the placeholder "R$
                // -".
                if (opcoes.IndexOf("Lim.Mes") != -1)
                {
                    TemLimiteMes = true;
                    Preferences.Set("LimiteMes", true);
                    CorLimiteMes = Resources.Resources.Parametros.GreetingLimiteMesColor;
                }
                else
                {
                    TemLimiteMes = false;
                    Preferences.Set("LimiteMes", false);
                    CorLimiteMes = Resources.Resources.Parametros.GreetingTextColorLimitesDisabled;
                    Acesso.Cliente.Conta.LimiteCreditoMensal = "R$ -";
                }

                // Mirrors the monthly branch for the global limit, using the LimiteTotal
                // preference and LimiteCreditoGlobal.
                if (opcoes.IndexOf("Lim.Total") != -1)
                {
                    TemLimiteTotal = true;
                    Preferences.Set("LimiteTotal", true);
                    CorLimiteTotal = Resources.Resources.Parametros.GreetingLimiteTotalColor;
                }
                else
                {
                    TemLimiteTotal = false;
                    Preferences.Set("LimiteTotal", false);
                    CorLimiteTotal = Resources.Resources.Parametros.GreetingTextColorLimitesDisabled;
                    Acesso.Cliente.Conta.LimiteCreditoGlobal = "R$ -";
                }

                // Points mode needs exactly one option that contains "Pontos". For example,
                // "Pontos" hides the balance and shows points, while "Pontos|Faturas" changes
                // nothing here.
                if (!TemLimiteMes && !TemLimiteTotal)
                {
                    TemMensagem = true;

                    if (opcoes.Count == 1 && opcoes[0].Contains("Pontos"))
                    {
                        TemPontos = true;
                        TemSaldo = false;

                        // int.Parse throws on a non-numeric value. That exception lands in the
                        // catch below like any other failure.
                        if (int.Parse(Acesso.Cliente.Pontos.PontosAExpirar) > 0)
                        {
                            TemPontoAExpirar = true;
                        }
                    }
                }

                // Runs after the Preferences writes above, but it only builds a card on the first
                // visit.
                GetCartao();

                if (Acesso.Cliente.Carga.DataProximaCarga.Length > 0 && Acesso.Cliente.Carga.ValorProximaCarga.Length > 0)
                {
                    MontarRecarga();
                }

            }
            catch (Exception ex)
            {
                // Every failure is logged under tag (3) first, then once more under (1) or (2)
                // depending on the message.
                SendErrorCompleted("Home", "OnNavigatedTo (3)", _appVersion + " - " + _currentPlatform, ex);
                // Session-expired errors raised by ProcessarXML are only logged. Any other failure
                // shows a toast and, unless the page was already opened with refresh "N",
                // navigates back to the greeting page with refresh "N".
                if (ex.Message.Contains("É necessário refazer o seu acesso ao aplicativo."))
                {
                    SendErrorCompleted("Home", "OnNavigatedTo (1)", _appVersion + " - " + _currentPlatform, ex);
                }
                else
                {
                    Commom.RedToast("Não foi possível consultar os detalhes do cartão.");
                    SendErrorCompleted("Home", "OnNavigatedTo (2)", _appVersion + " - " + _currentPlatform, ex);
                    // Navigates back unless this visit already carried refresh "N", so a page that
                    // keeps failing re-navigates at most once.
                    if (!(parameters.ContainsKey("refresh") && parameters["refresh"].ToString() == "N"))
                    {
                        RecarregarGreeting();
                    }
                }
            }

            if (currentPage == "manual_login" && Device.RuntimePlatform == "iOS")
            {
                Commom.GreenToast(Acesso.Cliente.Status.Mensagem, "Acesso realizado com sucesso.", tamanho: 02);
            }

            // Startup alerts are skipped whenever the client has a non-blank accepted-PDF file
            // name.
            if (string.IsNullOrWhiteSpace(Acesso.Cliente.NomeArquivoPdfAceite))
            {
                ShowAlerts(opcoes, currentPage);
            }

            // Contains matches substrings, so the "otherservices" token already covers every
            // "otherservices…" name in this list. Only arrivals from none of these pages reset the
            // marker to "greeting".
            if (!currentPage.Contains("paymentcards") && !currentPage.Contains("invoices") && !currentPage.Contains("lastentries") && !currentPage.Contains("points") && !currentPage.Contains("stores_filter") && !currentPage.Contains("contact") && !currentPage.Contains("otherservices") && !currentPage.Contains("otherservicesCVia") && !currentPage.Contains("otherservicesBconta") && !currentPage.Contains("otherservicesAVenc") && !currentPage.Contains("otherservicesAPwd1") && !currentPage.Contains("otherservicesFParc") && !currentPage.Contains("otherservicesFDig") && !currentPage.Contains("otherservicesAComp") && !currentPage.Contains("otherservicesSMS") && !currentPage.Contains("otherservicesDVia") && !currentPage.Contains("otherservicesBconta") && !currentPage.Contains("otherservicesStartBarCode") && !currentPage.Contains("otherservicesPayBarCode") && !currentPage.Contains("otherservicesStartPix") && !currentPage.Contains("otherservicesEffectPix") && !currentPage.Contains("walletPage") && !currentPage.Contains("otherservicesPixConfirmation"))
            {
                _dataAccess.SetCurrentPage("greeting");
            }
        }

        /// <summary>
        /// Alerts appear only right after an app start, a login or a saved-card/digital-print
        /// entry. If D.Via is available and blocked cards exist but the client flag is already
        /// false, neither the blocked-card prompt nor the banner is shown.
        /// </summary>
        private void ShowAlerts(List<string> opcoes, string currentPage)
        {
            if (currentPage.Contains("app") || currentPage.Contains("manual_login") || currentPage.Contains("savedcardsList") || currentPage.Contains("digitalprint"))
            {
                if (opcoes.IndexOf("D.Via") != -1 && Acesso.Cliente.CartoesBloqueados.Cartoes.Count > 0)
                {
                    if (Acesso.Cliente.ViewBlockedCardsAlert)
                    {
                        // The flag is cleared before prompting, so later visits in the same
                        // session do not ask again.
                        Acesso.Cliente.ViewBlockedCardsAlert = false;
                        HasBlockedCards();
                    }
                }
                else
                {
                    HasInformativeAlert();
                }
            }
        }

        #region Private Voids

        private void OnTapped()
        {
            Commom.GoToOtherServices(_navigationService, "CardPage");
        }

        /// <summary>
        /// Requires a card number of at least 16 characters. For example, "1234567890123456" shows
        /// the final "3456".
        /// </summary>
        private void ShowTooltip(object obj)
        {
            Commom.Alert("Informação", "Você está utilizando o cartão " + Acesso.Cliente.Cartao.NomeInterno.ToUpper() + ", de final " + Acesso.Cliente.Cartao.Numero.Substring(12, 4), _dialogService);
        }

        private void Wallet()
        {
            Commom.GoToOtherServices(_navigationService, "WalletPage");
        }

        /// <summary>
        /// Maps the numeric card-type code to a label and stores it under the "tipocartao"
        /// preference. Unknown codes are stored as they are, so "7" stays "7".
        /// </summary>
        private void GetCartao()
        {
            var blnViewLimiteTotal = Preferences.Get("LimiteTotal", false);
            var blnViewLimiteMensal = Preferences.Get("LimiteMes", false);
            var cardType = string.Empty;

            switch (Acesso.Cliente.Conta.TipoCartao)
            {
                case "1":
                    cardType = "Crédito";
                    break;
                case "2":
                    cardType = "Recarga";
                    break;
                case "3":
                    cardType = "Consignado";
                    break;
                case "4":
                    cardType = "Carnê";
                    break;
                case "5":
                    cardType = "Fidelidade";
                    break;
                case "6":
                    cardType = "Presente";
                    break;
                default:
                    cardType = Acesso.Cliente.Conta.TipoCartao;
                    break;
            }

            Preferences.Set("tipocartao", cardType);

            // Builds the card only once. If LimiteTotal is off, the first line shows the card type
            // instead; for example, type "2" gives "Cartão Recarga". Dots are stripped from the
            // number, and the logo is used only when CartaoVirtualPadrao is "S".
            if (CartaoVirtual.Count < 1)
            {
                CartaoVirtual.Add(new CartaoGreeting
                {
                    numeroCartao = Acesso.Cliente.Cartao.Numero.Replace(".", ""),
                    nomeCartao = Acesso.Cliente.NomeAbreviado.ToUpper(),
                    LimiteTotal = blnViewLimiteTotal ? "Limite Total:" + Acesso.Cliente.Conta.LimiteCreditoGlobal : "Cartão " + cardType,
                    LimiteMes = blnViewLimiteMensal ? "Limite Mês:" + Acesso.Cliente.Conta.LimiteCreditoMensal : string.Empty,
                    cartaoBackground = "mask.png",
                    cartaoBandeira = Resources.Resources.Parametros.CartaoVirtualPadrao == "S" ? "logomarca.png" : ""
                });
            }
        }

        /// <summary>
        /// On iOS the Prism dialog runs on the main thread through ConfirmBlockedCards. On Android
        /// the Acr confirm dialog is used, and other platforms get no prompt. Because this is async
        /// void, errors must be caught here or they would escape to the synchronization context.
        /// </summary>
        private async void HasBlockedCards()
        {
            try
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    Device.BeginInvokeOnMainThread(ConfirmBlockedCards);
                }
                else
                {
                    if (Device.RuntimePlatform == "Android")
                    {
                        var result = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                        {
                            Title = "Atenção",
                            Message = "Você possui cartões bloqueados. Deseja desbloqueá-los agora ?",
                            OkText = "Sim",
                            CancelText = "Não"
                        });

                        if (result)
                        {
                            // Opens the unlock page only if the user confirms.
                            await _navigationService.NavigateAsync("OtherServicesUnlockCardPage");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SendErrorCompleted("Principal", "HasBlockedCards", _appVersion + " - " + _currentPlatform, ex);
            }
        }

        /// <summary>
        /// On iOS the banner is shown on the main thread through ShowInformativeAlert. On Android
        /// it is shown only when non-empty, with each '|' turned into a line break, so "A|B"
        /// displays as two lines.
        /// </summary>
        private void HasInformativeAlert()
        {
            try
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    Device.BeginInvokeOnMainThread(ShowInformativeAlert);
                }
                else
                {
                    if (Device.RuntimePlatform == "Android" && Acesso.Cliente.Banner.Conteudo.Length > 0)
                    {
                        Commom.Alert("Informativo", Acesso.Cliente.Banner.Conteudo.Replace("|", "\n"), _dialogService);
                    }
                }
            }
            catch (Exception ex)
            {
                SendErrorCompleted("Principal", "HasBlockedCards", _appVersion + " - " + _currentPlatform, ex);
            }
        }

        /// <summary>
        /// Is the iOS counterpart of the Android branch in HasBlockedCards, using the same text and
        /// target page.
        /// </summary>
        private async void ConfirmBlockedCards()
        {
            try
            {
                var confirmResult = await _dialogService.DisplayAlertAsync("Atenção", "Você possui cartões bloqueados. Deseja desbloqueá-los agora ?", "Sim", "Não");
                if (confirmResult)
                {
                    await _navigationService.NavigateAsync("OtherServicesUnlockCardPage");
                }
            }
            catch (Exception ex)
            {
                SendErrorCompleted("Principal", "ConfirmBlockedCards", _appVersion + " - " + _currentPlatform, ex);
            }
        }

        private void ShowInformativeAlert()
        {
            try
            {
                if (Acesso.Cliente.Banner.Conteudo.Length > 0)
                {
                    // The returned task is not awaited, so the surrounding try only catches
                    // exceptions thrown before the dialog call returns.
                    _dialogService.DisplayAlertAsync("Informativo", Acesso.Cliente.Banner.Conteudo.Replace("|", "\n"), "Ok");
                }
            }
            catch (Exception ex)
            {
                SendErrorCompleted("Principal", "ConfirmBlockedCards", _appVersion + " - " + _currentPlatform, ex);
            }
        }

        private async void RecarregarGreeting()
        {
            var navParam = new NavigationParameters { { "refresh", "N" } };

            await _navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationMenuPage/GreetingPage", navParam);
        }

        /// <summary>
        /// The loading dialog stays open until the awaited work finishes, because disposal happens
        /// when the using block exits.
        /// </summary>
        private async void ReloadPrincipal()
        {
            var title = "Carregando...";

            using (UserDialogs.Instance.Loading(title))
            {
                try
                {
                    // If ProcessarXML throws, the continuation rethrows t.Exception, and await
                    // surfaces that AggregateException itself. The first catch therefore receives
                    // a wrapper whose first inner exception is the original error.
                    await Task.Run(() => { ProcessarXML(); })
                                .ContinueWith(t =>
                                {
                                    if (t.IsFaulted)
                                        throw t.Exception;
                                });
                }
                catch (AggregateException ex)
                {
                    Commom.RedToast("Não foi possível fazer o reload do app.");

                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Principal", "ReloadPrincipal", _appVersion + " - " + _currentPlatform, ex));
                    SendListErrors();

                    // This is usually the status message plus the re-access text built in
                    // ProcessarXML, and it becomes the message shown on LoginPage.
                    var firstInnerExceptionMessage = ex.InnerExceptions.Count > 0 ? ex.InnerExceptions[0].Message : ex.Message;
                    RedirecionarErroLogin(firstInnerExceptionMessage);
                }
                catch (Exception ex)
                {
                    Commom.RedToast("Erro ao realizar o reload do app.");

                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Principal", "ReloadPrincipal", _appVersion + " - " + _currentPlatform, ex));
                    SendListErrors();

                    RedirecionarErroLogin(ex.Message);
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread. It requests the client with flag "S", using the stored card
        /// number and password plus the configured group and app version.
        /// </summary>
        private void ProcessarXML()
        {
            var login = new Login
            {
                Grupo = Acesso.Configuracao.Grupo,
                Cartao = Acesso.Cliente.Cartao.Numero,
                Senha = Acesso.Cliente.Cartao.Senha,
                Versao = _appVersion
            };

            try
            {
                Commom.IsTokenSaved();

                var clientedoc = _services.GetCliente(login, Acesso.TokenNotification, "S").DocumentElement;

                // The parsed client keeps the current Cartao object, so the card number and
                // password stay available for later reloads.
                Cliente = new Cliente(clientedoc)
                {
                    Cartao = Acesso.Cliente.Cartao
                };

                // Any status code other than "0" aborts before Acesso.Cliente is touched, so a
                // failed reload leaves the previous client in place.
                if (Cliente.Status.Codigo != "0")
                {
                    throw new Exception(Cliente.Status.Mensagem + ".\n\nÉ necessário refazer o seu acesso ao aplicativo.");
                }

                Acesso.Cliente = Cliente;

                Acesso.Cliente.Pontos.PontosDisponiveis = Cliente.Pontos.PontosDisponiveis;
                Acesso.Cliente.Pontos.DataExpiracao = Cliente.Pontos.DataExpiracao;

                // A RefreshToken of "S" clears the notification token held in Acesso.
                if (Acesso.Cliente.RefreshToken.Equals("S"))
                {
                    Acesso.TokenNotification = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // The error is logged here and rethrown. ReloadPrincipal then adds its own entry
                // and sends the list.
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Principal", "ProcessarXML", _appVersion + " - " + _currentPlatform, ex));
                throw ex;
            }
        }

        /// <summary>
        /// Deletes the stored login before leaving, so the next start cannot reuse it. The absolute
        /// URI replaces the stack with LoginPage and passes reloaderror and the message.
        /// </summary>
        private async void RedirecionarErroLogin(string mensagem)
        {
            Commom.Vibrate(500);

            _dataAccess.DeleteLogin();

            var navParam = new NavigationParameters
            {
                { "login", null },
                { "reloaderror", true },
                { "mensagem", mensagem }
            };
            await _navigationService.NavigateAsync("app:///NavigationPage/LoginPage", navParam);
        }

        /// <summary>
        /// Builds a tab query in a fixed order: Carnes, Faturas, Lanctos, Pontos. For example,
        /// "Pontos|Faturas" gives
        /// "TabbedDetailsPage?createTab=InvoicesPage&amp;createTab=PointsPage&amp;selectedTab=InvoicesPage".
        /// </summary>
        private async void Detalhes()
        {
            _tabbedPagePath = "TabbedDetailsPage";
            var queryStringLst = new List<string>();

            try
            {
                var opcoes = new List<string>(Acesso.Cliente.OpcoesDisponiveis.Split('|'));

                //Montar telas de detalhes
                if (opcoes.IndexOf("Carnes") != -1)
                {
                    queryStringLst.Add(string.Format(@"createTab=PaymentCardsPage"));
                }

                if (opcoes.IndexOf("Faturas") != -1)
                {
                    queryStringLst.Add(string.Format(@"createTab=InvoicesPage"));
                }

                if (opcoes.IndexOf("Lanctos") != -1)
                {
                    queryStringLst.Add(string.Format(@"createTab=LastEntriesPage"));
                }

                if (opcoes.IndexOf("Pontos") != -1)
                {
                    queryStringLst.Add(string.Format(@"createTab=PointsPage"));
                }

                // selectedTab is always InvoicesPage, whatever tabs were created.
                queryStringLst.Add(string.Format(@"selectedTab=InvoicesPage"));

                if (queryStringLst.Count > 0)
                {
                    _tabbedPagePath += "?" + string.Join("&", queryStringLst);
                }

                // Disables DetalhesCommand for the duration of the navigation, through
                // ObservesCanExecute, so repeated taps cannot stack pages.
                CanNavigateDetails = false;
                await _navigationService.NavigateAsync(_tabbedPagePath);
                CanNavigateDetails = true;
            }
            catch (Exception ex)
            {
                Commom.RedToast("Não foi possível consultar os detalhes do cartão.");

                SendError("Home", "Detalhes", _appVersion + " - " + _currentPlatform, ex);
            }
        }

        private void MontarCumprimento()
        {
            var hora = DateTime.Now.Hour;
            var minuto = DateTime.Now.Minute;

            Cumprimento = "Olá,";
        }

        private void MontarMelhorDiaCompra()
        {
            // A best-day value of "10" yields "* Melhor dia de compra : 10".
            MelhorDiaCompra = "* Melhor dia de compra : " + Acesso.Cliente.Conta.DataMelhorDia;
        }

        private void MontarFatura()
        {
            // Combines phase and due date. For example, phase "Aberta" with due "15" gives "Fatura
            // Aberta - 15".
            DataFatura = "Fatura " + Acesso.Cliente.SituacaoFatura.FaseFatura + " - " + Acesso.Cliente.SituacaoFatura.DataVencimentoFatura;
            SaldoFatura = Acesso.Cliente.SituacaoFatura.SaldoFatura;

            if (Acesso.Cliente.SituacaoFatura.FaseFatura == "Aberta")
            {
                ObservacaoSaldoVisible = true;
            }
        }

        private void MontarRecarga()
        {
            DataRecarga = "Previsão de Recarga";
            // Joins the next recharge date and value with " - " into one display line.
            ValorRecarga = Acesso.Cliente.Carga.DataProximaCarga + " - " + Acesso.Cliente.Carga.ValorProximaCarga;

            TemRecarga = true;
        }

        /// <summary>
        /// The service call runs synchronously inside the loading dialog. A status "0" with at
        /// least one "sms" element opens AlertsPage; a status "0" with none shows a toast; any
        /// other status shows the server message.
        /// </summary>
        private async void GetAlertas()
        {
            var title = "Carregando...";

            try
            {
                System.Xml.XmlElement alertadoc;

                using (UserDialogs.Instance.Loading(title))
                {
                    var dtUltimoSMS = DateTime.Today;
                    // Goes back QtdeDiasSMS days from today, for example "30" gives 30 days
                    // earlier. A non-numeric setting throws into the general catch.
                    dtUltimoSMS = dtUltimoSMS.AddDays(-int.Parse(Acesso.Configuracao.QtdeDiasSMS));

                    // Takes the first ten characters of the default DateTime.ToString(), which
                    // under a dd/MM/yyyy culture is the date part alone.
                    var dt = dtUltimoSMS.ToString().Substring(0, 10);

                    alertadoc = _services.GetAlertas(Cliente.Cartao.Numero, dt).DocumentElement;

                    Alertas = new Alertas(alertadoc);
                }

                if (Alertas.Status.Codigo == "0")
                {
                    var lstAlertas = new List<Alerta>();
                    ListBuilder<Alerta>.Build(alertadoc, "sms", ref lstAlertas);

                    if (lstAlertas != null && lstAlertas.Count > 0)
                    {
                        var navParam = new NavigationParameters
                    {
                        { "alertas", lstAlertas },
                        { "result", Alertas }
                    };

                        // Passes both the parsed list and the whole Alertas result to AlertsPage.
                        await _navigationService.NavigateAsync("AlertsPage", navParam);
                    }
                    else
                    {
                        Commom.OrangeToast("Não existem alertas cadastrados.");
                    }
                }
                else
                {
                    Commom.RedToast(Alertas.Status.Mensagem, "Não foi possível recuperar os alertas.", tamanho: 02);
                }
            }
            catch (AggregateException ex)
            {
                Commom.RedToast("Não foi possível recuperar os alertas.");

                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Alertas", "RecuperarAlertas", _appVersion + " - " + _currentPlatform, ex));
                SendListErrors();
            }
            catch (Exception ex)
            {
                Commom.RedToast("Erro ao obter os últimos lançamentos.");

                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Alertas", "RecuperarAlertas", _appVersion + " - " + _currentPlatform, ex));
                SendListErrors();
            }
        }

        /// <summary>
        /// Requests the client with flag "S" replaced by "N" and replaces Acesso.Cliente before
        /// checking the status, so on failure Acesso.Cliente holds the failing response. A failing
        /// status deletes this stored login and throws an ArgumentException.
        /// </summary>
        private void GetCliente(Login login)
        {
            try
            {
                var clientedoc = _services.GetCliente(login, Acesso.TokenNotification, "N").DocumentElement;

                Acesso.Cliente = new Cliente(clientedoc);

                if (Acesso.Cliente.Status.Codigo != "0")
                {
                    string exceptionMsg;
                    // Server messages of two characters or fewer fall back to "Cartão inválido".
                    // For example, "OK" is replaced, while "Senha incorreta" is kept.
                    if (Acesso.Cliente.Status.Codigo != "0" && Acesso.Cliente.Status.Mensagem.Length > 2)
                    {
                        exceptionMsg = Acesso.Cliente.Status.Mensagem;
                    }
                    else
                    {
                        exceptionMsg = "Cartão inválido";
                    }

                    _dataAccess.DeleteLogin(login);
                    throw new ArgumentException(exceptionMsg);
                }
            }
            catch (ArgumentException argEx)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Login", "GetCliente", _appVersion + " - " + _currentPlatform, argEx));
                // Uses a bare throw, so the caller sees the original exception with its stack,
                // already logged in ErrorList.
                throw;
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Login", "GetCliente", _appVersion + " - " + _currentPlatform, ex));
                throw;
            }
        }
        #endregion

        #region Public Voids
        /// <summary>
        /// The lookup runs off the UI thread. Without a connection nothing happens. A fault comes
        /// back as an AggregateException, which is shown to the user and logged.
        /// </summary>
        public async void ExecuteLogin(Login login)
        {
            // Without a connection the method returns silently and no dialog appears.
            if (Commom.DoIHaveConnection())
            {
                using (UserDialogs.Instance.Loading("Carregando..."))
                {
                    try
                    {
                        await Task.Run(() => { GetCliente(login); })
                                    .ContinueWith(t =>
                                    {
                                        if (t.IsFaulted)
                                            throw t.Exception;
                                    });
                    }
                    catch (AggregateException ex)
                    {
                        // Shows the first inner message, normally the ArgumentException text
                        // raised by GetCliente.
                        Commom.RedToast(ex.InnerExceptions.Count > 0 ? ex.InnerExceptions[0].Message : ex.Message);
                        // Sends the entries GetCliente added to ErrorList before it rethrew.
                        SendListErrors();
                    }
                }
            }
        }
        #endregion

    }
}
