/*
 * Lets a cardholder pay an accredited store without a QR code by picking a store, picking an
 * installment option for it, entering amount and password, and sending an authorization.
 * Navigation runs InicializarFormulario, which loads stores through CarregarLojas. Choosing a
 * store index runs TratarSelecaoLoja, which loads that store's installments through
 * CarregarParcelamentos. Autorizar then validates the form, asks for confirmation and sends the
 * request. Each service call is parsed on a worker thread behind a loading dialog and written into
 * a shared field (_lojas, _parcelamentos, autorizacao), which the caller reads after the await,
 * and failures are appended to ErrorList at each level they pass through.
 */
using Acr.UserDialogs;
using GarroLor.Classes;
using static GarroLor.Custom.Util;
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
using System.Windows.Input;
using Xamarin.Forms;
using static GarroLor.Models.Acesso;

namespace GarroLor.ViewModels
{
    public class OtherServicesPurchaseAuthorizationPageViewModel : ViewModelBase
    {
        #region Atributos

        /// <summary>
        /// Raw store list written by ProcessarXMLLojas on a worker thread; CarregarLojas copies it
        /// into LojasCollection after the await.
        /// </summary>
        private List<Loja> _lojas;
        /// <summary>
        /// Raw installment list written by ProcessarXMLParcelamentos on a worker thread and copied
        /// into ParcelamentosCollection after the await.
        /// </summary>
        private List<Parcelamento> _parcelamentos;
        private ObservableCollection<Loja> _lojasCollection;
        private ObservableCollection<Parcelamento> _parcelamentosCollection;
        /// <summary>
        /// Subset of LojasCollection matching SearchText. The store index refers to this list,
        /// because TratarSelecaoLoja reads FilteredLojasCollection[index]; when SearchText is blank
        /// it is the same instance as LojasCollection.
        /// </summary>
        private ObservableCollection<Loja> _filteredLojasCollection;
        private string _valor;
        private string _senha;
        private string _searchtext;
        /// <summary>
        /// Result of the last authorization request, replaced by ProcessarXMLAutorizacao and read
        /// by Autorizar after the worker task completes.
        /// </summary>
        private Autorizacao autorizacao = new Autorizacao();
        /// <summary>
        /// -1 means no store chosen; because the setter reacts only to a change, -1 also works as
        /// the reset value.
        /// </summary>
        private int _lojaSelectedIndex = -1;
        private int _parcelamentoSelectedIndex = -1;
        /// <summary>
        /// Gates InstallCommand through ObservesCanExecute and is false while an authorization
        /// request is running.
        /// </summary>
        private bool _canSearch = true;

        #endregion

        #region Variáveis de TELA

        public Loja LojaSelected { get; set; }
        public Parcelamento ParcelamentoSelected { get; set; }
        public ICommand InstallCommand { get; set; }
        public ICommand SearchCommand { get; private set; }

        public int LojaSelectedIndex
        {
            get { return _lojaSelectedIndex; }
            // A different index is stored and then TratarSelecaoLoja is started without being
            // awaited; that method catches and reports its own errors. Assigning the index already
            // held does nothing.
            set
            {
                try
                {
                    if (_lojaSelectedIndex != value)
                    {
                        SetProperty(ref _lojaSelectedIndex, value);
                        TratarSelecaoLoja(value);
                    }
                }
                catch (Exception)
                {
                    Commom.RedToast("Não foi possível carregar as lojas.");
                }
            }
        }

        public int ParcelamentoSelectedIndex
        {
            get { return _parcelamentoSelectedIndex; }
            // Same change-only rule as LojaSelectedIndex; setting -1 reaches
            // TratarSelecaoParcelamento, which ignores it.
            set
            {
                try
                {
                    if (_parcelamentoSelectedIndex != value)
                    {
                        SetProperty(ref _parcelamentoSelectedIndex, value);
                        TratarSelecaoParcelamento(value);
                    }
                }
                catch (Exception)
                {
                    Commom.RedToast("Não foi possível carregar os parcelamentos.");
                }
            }
        }

        public ObservableCollection<Parcelamento> ParcelamentosCollection { get => _parcelamentosCollection; set => SetProperty(ref _parcelamentosCollection, value); }

        public ObservableCollection<Loja> LojasCollection { get => _lojasCollection; set => SetProperty(ref _lojasCollection, value); }

        public ObservableCollection<Loja> FilteredLojasCollection { get => _filteredLojasCollection; set => SetProperty(ref _filteredLojasCollection, value); }

        public string SearchText
        {
            get => _searchtext;
            set => SetProperty(ref _searchtext, value);
        }

        public string Valor
        {
            get => _valor;
            set => SetProperty(ref _valor, value);
        }

        public string Senha
        {
            get => _senha;
            set => SetProperty(ref _senha, value);
        }

        public bool CanSearch
        {
            get => _canSearch;
            set => SetProperty(ref _canSearch, value);
        }

        #endregion

        #region Construtor

        public OtherServicesPurchaseAuthorizationPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Titulo = "Pagto Sem QRcode";

            // Prism re-evaluates CanExecute whenever CanSearch raises PropertyChanged, so the
            // authorize command is disabled while CanSearch is false.
            InstallCommand = new DelegateCommand(Autorizar).ObservesCanExecute(() => CanSearch);
            this.SearchCommand = new DelegateCommand(this.Search);
        }

        #endregion

        #region Search

        private void Search()
        {
            this.FilterLojas();
        }

        /// <summary>
        /// CarregarLojas also reapplies the search filter before returning, so
        /// FilteredLojasCollection is refreshed as well.
        /// </summary>
        public async Task LoadLojasCollection()
        {
            this.LojasCollection = await CarregarLojas();
        }

        /// <summary>
        /// Case-insensitive substring match on Nome: SearchText "far" keeps "Farmácia Central"
        /// because "farmácia central" contains "far". A blank or whitespace-only search shares
        /// LojasCollection instead of copying it.
        /// </summary>
        private void FilterLojas()
        {
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                var filteredLoja = this.LojasCollection.Where(loja => loja.Nome.ToLower().Contains(this.SearchText.ToLower()));
                this.FilteredLojasCollection = new ObservableCollection<Loja>(filteredLoja);
            }
            else
            {
                this.FilteredLojasCollection = this.LojasCollection;
            }
        }

        #endregion

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("otherservicesAComp");
            _dataAccess.GetCurrentPage();
            InicializarFormulario();
        }

        /// <summary>
        /// async void because it is started from OnNavigatedTo, which cannot await it; every
        /// exception has to be handled inside this try block.
        /// </summary>
        private async void InicializarFormulario()
        {
            try
            {
                _lojas = new List<Loja>();
                // Writes the backing field directly, bypassing the setter, so the later assignment
                // of 0 counts as a change and fires TratarSelecaoLoja even if store 0 was chosen
                // before.
                _lojaSelectedIndex = -1;
                LojaSelected = null;

                LojasCollection = await CarregarLojas();

                // With exactly one store it is picked automatically, and through the setter its
                // installments are loaded too. Without a connection CarregarLojas returns the
                // current LojasCollection unchanged, so this reads whatever was there.
                if (LojasCollection.Count == 1)
                {
                    LojaSelected = LojasCollection[0];
                    LojaSelectedIndex = 0;
                }
            }
            catch (Exception e)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Sem QRCode", "InicializarFormulario", _appVersion + " - " + _currentPlatform, e));
                SendListErrors();
                Commom.RedToast("Erro ao montar filtro de lojas.");
            }
        }

        /// <summary>
        /// index is a position in FilteredLojasCollection. Any earlier installment choice is
        /// cleared before the options for the new store's Codigo are loaded, and a single returned
        /// option is selected.
        /// </summary>
        public async Task TratarSelecaoLoja(int index)
        {
            try
            {
                if (index != -1)
                {
                    // When called from the setter the backing field already holds this index, so
                    // this assignment is ignored and does not call back into this method.
                    LojaSelectedIndex = index;
                    LojaSelected = FilteredLojasCollection[LojaSelectedIndex];

                    ParcelamentoSelected = null;
                    ParcelamentosCollection = null;
                    _parcelamentos = new List<Parcelamento>();
                    // Going through the property to -1 makes a later pick of option 0 register as
                    // a change.
                    ParcelamentoSelectedIndex = -1;

                    using (UserDialogs.Instance.Loading(_loadingMessage, null, null, true))
                    {
                        this.ParcelamentosCollection = await CarregarParcelamentos(LojaSelected.Codigo);
                    }

                    // CarregarParcelamentos already selects a lone option; the index assignment
                    // here is then unchanged and ignored, and ParcelamentoSelected is set to the
                    // same item.
                    if (ParcelamentosCollection.Count == 1)
                    {
                        ParcelamentoSelectedIndex = 0;
                        ParcelamentoSelected = ParcelamentosCollection[ParcelamentoSelectedIndex];
                    }
                }
            }
            catch (Exception e)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Sem QRCode", "TratarSelecaoLoja", _appVersion + " - " + _currentPlatform, e));
                SendListErrors();
                Commom.RedToast("Não foi possível selecionar a loja e carregar as opções de parcelamentos.");
            }
        }

        private void TratarSelecaoParcelamento(int index)
        {
            try
            {
                if (index != -1)
                {
                    ParcelamentoSelectedIndex = index;
                    ParcelamentoSelected = ParcelamentosCollection[ParcelamentoSelectedIndex];
                }
            }
            catch (Exception e)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Sem QRCode", "TratarSelecaoParcelamento", _appVersion + " - " + _currentPlatform, e));
                SendListErrors();
                GarroLor.Classes.Commom.RedToast("Não foi possível selecionar o parcelamento.");
            }
        }

        /// <summary>
        /// Without a connection it returns the current LojasCollection without calling the service.
        /// Otherwise it nulls the collection, parses stores on a worker thread behind a loading
        /// dialog, rebuilds LojasCollection from _lojas and reapplies the filter.
        /// </summary>
        private async Task<ObservableCollection<Loja>> CarregarLojas()
        {
            try
            {
                _lojas = new List<Loja>();

                if (Commom.DoIHaveConnection())
                {
                    LojasCollection = null;

                    using (UserDialogs.Instance.Loading(_loadingMessage, null, null, true))
                    {
                        try
                        {
                            // The continuation rethrows the worker's AggregateException, so
                            // awaiting it raises that AggregateException rather than the inner
                            // error. ConfigureAwait(true) resumes on the captured context before
                            // the collections below are assigned.
                            await Task.Run(() =>
                            {
                                ProcessarXMLLojas();
                            }).ContinueWith(t => { if (t.IsFaulted) { throw t.Exception; } }).ConfigureAwait(true);
                        }
                        catch (AggregateException e)
                        {
                            throw e;
                        }
                    }

                    LojasCollection = new ObservableCollection<Loja>(_lojas.ToList());

                    FilterLojas();
                }

                return LojasCollection;
            }
            catch (AggregateException e)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Sem QRCode", "CarregarLojas", _appVersion + " - " + _currentPlatform, e));
                throw e;
            }
            catch (Exception e)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Sem QRCode", "CarregarLojas", _appVersion + " - " + _currentPlatform, e));
                throw e;
            }
        }

        /// <summary>
        /// Runs on a worker thread. It passes the root element of the store response and the
        /// element name "loja" to ListBuilder, which writes the parsed list back into _lojas
        /// through the ref argument.
        /// </summary>
        private void ProcessarXMLLojas()
        {
            _lojas = new List<Loja>();

            try
            {
                ListBuilder<Loja>.Build(_services.GetLojasCredenciadas("", 0, "", -1, "0", "0", "S", "N", "N").DocumentElement,
                    "loja",
                    ref _lojas);
            }
            catch (Exception e)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Sem QRCode", "ProcessarXMLLojas", _appVersion + " - " + _currentPlatform, e));
                throw e;
            }
        }

        /// <summary>
        /// Follows the same steps as CarregarLojas for the installment options of store codigoLoja,
        /// and selects the only option when exactly one is returned.
        /// </summary>
        private async Task<ObservableCollection<Parcelamento>> CarregarParcelamentos(string codigoLoja)
        {
            try
            {
                _parcelamentos = new List<Parcelamento>();

                if (Commom.DoIHaveConnection())
                {
                    ParcelamentosCollection = null;

                    ParcelamentosCollection?.Clear();
                    using (UserDialogs.Instance.Loading(_loadingMessage, null, null, true))
                    {
                        try
                        {
                            await Task.Run(() =>
                            {
                                ProcessarXMLParcelamentos(codigoLoja);
                            }).ContinueWith(t => { if (t.IsFaulted) { throw t.Exception; } }).ConfigureAwait(true);
                        }
                        catch (AggregateException e)
                        {
                            throw e;
                        }
                    }

                    ParcelamentosCollection = new ObservableCollection<Parcelamento>(_parcelamentos.ToList());

                    if (_parcelamentos.Count == 1)
                    {
                        // Skips the reselection when option 0 is already chosen; otherwise the
                        // setter also runs TratarSelecaoParcelamento for index 0.
                        if (ParcelamentoSelectedIndex != 0)
                        {
                            ParcelamentoSelectedIndex = 0;
                            ParcelamentoSelected = ParcelamentosCollection[ParcelamentoSelectedIndex];
                        }
                    }
                }

                return ParcelamentosCollection;
            }
            catch (AggregateException e)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Sem QRCode", "CarregarParcelamentos", _appVersion + " - " + _currentPlatform, e));
                throw e;
            }
            catch (Exception e)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Sem QRCode", "CarregarParcelamentos", _appVersion + " - " + _currentPlatform, e));
                throw e;
            }
        }

        /// <summary>
        /// Runs on a worker thread and parses the "parcela" elements of the response for codigoLoja
        /// into _parcelamentos through the ref argument.
        /// </summary>
        private void ProcessarXMLParcelamentos(string codigoLoja)
        {
            _parcelamentos = new List<Parcelamento>();

            try
            {
                ListBuilder<Parcelamento>.Build(_services.GetParcelasAutorizacao(codigoLoja).DocumentElement,
                    "parcela",
                    ref _parcelamentos);
            }
            catch (Exception e)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Sem QRCode", "ProcessarXMLParcelamentos", _appVersion + " - " + _currentPlatform, e));
                throw e;
            }
        }

        /// <summary>
        /// async void command handler that validates the form, asks for confirmation, sends the
        /// request on a worker thread and routes on the returned status code. Errors are caught
        /// here, logged, sent and shown as a toast.
        /// </summary>
        private async void Autorizar()
        {
            if (Commom.DoIHaveConnection())
            {
                try
                {
                    if (LojaSelected == null || ParcelamentoSelected == null || string.IsNullOrEmpty(Valor) || string.IsNullOrEmpty(Senha))
                    {
                        Commom.RedToast("Preencha todos os campos.");
                        return;
                    }

                    // Valor must be at least 3 characters long: "99" is rejected, while "100"
                    // passes.
                    if (!string.IsNullOrEmpty(Valor) && Valor.Length <= 2)
                    {
                        Commom.RedToast("Campo de valor deve ter mínimo de 3 dígitos.");
                        return;
                    }

                    Commom.Vibrate(500);

                    var confirmConfig = new ConfirmConfig
                    {
                        Title = "Atenção",
                        Message = "Será debitado do seu cartão o valor de R$ " + Valor +
                        ", referente a transação no estabelecimento " + LojaSelected.Nome + ", em " + ParcelamentoSelected.NumeroParcelas + " vez(es). \n\nConfirma ?",
                        OkText = "Sim",
                        CancelText = "Não",
                    };

                    if (await UserDialogs.Instance.ConfirmAsync(confirmConfig))
                    {
                        // Disables InstallCommand so the request cannot be sent a second time
                        // while this one runs.
                        CanSearch = false;

                        using (UserDialogs.Instance.Loading(_loadingMessage, null, null, true))
                        {
                            try
                            {
                                await System.Threading.Tasks.Task.Run(() =>
                                {
                                    ProcessarXMLAutorizacao();
                                }).ContinueWith(t => { if (t.IsFaulted) { throw t.Exception; } }).ConfigureAwait(true);
                            }
                            catch (System.AggregateException e)
                            {
                                throw e;
                            }
                        }

                        // Code "0" means authorized. Any other code that contains "A" is shown as
                        // a refusal dialog; every remaining code is shown as a red toast with the
                        // service message.
                        if (autorizacao.Status.Codigo != "0")
                        {
                            if (autorizacao.Status.Codigo.Contains("A"))
                            {
                                Commom.Alert("Transação de Pagamento Não Autorizada", autorizacao.Status.Mensagem, "Não foi possível autorizar o pagamento.", _dialogService);
                            }
                            else
                            {
                                Commom.RedToast(autorizacao.Status.Mensagem, "Não foi possível autorizar o pagamento.", 0);
                            }
                        }
                        else
                        {
                            // Passes store name and CNPJ, the authorization code, id and date, the
                            // amount as typed, the installment count and the card number to the
                            // confirmation page.
                            NavigationParameters parameters = new NavigationParameters
                        {
                            { "nomeloja", this.LojaSelected.Nome },
                            { "cnpjloja", this.LojaSelected.Cnpj },
                            { "codautorizacao", this.autorizacao.AutorizacaoStatus.CodigoAutorizacao},
                            { "comprovante", this.autorizacao.AutorizacaoStatus.IdAutorizacao},
                            { "data", this.autorizacao.AutorizacaoStatus.DataAutorizacao},
                            { "valor", this.Valor},
                            { "parcelas", this.ParcelamentoSelected.NumeroParcelas},
                            { "cartao", Acesso.Cliente.Cartao.Numero }
                        };

                            await _navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationMenuPage/GreetingPage/OtherServicesPayQrCodeConfirmationPage", parameters);
                        }
                    }
                }
                catch (AggregateException e)
                {
                    this.ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Sem QRCode", "Autorizar", this._appVersion + " - " + this._currentPlatform, e));
                    this.SendListErrors();
                    Commom.RedToast("Não foi possível autorizar a compra.");
                }
                catch (Exception e)
                {
                    this.ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Sem QRCode", "Autorizar", this._appVersion + " - " + this._currentPlatform, e));
                    this.SendListErrors();
                    Commom.RedToast("Não foi possível autorizar a compra.");
                }

                // Re-enables the command after success, refusal or a caught error. The validation
                // returns above leave before this line, but they run before CanSearch is set to
                // false.
                CanSearch = true;
            }
            else
            {
                Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
            }
        }

        /// <summary>
        /// Runs on a worker thread and replaces the shared autorizacao field. Dots and commas are
        /// stripped from the amount before sending, so "1.234,56" becomes "123456".
        /// </summary>
        private void ProcessarXMLAutorizacao()
        {
            try
            {
                autorizacao = new Autorizacao(_services.SendPurchaseAuthorization(LojaSelected.Codigo,
                                                                                  Acesso.Cliente.Cartao.Numero,
                                                                                  ParcelamentoSelected.NumeroParcelas,
                                                                                  Valor.Replace(".", "").Replace(",", ""),
                                                                                  Senha,
                                                                                  "N").DocumentElement);
            }
            catch (Exception e)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Sem QRCode", "ProcessarXMLAutorizacao", _appVersion + " - " + _currentPlatform, e));
                throw e;
            }
        }
    }
}
