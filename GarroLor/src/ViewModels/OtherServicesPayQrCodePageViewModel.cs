/*
 * Runs a QR code card payment. OnNavigatedTo starts ScanQrCode, which gets the scanned text from
 * the platform IQrBarcodeScanning service. RecuperarDadosLoja then asks _services for the store
 * data and has the user confirm it. CarregarParcelamentos then loads the instalment options in the
 * background. Pagar checks the value, instalment and password, sends the authorization through
 * ProcessarXMLPagamento, and on status "0" opens the confirmation page with the receipt data.
 * These steps share the Loja, autorizacao and _parcelamentos fields, so each step relies on the
 * one before it having set Loja. Every failure or refusal leads to Voltar, which returns to
 * OtherServicesPage.
 */
using Acr.UserDialogs;
using GarroLor.Classes;
using GarroLor.Interfaces;
using GarroLor.Models;
using MagicGradients;
using Prism.AppModel;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Navigation;
using Prism.Services;
using Syncfusion.SfPdfViewer.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GarroLor.ViewModels
{
    public class OtherServicesPayQrCodePageViewModel : ViewModelBase
    {
        #region Attributes

        /// <summary>
        /// ProcessarXMLPagamento replaces this on a worker thread, and Pagar reads its Status only
        /// after that task has finished.
        /// </summary>
        Autorizacao autorizacao = new Autorizacao();
        /// <summary>
        /// Filled by ProcessarXMLParcelamentos inside Task.Run, then copied into
        /// ParcelamentosCollection on the calling context for binding.
        /// </summary>
        List<Parcelamento> _parcelamentos;
        private ObservableCollection<Parcelamento> _parcelamentosCollection;
        /// <summary>
        /// -1 means no instalment is selected, which is the same value IndexOf returns when it
        /// finds no match.
        /// </summary>
        private int _parcelamentoSelectedIndex = -1;
        private string _valorFormatado;
        private string _senha;
        public string _lojaFormatada;
        /// <summary>
        /// Set to false while a payment authorization is in progress, and back to true when Pagar
        /// finishes.
        /// </summary>
        private bool _canSearch = true;
        RetornoEnvio retornoErro = new RetornoEnvio();
        private bool _mostrarLoja;
        private bool _valorEnabled = true;
        private bool _parcelamentoEnabled = true;

        #endregion Attributes

        #region Public Properties

        /// <summary>
        /// A plain auto-property with no change notification. It is kept in step with
        /// ParcelamentoSelectedIndex through TratarSelecaoParcelamento.
        /// </summary>
        public Parcelamento ParcelamentoSelected { get; set; }
        public ICommand PayCommand { get; set; }
        /// <summary>
        /// Set by RecuperarDadosLoja. CarregarParcelamentos, Pagar and ProcessarXMLPagamento all
        /// read Loja.Codigo, Loja.Nome or Loja.Completo from it.
        /// </summary>
        public LojaQRCode Loja { get; set; }
        

        public int ParcelamentoSelectedIndex
        {
            get
            {
                return _parcelamentoSelectedIndex;
            }
            set
            {
                try
                {
                    // TratarSelecaoParcelamento assigns this same index back to the property. The
                    // inequality check turns that second assignment into a no-op and stops the
                    // recursion.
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

        public ObservableCollection<Parcelamento> ParcelamentosCollection
        {
            get { return _parcelamentosCollection; }
            set { SetProperty(ref _parcelamentosCollection, value); }
        }

        public string ValorFormatado
        {
            get { return _valorFormatado; }
            set { SetProperty(ref _valorFormatado, value); }
        }

        public string Senha
        {
            get { return _senha; }
            set { SetProperty(ref _senha, value); }
        }

        public bool CanSearch
        {
            get { return _canSearch; }
            set { SetProperty(ref _canSearch, value); }
        }

        public string LojaFormatada
        {
            get { return _lojaFormatada; }
            set { SetProperty(ref _lojaFormatada, value); }
        }

        public bool MostrarLoja
        {
            get { return _mostrarLoja; }
            set { SetProperty(ref _mostrarLoja, value); }
        }

        public bool ValorEnabled
        {
            get { return _valorEnabled; }
            set { SetProperty(ref _valorEnabled, value); }
        }

        public bool ParcelamentoEnabled
        {
            get { return _parcelamentoEnabled; }
            set { SetProperty(ref _parcelamentoEnabled, value); }
        }
        #endregion Public Properties

        #region Constructor

        public OtherServicesPayQrCodePageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Titulo = "Pagto Com QRCode";
            PayCommand = new Command(Pagar);
        }

        #endregion Constructor

        #region Methods

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Registers the page's identifier with _dataAccess before scanning starts.
            _dataAccess.SetCurrentPage("otherservicesPayByQrCode");
            try
            {              
                // ScanQrCode is async void, so this catch only sees exceptions thrown before
                // ScanQrCode's first await.
                ScanQrCode();
            }
            catch(Exception)
            {
                Commom.Alert("Não foi possível carregar os dados da loja do QRCode. Tente novamente.", _dialogService);
                _navigationService.GoBackAsync();
            }
        }

        async void ScanQrCode()
        {
            // The loading dialog stays up for the whole scan and, after a successful read, through
            // the one-second pause. It is disposed once RecuperarDadosLoja reaches its own first
            // await.
            using (UserDialogs.Instance.Loading(_loadingMessage))
            {
                var qrCode = DependencyService.Get<IQrBarcodeScanning>();
                // A null or empty result sends the user back through Voltar without any store
                // lookup.
                var result = await qrCode.ScanAsync(false);

                if (!string.IsNullOrEmpty(result))
                {
                    await Task.Delay(1000);
                    RecuperarDadosLoja(result);
                }
                else
                {
                    Voltar();
                }
            }
        }

        async void RecuperarDadosLoja(string dadosQrCode)
        {
            try
            {
                if (Commom.DoIHaveConnection())
                {
                    // Builds the store from the XML root element that _services.GetDadosQrCode
                    // returns for the raw scanned text.
                    Loja = new LojaQRCode(_services.GetDadosQrCode(dadosQrCode).DocumentElement);

                    if (Loja != null)
                    {
                        // Status code "0" is the only success value. Any other code is reported
                        // and ends in Voltar.
                        if (Loja.Status.Codigo == "0")
                        {
                            // The newline puts the CNPJ on its own line, for example "Loja
                            // A\n(123)".
                            LojaFormatada = Loja.Nome + "\n(" + Loja.Cnpj + ")";
                            using (UserDialogs.Instance.Loading(_loadingMessage))
                            {
                                // When Completo is true, the value and the number of instalments
                                // come from the QR code. The user confirms both, and the two
                                // fields are then locked.
                                if (Loja.Completo)
                                {
                                    if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                                    {
                                        Title = "Confirmação da Loja",
                                        Message = "\nNome da Loja: " + Loja.Nome +
                                                                                                "\nValor da Transação: " + FormatarValor(Loja.Valor) +
                                                                                                "\nNúmero de Parcelas: " + Loja.Parcelas + "\n\nConfirma os dados da loja ?",
                                        OkText = "Sim",
                                        CancelText = "Não"
                                    }))
                                    {
                                        // For example, a Loja.Valor of "1500" is shown as 15.00,
                                        // written with the current culture's decimal separator.
                                        ValorFormatado = FormatarValor(Loja.Valor);
                                        MostrarLoja = true;
                                        CarregarParcelamentos();
                                        ValorEnabled = false;
                                        ParcelamentoEnabled = false;
                                    }
                                    else
                                    {
                                        Voltar();
                                    }
                                }
                                else
                                {
                                    // When the store data is incomplete, only the name is
                                    // confirmed. The value and instalment fields stay enabled for
                                    // the user to fill in.
                                    if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                                    {
                                        Title = "Confirmação da Loja",
                                        Message = "\nNome da Loja: " + Loja.Nome + "\n\nConfirma o nome da loja ?",
                                        OkText = "Sim",
                                        CancelText = "Não"
                                    }))
                                    {
                                        CarregarParcelamentos();
                                        MostrarLoja = true;
                                    }
                                    else
                                    {
                                        Voltar();
                                    }
                                }                              
                            }
                        }
                        else
                        {
                            // Codes containing the letter "A" get a titled alert dialog, and every
                            // other code gets a red toast. Both cases then return through Voltar.
                            if(Loja.Status.Codigo.Contains("A"))
                            {
                                Commom.Alert("Transação de Pagamento Não Autorizada", Loja.Status.Mensagem, "Erro na leitura do QrCode.", _dialogService);
                            }
                            else
                            {
                                Commom.RedToast(Loja.Status.Mensagem, "Erro na leitura do QrCode.", 0);
                            }
                       
                            Voltar();
                        }
                     
                    }
                    else
                    {
                        if (Loja.Status.Codigo.Contains("A"))
                        {
                            Commom.Alert("Transação de Pagamento Não Autorizada", Loja.Status.Mensagem, "Erro na leitura do QrCode.", _dialogService);
                        }
                        else
                        {
                            Commom.RedToast(Loja.Status.Mensagem, "Erro na leitura do QrCode.", 0);
                        }
                        Voltar();
                    }               
                }
            }
            catch(Exception ex)
            {
                ErrorList.Add(Models.MensagemErro.MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Com QRCode", "RecuperarDadosLoja", _appVersion + " - " + _currentPlatform, ex));
                SendListErrors();
                // Loja can be null, or can lack a status, if the exception came while building it.
                // In that case only the generic toast is shown.
                if (Loja?.Status?.Codigo == null)
                {
                    Commom.RedToast("Erro na leitura do QrCode.");
                }
                else if (Loja.Status.Codigo.Contains("A"))
                {
                    Commom.Alert("Transação de Pagamento Não Autorizada", Loja.Status.Mensagem, "Erro na leitura do QrCode.", _dialogService);
                }
                else
                {
                    Commom.RedToast(Loja.Status.Mensagem, "Erro na leitura do QrCode.", 0);
                }
                Voltar();
            }
           
        }

        /// <summary>
        /// Reads the value as a whole number of cents and divides by 100. For example, "12345"
        /// becomes 123.45, written with the current culture's decimal separator. A non-numeric
        /// string makes double.Parse throw, which reaches the catch in RecuperarDadosLoja.
        /// </summary>
        string FormatarValor(string valor)
        {
            return $"{double.Parse(valor)/100:0.00}";
        }
        async void CarregarParcelamentos()
        {
            try
            {
                _parcelamentos = new List<Parcelamento>();

                if (Commom.DoIHaveConnection())
                {
                    // Clearing the collection first empties the bound picker while the new options
                    // load.
                    ParcelamentosCollection = null;

                    using (UserDialogs.Instance.Loading(_loadingMessage))
                    {
                        try
                        {
                            // The service call runs off the UI thread. If it fails, the
                            // continuation rethrows the task's AggregateException, which reaches
                            // the outer AggregateException handler.
                            await Task.Run(() =>
                            {
                                ProcessarXMLParcelamentos(Loja.Codigo);
                            })
                                .ContinueWith(t =>
                                {
                                    if (t.IsFaulted)
                                        throw t.Exception;
                                });
                        }
                        catch (AggregateException ex)
                        {
                            throw ex;
                        }
                    }

                    // The collection is built only after the background task has finished filling
                    // _parcelamentos.
                    ParcelamentosCollection = new ObservableCollection<Parcelamento>(_parcelamentos.ToList());

                    if (Loja.Completo)
                    {
                        // When no option matches Loja.Parcelas, IndexOf returns -1 and no
                        // instalment is selected.
                        var ParcelamentoIndex = _parcelamentos.Find(x => x.NumeroParcelas == Loja.Parcelas);
                        ParcelamentoSelectedIndex = ParcelamentosCollection.IndexOf(ParcelamentoIndex);
                        if (ParcelamentoSelectedIndex != -1)
                            ParcelamentoSelected = ParcelamentosCollection[ParcelamentoSelectedIndex];
                        else
                            Commom.RedToast("Não foi possível carregar os parcelamentos.");
                    }
                    else
                    {
                        // When the user has to choose and exactly one option exists, that option
                        // is selected automatically. With zero or several options, the index stays
                        // at -1.
                        if(_parcelamentos.Count == 1)
                        {
                            ParcelamentoSelectedIndex = 0;
                            ParcelamentoSelected = ParcelamentosCollection[ParcelamentoSelectedIndex];
                        }                       
                    }
                }
            }
            catch (AggregateException ae)
            {
                ErrorList.Add(Models.MensagemErro.MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagamento Com QRCode", "CarregarParcelamentos", _appVersion + " - " + _currentPlatform, ae));
                SendListErrors();
                Commom.RedToast("Não foi possível carregar os parcelamentos.");
            }
            catch (Exception ex)
            {
                ErrorList.Add(Models.MensagemErro.MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Com QRCode", "CarregarParcelamentos", _appVersion + " - " + _currentPlatform, ex));
                SendListErrors();
                Commom.RedToast("Não foi possível carregar os parcelamentos.");
            }
        }
        /// <summary>
        /// Runs on a worker thread. A new list is created first, so a failed call leaves
        /// _parcelamentos empty rather than holding the previous store's options.
        /// </summary>
        void ProcessarXMLParcelamentos(string codigoLoja)
        {
            _parcelamentos = new List<Parcelamento>();

            try
            {
                // The XML root from _services.GetParcelasAutorizacao is passed with the element
                // name "parcela", and _parcelamentos is passed by ref to receive the built items.
                Custom.Util.ListBuilder<Parcelamento>.Build(_services.GetParcelasAutorizacao(codigoLoja).DocumentElement, "parcela", ref _parcelamentos);
            }
            catch (Exception ex)
            {
                ErrorList.Add(Models.MensagemErro.MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Com QRCode", "ProcessarXMLParcelamentos", _appVersion + " - " + _currentPlatform, ex));
                // The exception is only added to ErrorList here. CarregarParcelamentos catches it
                // and calls SendListErrors.
                throw ex;
            }
        }

        void TratarSelecaoParcelamento(int index)
        {
            try
            {
                // An index of -1 leaves ParcelamentoSelected as it is. An index past the end
                // throws, and the catch below reports it.
                if (index != -1)
                {
                    ParcelamentoSelectedIndex = index;
                    ParcelamentoSelected = ParcelamentosCollection[ParcelamentoSelectedIndex];
                }
            }
            catch (Exception ex)
            {
                ErrorList.Add(Models.MensagemErro.MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Com QRCode", "TratarSelecaoParcelamento", _appVersion + " - " + _currentPlatform, ex));
                SendListErrors();
                Commom.RedToast("Não foi possível selecionar o parcelamento.");
            }
        }

        /// <summary>
        /// Bound to PayCommand. The checks run in order, so the first failing one decides the
        /// message, and the user is asked to confirm only when all of them pass.
        /// </summary>
        async void Pagar()
        {
            if (Commom.DoIHaveConnection())
            {
                try
                {
                    if (ParcelamentoSelected == null
                        || string.IsNullOrEmpty(ValorFormatado)
                        || string.IsNullOrEmpty(Senha))
                    {
                        Commom.RedToast("Preencha todos os campos.");
                    }
                    else if (!string.IsNullOrEmpty(ValorFormatado) && ValorFormatado.Length <= 2)
                    {
                        Commom.RedToast("Campo de valor deve ter mínimo de 3 dígitos.");
                    }
                    else if(!decimal.TryParse(ValorFormatado, out decimal valorConvertido))
                    {
                        Commom.RedToast("Campo de valor deve ser maior que 0 (zero).");
                    }
                    else
                    {
                        // Vibrates for 500 ms as the confirmation dialog opens.
                        Commom.Vibrate(500);

                        if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                        {
                            Title = "Atenção",
                            Message = "Será debitado do seu cartão o valor de R$ " + ValorFormatado + ", referente a transação de pagamento no estabelecimento " + Loja.Nome + ", em " + ParcelamentoSelected.NumeroParcelas + " vez(es). \n\nConfirma ?",
                            OkText = "Sim",
                            CancelText = "Não"
                        }))
                        {
                            // Set before the loading dialog opens, and reset at the end of Pagar
                            // whatever the outcome of the authorization.
                            CanSearch = false;

                            using (UserDialogs.Instance.Loading(_loadingMessage))
                            {
                                try
                                {
                                    await Task.Run(() => 
                                    {
                                        ProcessarXMLPagamento(); 
                                    })
                                        .ContinueWith(t =>
                                        {
                                            if (t.IsFaulted)
                                                throw t.Exception;
                                        });
                                }
                                catch (AggregateException ex)
                                {
                                    throw ex;
                                }
                            }

                            // Non-zero statuses are split the same way as in RecuperarDadosLoja:
                            // codes containing "A" get an alert, and all others get a toast.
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
                                // These keys are exactly the set that
                                // OtherServicesPayQrCodeConfirmationPageViewModel needs to show
                                // its QR receipt. The "cartao" value is the raw card number, which
                                // is masked on that page.
                                NavigationParameters parameters = new NavigationParameters
                                {
                                    { "nomeloja", Loja.Nome },
                                    { "cnpjloja", Loja.Cnpj },
                                    { "codautorizacao", autorizacao.AutorizacaoStatus.CodigoAutorizacao },
                                    { "comprovante", autorizacao.AutorizacaoStatus.IdAutorizacao},
                                    { "data", autorizacao.AutorizacaoStatus.DataAutorizacao },
                                    { "valor", ValorFormatado },
                                    { "parcelas", ParcelamentoSelected.NumeroParcelas },
                                    { "cartao", Models.Acesso.Cliente.Cartao.Numero}
                                };

                                // This absolute URI puts the confirmation page on top of
                                // GreetingPage, so this payment page is removed from the stack.
                                await _navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationMenuPage/GreetingPage/OtherServicesPayQrCodeConfirmationPage", parameters);
                            }
                        }
                    }
                }
                catch (AggregateException ex)
                {
                    ErrorList.Add(Models.MensagemErro.MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Com QRCode", "Autorizar", _appVersion + " - " + _currentPlatform, ex));
                    SendListErrors();
                    Commom.RedToast("Não foi possível realizar a compra.");
                }
                catch (Exception ex)
                { 
                    ErrorList.Add(Models.MensagemErro.MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Com QRCode", "Autorizar", _appVersion + " - " + _currentPlatform, ex));
                    SendListErrors();
                    Commom.RedToast("Não foi possível realizar a compra.");
                }
            
                // Also reached after a validation message, a declined confirmation or a caught
                // error, so the page always becomes usable again.
                CanSearch = true;
            }
            else
            {
                // Without a connection, nothing is validated or sent.
                Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
            }
        }

        void ProcessarXMLPagamento()
        {
            try
            {
                // The separators are stripped so the value is sent as digits only. For example,
                // "123,45" becomes "12345" and "1.234,56" becomes "123456". The card number comes
                // from the logged-in client in Models.Acesso.
                autorizacao = new Autorizacao(_services.SendPurchaseAuthorization(Loja.Codigo, Models.Acesso.Cliente.Cartao.Numero, ParcelamentoSelected.NumeroParcelas, ValorFormatado.Replace(".", "").Replace(",", ""), Senha, "S").DocumentElement);
            }
            catch (Exception ex)
            {
                ErrorList.Add(Models.MensagemErro.MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Com QRCode", "ProcessarXMLAutorizacao", _appVersion + " - " + _currentPlatform, ex));
                throw ex;
            }
        }
        /// <summary>
        /// Passes the static _outrosServicos from ViewModelBase back to OtherServicesPage. The
        /// absolute URI rebuilds the stack, and the call is not awaited.
        /// </summary>
        void Voltar()
        {
            {
                NavigationParameters parameters = new NavigationParameters
            {
                { "outros_servicos", ViewModelBase._outrosServicos },
            };
                _navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationMenuPage/GreetingPage/OtherServicesPage", parameters);
            }
        }
        #endregion Methods
    }
}
