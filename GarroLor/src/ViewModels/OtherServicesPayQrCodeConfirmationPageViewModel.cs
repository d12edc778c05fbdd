/*
 * Shows the receipt for a payment that has just been made, either a QR code card payment or a
 * boleto, depending on which navigation keys arrive. OnNavigatedTo reads the parameters into
 * bindable properties, and the two flags IsComprovanteQrCode and IsComprovanteBoleto let the page
 * choose which layout to show. When the store keys are all present they take priority, so both
 * flags can end up true. BackCommand runs Voltar, which reads the static ComprovanteGerado to
 * decide whether to ask before leaving. Voltar then restarts navigation at GreetingPage.
 */
using Acr.UserDialogs;
using GarroLor.Classes;
using MagicGradients;
using Prism.AppModel;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Navigation;
using Prism.Services;
using Syncfusion.SfPdfViewer.XForms;
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GarroLor.ViewModels
{
    public class OtherServicesPayQrCodeConfirmationPageViewModel : ViewModelBase
    {
        private string _lojaFormatada;
        private string _cartaoFormatado;
        private string _valor;
        private string _autorizacao;
        private string _comprovante;
        private string _data;
        private string _parcelas;
        private bool _isComprovanteQrCode;
        private bool _isComprovanteBoleto;

        /// <summary>
        /// Static, so one value is shared by every instance of this view model. Voltar only reads
        /// it: while it is false, leaving the page needs the user's confirmation.
        /// </summary>
        public static bool ComprovanteGerado { get; set; }
        public ICommand BackCommand { get; set; }

        public string LojaFormatada
        {
            get { return _lojaFormatada; }
            set { SetProperty(ref _lojaFormatada, value); }
        }

        public string CartaoFormatado
        {
            get { return _cartaoFormatado; }
            set { SetProperty(ref _cartaoFormatado, value); }
        }

        public string Autorizacao
        {
            get { return _autorizacao; }
            set { SetProperty(ref _autorizacao, value); }
        }

        public string Comprovante
        {
            get { return _comprovante; }
            set { SetProperty(ref _comprovante, value); }
        }

        public string Data
        {
            get { return _data; }
            set { SetProperty(ref _data, value); }
        }
        public string Valor
        {
            get { return _valor; }
            set { SetProperty(ref _valor, value); }
        }
        public string Parcelas
        {
            get { return _parcelas; }
            set { SetProperty(ref _parcelas, value); }
        }
        public bool IsComprovanteQrCode
        {
            get { return _isComprovanteQrCode; }
            set { SetProperty(ref _isComprovanteQrCode, value); }
        }
        public bool IsComprovanteBoleto
        {
            get { return _isComprovanteBoleto; }
            set { SetProperty(ref _isComprovanteBoleto, value); }
        }

        #region Constructor

        public OtherServicesPayQrCodeConfirmationPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Titulo = "Confirmação de Pagto";
            BackCommand = new Command(Voltar);
        }

        #endregion Constructor

        #region Methods

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Registers this page's identifier with _dataAccess before any parameter is read, so
            // it is recorded even if reading the parameters throws.
            _dataAccess.SetCurrentPage("otherservicesPayByQrCodeConfirmation");

            try
            {
                // The boleto layout needs these four keys. "boleto" is only tested for presence;
                // its value is never read.
                if (parameters.ContainsKey("comprovante")
                    && parameters.ContainsKey("data")
                    && parameters.ContainsKey("valor")
                    && parameters.ContainsKey("boleto"))
                {
                    IsComprovanteBoleto = true;
                    Comprovante = parameters.GetValue<string>("comprovante");
                    Data = parameters.GetValue<string>("data");
                    Valor = "R$ " + parameters.GetValue<string>("valor");
                }

                // IsComprovanteQrCode is cleared only when none of the four store-specific keys is
                // present. If only some are present, the flag keeps its previous value.
                if (!parameters.ContainsKey("nomeloja")
                    && !parameters.ContainsKey("cnpjloja")
                    && !parameters.ContainsKey("codautorizacao")
                    && !parameters.ContainsKey("parcelas"))

                {
                    IsComprovanteQrCode = false;
                }

                // The QR layout needs all eight keys, which is the exact set
                // OtherServicesPayQrCodePageViewModel.Pagar sends. "comprovante", "data" and
                // "valor" are read again here, so they overwrite whatever the boleto branch set.
                // For example, nomeloja "Loja A" and cnpjloja "123" give LojaFormatada "Loja A
                // (123)", and valor "10,00" gives "R$ 10,00".
                if (parameters.ContainsKey("nomeloja")
                    && parameters.ContainsKey("cnpjloja")
                    && parameters.ContainsKey("codautorizacao")
                    && parameters.ContainsKey("comprovante")
                    && parameters.ContainsKey("data")
                    && parameters.ContainsKey("valor")
                    && parameters.ContainsKey("parcelas")
                    && parameters.ContainsKey("cartao"))
                {
                    IsComprovanteQrCode = true;
                    LojaFormatada = parameters.GetValue<string>("nomeloja") + " (" + parameters.GetValue<string>("cnpjloja") + ")";
                    CartaoFormatado = Commom.CardMask(parameters.GetValue<string>("cartao"));
                    Autorizacao = parameters.GetValue<string>("codautorizacao");
                    Comprovante = parameters.GetValue<string>("comprovante");
                    Data = parameters.GetValue<string>("data");
                    Valor = "R$ " + parameters.GetValue<string>("valor");
                    Parcelas = parameters.GetValue<string>("parcelas");
                }
            }
            catch(Exception ex)
            {
                // Any failure while reading a parameter is logged to ErrorList and passed to
                // SendListErrors. A red toast is shown, and navigation goes back one page without
                // being awaited.
                ErrorList.Add(Models.MensagemErro.MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto Com QRCode - Confirmação", "OnNavigatedTo", _appVersion + " - " + _currentPlatform, ex));
                SendListErrors();
                Commom.RedToast("Erro na confirmação de pagamento.");
                _navigationService.GoBackAsync();
            }
            
        }

        #endregion Methods

        #region Commands

        async void Voltar()
        {
            if (!ComprovanteGerado)
            {
                // If the user answers "Não", nothing happens and the page stays open.
                if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                {
                    Title = "Atenção",
                    Message = "Ao voltar sem compartilhar, você NÃO irá salvar esse comprovante de pagamento. Confirma ?",
                    OkText = "Sim",
                    CancelText = "Não"
                }))
                {
                    await _navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationMenuPage/GreetingPage");
                }
            }
            else
            {
                await _navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationMenuPage/GreetingPage");
            }
          
        }
        #endregion
    }
}
