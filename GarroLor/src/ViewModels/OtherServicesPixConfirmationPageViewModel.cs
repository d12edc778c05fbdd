/*
 * Shows the receipt for a Pix transfer. OnNavigatedTo reads the Models.Pix object and the date
 * that the caller passes as "comprovante" and "data". It combines them with the logged-in client's
 * masked card number, short name and card brand taken from Models.Acesso, and fills the bindable
 * properties. BackCommand runs Voltar, which checks the static ComprovanteGerado and, when it is
 * false, asks for confirmation before resetting navigation to GreetingPage.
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
    public class OtherServicesPixConfirmationPageViewModel : ViewModelBase
    {
        private string _chavePix;
        private Models.Pix _pix;
        private string _valorPixFormatado;
        private string _NomePagador;
        private string _tipoChaveButton;
        private string _numeroCartao;
        private string _bandeira;
        private string _data;

        /// <summary>
        /// Static, so one value is shared by every instance. It is separate from the flag with the
        /// same name on the QR code confirmation page.
        /// </summary>
        public static bool ComprovanteGerado { get; set; }
        public ICommand BackCommand { get; set; }
        /// <summary>
        /// Declared for binding. The constructor never assigns it.
        /// </summary>
        public ICommand ShareCommand { get; set; }

        public string ChavePix
        {
            get { return _chavePix; }
            set { SetProperty(ref _chavePix, value); }
        }

        public Models.Pix Pix
        {
            get { return _pix; }
            set { SetProperty(ref _pix, value); }
        }

        public string NomePagador
        {
            get { return _NomePagador; }
            set { SetProperty(ref _NomePagador, value); }
        }

        public string Bandeira
        {
            get { return _bandeira; }
            set { SetProperty(ref _bandeira, value); }
        }

        public string NumeroCartao
        {
            get { return _numeroCartao; }
            set { SetProperty(ref _numeroCartao, value); }
        }

        public string ValorPixFormatado
        {
            get { return _valorPixFormatado; }
            set { SetProperty(ref _valorPixFormatado, value); }
        }

        public string TipoChaveButton
        {
            get { return _tipoChaveButton; }
            set { SetProperty(ref _tipoChaveButton, value); }
        }

        public string Data
        {
            get { return _data; }
            set { SetProperty(ref _data, value); }
        }

        #region Constructor

        public OtherServicesPixConfirmationPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Titulo = "Confirmação Pix";
            BackCommand = new Command(Voltar);
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// async void, so callers never wait for this method. The catch awaits the back navigation
        /// itself.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("otherservicesPixConfirmation");
            try
            {
                // Without the "comprovante" key, no property is filled and the page shows empty
                // values.
                if (parameters.ContainsKey("comprovante"))
                {
                    // Wraps the client's card number in a CartaoGreeting only to read its
                    // cartaoMask property.
                    var numeroCartao = new Models.CartaoGreeting { numeroCartao = Models.Acesso.Cliente.Cartao.Numero };
                    Pix = parameters.GetValue<Models.Pix>("comprovante");
                    ValorPixFormatado = Pix.ValorPix;
                    ChavePix = Pix.ChavePix;
                    NumeroCartao = numeroCartao.cartaoMask;
                    NomePagador = Models.Acesso.Cliente.NomeAbreviado.ToUpper();
                    Bandeira = Models.Acesso.Configuracao.Bandeira;
                    Data = parameters.GetValue<string>("data");

                    // The key type's ToString text is added to the button label, for example
                    // "Transferir para este " followed by the key type's name.
                    TipoChaveButton = "Transferir para este " + Pix.TipoChavePix.ToString();
                }
            }
            catch(Exception)
            {
                Commom.Alert("Não foi possível ler os dados da chave Pix. Tente novamente.", _dialogService);
                await _navigationService.GoBackAsync();
            }
        }

        #endregion Methods

        #region Commands
        /// <summary>
        /// Answering "Não" keeps the page open. Otherwise the absolute URI rebuilds the stack with
        /// GreetingPage as the last page.
        /// </summary>
        async void Voltar()
        {
            if (!ComprovanteGerado)
            {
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
        #endregion Commands

    }
}
