/*
 * Drives the side menu of the master-detail shell. The constructor splits the client's
 * pipe-separated option codes once and turns each code into a visible flag here and a matching
 * flag on the static Acesso state that other screens read. It then builds the "other services"
 * entries. Each menu command records its page key through _dataAccess, clears its CanNavigate flag
 * while NavigateAsync runs, and sets the flag back afterwards. The tab destinations call
 * MontarNavegacao first, which rebuilds _tabbedPagePath and _children, so those two fields only
 * ever hold the last built path.
 */
using GarroLor.Classes;
using GarroLor.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GarroLor.ViewModels
{
    /// <summary>
    /// Most state is filled once in the constructor, so option codes that change later are not
    /// reflected in the visible flags until a new instance is created; only MontarNavegacao
    /// re-reads the codes on every call.
    /// </summary>
    public class PrismMasterDetailPageViewModel : ViewModelBase
    {
        private bool _automaticVisible;
        private bool _paymentCardsVisible;
        private bool _invoicesVisible;
        private bool _lastEntriesVisible;
        private bool _pointsVisible;
        private bool _storesVisible;
        private bool _payQrCodeVisible;
        private bool _payBarCodeVisible;
        private bool _payGetPixVisible;
        private bool _getCardElo;
        private bool _otherServicesVisible;
        /// <summary>
        /// _listVisible starts true, while every other visibility flag starts false until the
        /// constructor finds a matching option code.
        /// </summary>
        private bool _listVisible = true;

        /// <summary>
        /// Holds the codes split from OpcoesDisponiveis in the constructor; MontarOutrosServicos
        /// iterates it, while MontarNavegacao works on its own local copy.
        /// </summary>
        List<string> _opcoes = new List<string>();
        /// <summary>
        /// Rewritten by each MontarNavegacao call and read straight after by the tab navigation
        /// that called it.
        /// </summary>
        String _tabbedPagePath = string.Empty;
        List<String> _children = new List<string>();

        public PrismMasterDetailPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            // ObservesCanExecute ties each command's CanExecute to the named flag, so clearing the
            // flag around an awaited navigation disables the bound button until the navigation
            // returns.
            HomeCommand = new DelegateCommand(Home).ObservesCanExecute(() => CanNavigateHome);
            PaymentCardsCommand = new DelegateCommand(PaymentCards).ObservesCanExecute(() => CanNavigatePaymentCard);
            InvoicesCommand = new DelegateCommand(Invoices).ObservesCanExecute(() => CanNavigateInvoices);
            LastEntriesCommand = new DelegateCommand(LastEntries).ObservesCanExecute(() => CanNavigateLastEntries);
            PointsCommand = new DelegateCommand(Points).ObservesCanExecute(() => CanNavigatePoints);
            StoresCommand = new DelegateCommand(Stores).ObservesCanExecute(() => CanNavigateStores);
            PayQrCodeCommand = new DelegateCommand(PayQrCode).ObservesCanExecute(() => CanNavigatePayQrCode);
            PayBarCodeCommand = new DelegateCommand(PayBarCode).ObservesCanExecute(() => CanNavigatePayBarCode);
            PayPixCommand = new DelegateCommand(PayPix).ObservesCanExecute(() => CanNavigatePix);
            FaleConoscoCommand = new DelegateCommand(FaleConosco).ObservesCanExecute(() => CanNavigateFaleConosco);
            // Runs the same ChangeCard handler as ChangeCardCommand, but only this command is
            // gated by CanNavigateRemoverLogin.
            AutomaticCommand = new DelegateCommand(ChangeCard).ObservesCanExecute(() => CanNavigateRemoverLogin);
            OtherServicesCommand = new DelegateCommand(OtherServices).ObservesCanExecute(() => CanNavigateOtherService);
            GetVirtualCardEloCommand = new DelegateCommand(CartaoVirtual).ObservesCanExecute(() => CanNavigateCardPage);
            ListCommand = new DelegateCommand(SavedCardsList).ObservesCanExecute(() => CanNavigateListCardsService);

            // These three commands have no CanExecute condition and can run at any time.
            ChangeCardCommand = new DelegateCommand(ChangeCard);
            CloseCommand = new DelegateCommand(Close);
            PoliticaCommand = new DelegateCommand(PrivacyPolicy);

            // The automatic entry is shown only when _dataAccess reports at least one stored
            // record; a count of zero hides it.
            if (_dataAccess.GetCount() == 0)
            {
                AutomaticVisible = false;
            }
            else
            {
                AutomaticVisible = true;
            }

            // Splitting "Faturas|Pontos|Pix" gives three codes. IndexOf on a List<string> uses
            // exact, case-sensitive equality, so "faturas" or " Faturas" matches nothing below.
            _opcoes = new List<string>(Acesso.Cliente.OpcoesDisponiveis.Split('|'));

            // A found code sets the bound flag and its Acesso twin; a missing code leaves both
            // untouched rather than resetting them to false.
            if (_opcoes.IndexOf("Carnes") != -1)
            {
                PaymentCardsVisible = true;
                Acesso.PaymentCardsVisible = true;
            }

            if (_opcoes.IndexOf("Faturas") != -1)
            {
                InvoicesVisible = true;
                Acesso.InvoicesVisible = true;
            }

            if (_opcoes.IndexOf("Lanctos") != -1)
            {
                LastEntriesVisible = true;
                Acesso.LastEntriesVisible = true;
            }

            if (_opcoes.IndexOf("Pontos") != -1)
            {
                PointsVisible = true;
                Acesso.PointsVisible = true;
            }

            // Other services are shown when any one of these codes is present; codes such as Pix,
            // B.Conta, C.Pgto, D.Via, A.Digital, Sinc or UrlExt on their own do not set this flag,
            // although MontarOutrosServicos builds entries for them.
            if (_opcoes.IndexOf("SMS") != -1
                            || _opcoes.IndexOf("F.Dig") != -1
                            || _opcoes.IndexOf("C.Via") != -1
                            || _opcoes.IndexOf("A.Pwd1") != -1
                            || _opcoes.IndexOf("F.Parc") != -1
                            || _opcoes.IndexOf("AutorPw") != -1
                            || _opcoes.IndexOf("Autor") != -1
                            || _opcoes.IndexOf("A.Venc") != -1
                            || _opcoes.IndexOf("C.Virt") != -1
                            || _opcoes.IndexOf("Trf") != -1
                            || _opcoes.IndexOf("Pg.QrCode") != -1
                            || _opcoes.IndexOf("Pg.Boleto") != -1
                            || _opcoes.IndexOf("CvElo") != -1)
            {
                // Writes the backing field instead of the OtherServicesVisible setter, so
                // SetProperty raises no change notification for this assignment.
                _otherServicesVisible = true;
                Acesso.OtherServicesVisible = true;
            }

            // Stores depend on the credentialed-store count, not on an option code; a count of 0
            // hides them.
            if (Acesso.Cliente.LojasCredenciadas.QtdeLojasCredenciadas > 0)
            {
                StoresVisible = true;
                Acesso.StoresVisible = true;
            }

            if (_opcoes.IndexOf("Pg.QrCode") != -1)
            {
                PayQrCodeVisible = true;
                Acesso.PayQrCodeVisible = true;
            }

            if (_opcoes.IndexOf("Pg.Boleto") != -1)
            {
                PayBarCodeVisible = true;
                Acesso.PayBarCodeVisible = true;
            }

            if (_opcoes.IndexOf("CvElo") != -1)
            {
                GetVirtualCardEloVisible = true;
                Acesso.GetVirtualCardEloVisible = true;
            }

            if (_opcoes.IndexOf("Pix") != -1)
            {
                PayGetPixVisible = true;
                Acesso.PayGetPixVisible = true;
            }

            // Unlike the other Acesso flags, CanAskEmailInvoice is set in both branches, so it is
            // reset to false whenever F.Mail is absent.
            if (_opcoes.IndexOf("F.Mail") != -1)
            {
                Acesso.CanAskEmailInvoice = true;
            }
            else
            {
                Acesso.CanAskEmailInvoice = false;
            }

            if (_opcoes.IndexOf("F.Parc") != -1)
            {
                Acesso.CanParcelateInvoice = true;
            }

            // Either authorization code, Autor or AutorPw, enables purchase authorization.
            if (_opcoes.IndexOf("AutorPw") != -1 || _opcoes.IndexOf("Autor") != -1)
            {
                Acesso.CanAskPurchaseAuthorization = true;
            }

            // Pg.QrCode is checked a second time to enable QR reading in addition to the payment
            // entry enabled above.
            if (_opcoes.IndexOf("Pg.QrCode") != -1)
            {
                Acesso.CanReadQrCode = true;
            }

            // Runs last because the F.Parc entry it builds depends on Acesso.CanParcelateInvoice,
            // which is set just above.
            MontarOutrosServicos();
        }

        /// <summary>
        /// Each bindable setter goes through SetProperty, which stores the value and raises
        /// PropertyChanged only when the value actually changes.
        /// </summary>
        public bool AutomaticVisible { get => _automaticVisible; set => SetProperty(ref _automaticVisible, value); }
        public DelegateCommand HomeCommand { get; set; }

        public DelegateCommand PaymentCardsCommand { get; set; }

        public bool PaymentCardsVisible { get => _paymentCardsVisible; set => SetProperty(ref _paymentCardsVisible, value); }

        public DelegateCommand InvoicesCommand { get; set; }

        public bool InvoicesVisible { get => _invoicesVisible; set => SetProperty(ref _invoicesVisible, value); }

        public DelegateCommand LastEntriesCommand { get; set; }
        public bool LastEntriesVisible { get => _lastEntriesVisible; set => SetProperty(ref _lastEntriesVisible, value); }
        public DelegateCommand PointsCommand { get; set; }

        public bool PointsVisible { get => _pointsVisible; set => SetProperty(ref _pointsVisible, value); }
        public DelegateCommand StoresCommand { get; set; }
        public bool StoresVisible { get => _storesVisible; set => SetProperty(ref _storesVisible, value); }
        public DelegateCommand PayQrCodeCommand { get; set; }
        public bool PayQrCodeVisible { get => _payQrCodeVisible; set => SetProperty(ref _payQrCodeVisible, value); }
        public DelegateCommand PayBarCodeCommand { get; set; }
        public bool PayBarCodeVisible { get => _payBarCodeVisible; set => SetProperty(ref _payBarCodeVisible, value); }
        public DelegateCommand PayPixCommand { get; set; }
        public bool PayGetPixVisible { get => _payGetPixVisible; set => SetProperty(ref _payGetPixVisible, value); }
        public DelegateCommand ChangeCardCommand { get; set; }
        public DelegateCommand CloseCommand { get; set; }
        public DelegateCommand FaleConoscoCommand { get; set; }
        public DelegateCommand AutomaticCommand { get; set; }

        public DelegateCommand PoliticaCommand { get; set; }

        public DelegateCommand OtherServicesCommand { get; set; }
        public bool GetVirtualCardEloVisible { get => _getCardElo; set => SetProperty(ref _getCardElo, value); }

        public bool OtherServicesVisible { get => _otherServicesVisible; set => SetProperty(ref _otherServicesVisible, value); }

        public DelegateCommand GetVirtualCardEloCommand { get; set; }
        public DelegateCommand ListCommand { get; set; }
        public string AppVersion { get => _appVersion; set => SetProperty(ref _appVersion, value); }

        public bool ListVisible { get => _listVisible; set => SetProperty(ref _listVisible, value); }

        /// <summary>
        /// Opens the client's own privacy-policy URL when one is set, otherwise the default below.
        /// A client value that new Uri cannot parse throws synchronously, and the catch falls back
        /// to the default.
        /// </summary>
        private void PrivacyPolicy()
        {
            // Default address, used when the client has no policy URL or an unparsable one.
            string politica = "https://www.privacy-portal.example/politica-de-privacidade/";

            if (string.IsNullOrEmpty(Acesso.Cliente.UrlPoliticaPrivacidade))
            {
                Browser.OpenAsync(new Uri(politica), BrowserLaunchMode.SystemPreferred);
            }
            else
            {
                try
                {
                    Browser.OpenAsync(new Uri(Acesso.Cliente.UrlPoliticaPrivacidade), BrowserLaunchMode.SystemPreferred);
                }
                catch (Exception)
                {
                    Browser.OpenAsync(new Uri(politica), BrowserLaunchMode.SystemPreferred);
                }
            }
        }

        //Navegation Commands -----------------------
        private async void Home()
        {
            // Each menu handler records its own page key through SetCurrentPage before navigating.
            _dataAccess.SetCurrentPage("home");
            CanNavigateHome = false;
            // The leading "/" makes Prism navigate absolutely, resetting the stack to this
            // master-detail page with the greeting page as detail instead of pushing onto the
            // current stack.
            await _navigationService.NavigateAsync("/PrismMasterDetailPage/NavigationMenuPage/GreetingPage");
            CanNavigateHome = true;
        }

        private async void PaymentCards()
        {
            _dataAccess.SetCurrentPage("paymentcard_menu");
            // Must run before NavigateAsync because it rebuilds _tabbedPagePath with the enabled
            // tabs and PaymentCardsPage as the selected tab.
            MontarNavegacao("paymentcards");
            // The menu key travels as the origem parameter, so the tabbed page receives the entry
            // that opened it.
            NavigationParameters parametros = new NavigationParameters
            {
                { "origem", "paymentcard_menu" }
            };
            CanNavigatePaymentCard = false;
            await _navigationService.NavigateAsync(_tabbedPagePath, parametros);
            CanNavigatePaymentCard = true;
        }

        private async void Invoices()
        {
            _dataAccess.SetCurrentPage("invoices_menu");
            // Same flow as PaymentCards, with InvoicesPage as the selected tab; LastEntries and
            // Points below follow the same pattern.
            MontarNavegacao("invoices");

            NavigationParameters parametros = new NavigationParameters
            {
                { "origem", "invoices_menu" }
            };
            CanNavigateInvoices = false;
            await _navigationService.NavigateAsync(_tabbedPagePath, parametros);
            CanNavigateInvoices = true;
        }

        private async void LastEntries()
        {
            _dataAccess.SetCurrentPage("lastentries_menu");
            MontarNavegacao("lastentries");

            NavigationParameters parametros = new NavigationParameters
            {
                { "origem", "lastentries_menu" }
            };
            CanNavigateLastEntries = false;
            await _navigationService.NavigateAsync(_tabbedPagePath, parametros);
            CanNavigateLastEntries = true;
        }

        private async void Points()
        {
            _dataAccess.SetCurrentPage("points_menu");
            MontarNavegacao("points");

            NavigationParameters parametros = new NavigationParameters
            {
                { "origem", "points_menu" }
            };
            CanNavigatePoints = false;
            await _navigationService.NavigateAsync(_tabbedPagePath, parametros);
            CanNavigatePoints = true;
        }

        private async void Stores()
        {
            String _pageName = string.Empty;
            NavigationParameters parametros = null;
            _dataAccess.SetCurrentPage("stores_menu");
            // Above the configured threshold the filter page opens first. For example, 120 stores
            // with QtdeLojasFiltro "50" go to StoresFilterPage, while 50 or 30 stores go straight
            // to StoresPage with ValidateGeoLocation set.
            if (Acesso.Cliente.LojasCredenciadas.QtdeLojasCredenciadas > Int32.Parse(Acesso.Configuracao.QtdeLojasFiltro))
            {
                // Relative path, so the pages are pushed under NavigationMenuPage/GreetingPage
                // instead of resetting the whole app.
                _pageName = "NavigationMenuPage/GreetingPage/StoresFilterPage";
                parametros = new NavigationParameters { { "origem", "stores_menu" } };
            }
            else
            {
                _pageName = "NavigationMenuPage/GreetingPage/StoresPage";
                parametros = new NavigationParameters
                {
                    { "origem", "stores_menu" },
                    { "ValidateGeoLocation", "true" }
                };
            }

            CanNavigateStores = false;
            await _navigationService.NavigateAsync(_pageName, parametros);
            CanNavigateStores = true;
        }

        /// <summary>
        /// Delegates navigation to Commom.GoToOtherServices with the QR payment page name; the call
        /// is not awaited.
        /// </summary>
        private void PayQrCode()
        {
            _dataAccess.SetCurrentPage("payqrcode_menu");
            CanNavigatePoints = false;
            Commom.GoToOtherServices(_navigationService, "OtherServicesPayQrCodePage");
            CanNavigatePoints = true;
        }

        private async void PayBarCode()
        {
            _dataAccess.SetCurrentPage("paybarcode_menu");
            CanNavigateBoleto = false;
            await _navigationService.NavigateAsync("NavigationMenuPage/GreetingPage/OtherServicesBillPaymentStartPage");
            CanNavigateBoleto = true;
        }

        private async void PayPix()
        {
            _dataAccess.SetCurrentPage("paypix_menu");
            CanNavigatePix = false;
            await _navigationService.NavigateAsync("NavigationMenuPage/GreetingPage/OtherServicesPixPaymentStartPage");
            CanNavigatePix = true;
        }

        private async void SavedCardsList()
        {
            // Passes the saved cards as the cartoes parameter, so SavedCardsListPage fills its
            // list from it instead of reading storage again.
            List<Cartao> _usedCards = _dataAccess.GetSavedCardsList();
            NavigationParameters parametros = new NavigationParameters
            {
                { "cartoes", _usedCards }
            };
            CanNavigateListCardsService = false;
            await _navigationService.NavigateAsync("NavigationMenuPage/GreetingPage/SavedCardsListPage", parametros);
            CanNavigateListCardsService = true;
        }

        private void ChangeCard()
        {
            List<DatabaseModels.Login> _logins = _dataAccess.GetSavedLoginsList();
            // With exactly one saved login, that login is deleted and the app restarts at
            // LoginPage. With zero or several logins, the list-cards screen is shown with those
            // logins.
            if (_logins.Count == 1)
            {
                _dataAccess.DeleteLogin();
                CanNavigateRemoverLogin = false;
                _navigationService.NavigateAsync("app:///NavigationPage/LoginPage");
                CanNavigateRemoverLogin = true;
            }
            else
            {
                Commom.GoToListCards(_navigationService, _logins, true);
            }
        }

        private async void CartaoVirtual()
        {
            _dataAccess.SetCurrentPage("virtualcard_menu");
            // Preferences.Get returns false when Biometria was never stored. When biometrics is
            // on, DigitalPrint handles authentication and the move to CardPage; otherwise CardPage
            // opens directly.
            var biometriaEstaLigada = Preferences.Get("Biometria", false);

            DigitalPrint digital = new DigitalPrint();
            NavigationParameters parametros = new NavigationParameters();
            parametros.Add("elo", true);
            // Stores elocard as true before either branch runs, so the flag is persisted whichever
            // path is taken.
            Preferences.Set("elocard", true);

            if (biometriaEstaLigada)
            {
                DigitalPrint fingerprintAuthen = new DigitalPrint();
                fingerprintAuthen.TratarVisualizacaoOtherServices(_navigationService, "NavigationMenuPage/GreetingPage/CardPage");
            }
            else
            {
                CanNavigateCardPage = false;
                await _navigationService.NavigateAsync("NavigationMenuPage/GreetingPage/CardPage");
                CanNavigateCardPage = true;
            }
        }

        private async void OtherServices()
        {
            _dataAccess.SetCurrentPage("otherservices_menu");
            CanNavigateOtherService = false;
            await _navigationService.NavigateAsync("NavigationMenuPage/GreetingPage/OtherServicesPage");
            CanNavigateOtherService = true;
        }

        private async void FaleConosco()
        {
            _dataAccess.SetCurrentPage("contact_menu");
            CanNavigateFaleConosco = false;
            await _navigationService.NavigateAsync("NavigationMenuPage/GreetingPage/ContactPage");
            CanNavigateFaleConosco = true;
        }

        private void Close()
        {
            DatabaseModels.Login _login = _dataAccess.GetLogin(Acesso.Cliente.Cartao.Numero, Acesso.Cliente.Cartao.Senha);
            NavigationParameters parametros = new NavigationParameters
            {
                { "login", _login },
                { "close", true }
            };
            CanNavigateRemoverLogin = false;
            _navigationService.NavigateAsync("app:///NavigationPage/LoginPage", parametros);
            CanNavigateRemoverLogin = true;
        }

        /// <summary>
        /// Builds _outrosServicos entries as "fontFamily|icon|label|target" strings, where target
        /// is a page name or, for UrlExt, an external link. The Adicionar Cartão entry always comes
        /// first; the rest follow the order in which codes appear in _opcoes.
        /// </summary>
        private void MontarOutrosServicos()
        {
            // Clearing first means a second call replaces the list rather than appending duplicate
            // entries.
            if (_outrosServicos.Count > 0)
            {
                _outrosServicos.Clear();
            }
            String _cardDescription = String.Empty;
            // The label of the C.Virt entry depends on whether CvElo is also among the codes.
            if (_opcoes.IndexOf("CvElo") != -1)
            {
                _cardDescription = "Cartão Virtual Elo/QRCode";
            }
            else
            {
                _cardDescription = "Cartão Virtual/QRCode";
            }

            string _fingerprintDescription = String.Empty;
            string _fingerprintFontIcon = String.Empty;
            string _fingerprintFontFamily = String.Empty;

            // The font family, glyph and label of the A.Digital entry differ between iOS and other
            // platforms.
            if (Device.RuntimePlatform == "iOS")
            {
                _fingerprintDescription = "Biometria/Face ID";
                _fingerprintFontIcon = "\ue900";
                _fingerprintFontFamily = "AL";
            }
            else
            {
                _fingerprintDescription = "Biometria";
                _fingerprintFontIcon = "\udb80\ude37";
                _fingerprintFontFamily = "MD";
            }

            _outrosServicos.Add("MD|\udb81\ude76|Adicionar Cartão|SavedCardsListPage");

            // Unknown codes are skipped, and repeated codes add repeated entries. Autor and
            // AutorPw add identical entries, so a client with both gets two.
            foreach (var opcao in _opcoes)
            {
                switch (opcao)
                {
                    case "C.Virt":
                        _outrosServicos.Add("MD|\udb80\udd9b|" + _cardDescription + "|CardPage");
                        break;
                    case "F.Dig":
                        _outrosServicos.Add("MD|\udb80\uddc1|Fatura Digital|OtherServicesInvoicePage");
                        break;
                    case "SMS":
                        _outrosServicos.Add("MD|\udb80\udc9e|Alertas/SMS|OtherServicesSMSPage");
                        break;
                    case "C.Via":
                        // The cancel-card entry needs at least one client card.
                        if (Acesso.Cliente.CartoesCliente.Cartoes.Count > 0)
                        {
                            _outrosServicos.Add("MD|\udb81\udde4|Cancelar Cartão|OtherServicesCancelCardPage");
                        }
                        break;
                    case "B.Conta":
                        _outrosServicos.Add("MD|\udb86\udce8|Bloqueio Conta Cartão|OtherServicesBlockCardPage");
                        break;
                    case "A.Pwd1":
                        _outrosServicos.Add("MD|\udb81\udf73|Alterar Senha|OtherServicesChangePWDPage");
                        break;
                    case "F.Parc":
                        // Re-checks Acesso.CanParcelateInvoice, which the constructor set from
                        // this same F.Parc code before calling this method.
                        if (Acesso.CanParcelateInvoice)
                        {
                            _outrosServicos.Add("MD|\udb80\udced|Parcelar Fatura|OtherServicesInvoiceInstallmentPage");
                        }
                        break;
                    case "Autor":
                        _outrosServicos.Add("MD|\udb80\udd10|Pagto Sem QRCode|OtherServicesPurchaseAuthorizationPage");
                        break;
                    case "AutorPw":
                        _outrosServicos.Add("MD|\udb80\udd10|Pagto Sem QRCode|OtherServicesPurchaseAuthorizationPage");
                        break;
                    case "Pg.QrCode":
                        _outrosServicos.Add("MD|\udb81\udc32|Pagto Com QRCode|OtherServicesPayQrCodePage");
                        break;
                    case "Pg.Boleto":
                        _outrosServicos.Add("MD|\udb80\udc72|Pagamento de Contas|OtherServicesBillPaymentStartPage");
                        break;
                    case "Pix":
                        _outrosServicos.Add("MI|\ueaa3|Transferência Pix|OtherServicesPixPaymentStartPage");
                        break;
                    case "C.Pgto":
                        _outrosServicos.Add("MD|\udb81\udc49|Comprovantes Pagto|OtherServicesProofPaymentsPage");
                        break;
                    case "A.Venc":
                        _outrosServicos.Add("MD|\udb80\udde1|Alterar Vencimento|OtherServicesChangeDueDatePage");
                        break;
                    case "D.Via":
                        // The unlock entry needs at least one blocked card.
                        if (Acesso.Cliente.CartoesBloqueados.Cartoes.Count > 0)
                        {
                            _outrosServicos.Add("MD|\udb81\ude76|Desbloquear Cartão|OtherServicesUnlockCardPage");
                        }
                        break;
                    case "Trf":
                        _outrosServicos.Add("MD|\udb84\udc65|Transf.Limite|OtherServicesValidateTransferLimitPage");
                        break;
                    case "A.Digital":
                        // Uses the platform-specific font, glyph and label chosen above.
                        _outrosServicos.Add(_fingerprintFontFamily + "|" + _fingerprintFontIcon + "|" + _fingerprintDescription + "|OtherServicesFingerPrintAuthentication");
                        break;
                    case "Sinc":
                        // The synchronization entry is added only on Android; elsewhere the Sinc
                        // code is ignored.
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            _outrosServicos.Add("MD|\udb81\udce6|Sincronização|OtherServicesSynchronizationPage");
                        }
                        break;
                    case "UrlExt":
                        // Label and target come from the client's UrlExterna, so the fourth field
                        // holds a link rather than a page name.
                        _outrosServicos.Add("MD|\udb81\udd9f|" + Acesso.Cliente.UrlExterna.Descricao + "|" + Acesso.Cliente.UrlExterna.Link);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a Prism path with query parameters: one createTab per enabled tab code in a fixed
        /// order, then selectedTab for the requested view. For example, codes Faturas and Pontos
        /// with view "invoices" give
        /// TabbedDetailsPage?createTab=InvoicesPage&amp;createTab=PointsPage&amp;selectedTab=InvoicesPage.
        /// </summary>
        private void MontarNavegacao(String view)
        {
            _tabbedPagePath = "NavigationMenuPage/GreetingPage/TabbedDetailsPage";
            // Clearing keeps tabs from a previous call from carrying over into this path.
            _children.Clear();

            // Re-reads the option codes on every call into a local that hides the _opcoes field.
            List<String> _opcoes = new List<string>(Acesso.Cliente.OpcoesDisponiveis.Split('|'));
            if (_opcoes.IndexOf("Carnes") != -1)
            {
                _children.Add("createTab=" + "PaymentCardsPage");
            }
            if (_opcoes.IndexOf("Faturas") != -1)
            {
                _children.Add("createTab=" + "InvoicesPage");
            }
            if (_opcoes.IndexOf("Lanctos") != -1)
            {
                _children.Add("createTab=" + "LastEntriesPage");
            }
            if (_opcoes.IndexOf("Pontos") != -1)
            {
                _children.Add("createTab=" + "PointsPage");
            }

            // An unrecognized view adds no selectedTab parameter.
            switch (view)
            {
                case "paymentcards":
                    _children.Add("selectedTab=" + "PaymentCardsPage");
                    break;
                case "invoices":
                    _children.Add("selectedTab=" + "InvoicesPage");
                    break;
                case "lastentries":
                    _children.Add("selectedTab=" + "LastEntriesPage");
                    break;
                case "points":
                    _children.Add("selectedTab=" + "PointsPage");
                    break;
            }

            // The "?" is appended only when there is at least one parameter, so with no tab codes
            // and an unrecognized view the bare path is used.
            if (_children.Count > 0)
            {
                _tabbedPagePath += "?" + String.Join("&", _children);
            }
        }
    }
}
