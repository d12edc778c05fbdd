/*
 * Lets the signed-in client view their card in one of three forms: a virtual card, a QR code of
 * its number or, when "CvElo" is among the client's options, a CardElo virtual card. The options
 * split in the constructor set the title and decide whether OnNavigatedTo requests the CardElo
 * card from _services. That request stores its result in CardElo and Acesso.CardElo, and it
 * enables the CardElo command only for request status "3". Each show command first compares the
 * typed password with Cliente.Cartao.Senha, then hides the form and switches on one view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Acr.UserDialogs;
using GarroLor.Classes;
using GarroLor.Custom;
using GarroLor.Models;
using static GarroLor.Models.MensagemErro;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

using static GarroLor.Custom.Util;
using static GarroLor.Models.Acesso;

namespace GarroLor.ViewModels
{
    public class CardPageViewModel : ViewModelBase
    {

        #region Field Members
        
        /// <summary>
        /// Bound list for the card view; OnShowCard appends one CartaoGreeting on every accepted
        /// call.
        /// </summary>
        public ObservableCollection<CartaoGreeting> CartaoVirtual { get; }

        private CardElo _cardElo;

        private bool _showForm = true;
        private bool _showCard = false;
        private bool _showQRCode = false;
        private bool _ShowElo = false;
        private bool _eyeEnabled = true;
        private bool _isEloEnabled = false;
        private bool _senhaCartaoEnabled = true;
        private List<String> _opcoes = new List<String>();
        private string _senhaCartao;
        private string _nomeCartao;
        private string _numeroCartao;
        private string _textoInicial;
        private string _DataValidade;

        /* Command Field Members */
        public ICommand ShowCardCommand { get; }
        public ICommand ShowEloCommand { get; }
        public ICommand CopyCardEloCommand { get; }
        public ICommand ShowQRCodeCommand { get; }

        #endregion

        #region Bound Properties
       
        public string NomeCartao
        {
            get => _nomeCartao;
            set => SetProperty(ref _nomeCartao, value);
        }

        public string NumeroCartao
        {
            get => _numeroCartao;
            set => SetProperty(ref _numeroCartao, value);
        }

        public string SenhaCartao
        {
            get => _senhaCartao;
            set => SetProperty(ref _senhaCartao, value);
        }

        public string DataValidade
        {
            get => _DataValidade;
            set => SetProperty(ref _DataValidade, value);
        }
       
        public string TextoInicial{
            get => _textoInicial;
            set => SetProperty(ref _textoInicial, value);
        }


        public bool ShowForm
        {
            get => _showForm;
            set => SetProperty(ref _showForm, value);
        }
        
        public bool ShowElo
        {
            get => _ShowElo;
            set => SetProperty(ref _ShowElo, value);
        }
        public bool isEloEnabled
        {
            get => _isEloEnabled;
            set => SetProperty(ref _isEloEnabled, value);
        }


        public bool ShowCard
        {
            get => _showCard;
            set => SetProperty(ref _showCard, value);
        }

       
        public bool ShowQRCode
        {
            get => _showQRCode;
            set => SetProperty(ref _showQRCode, value);
        }

        public bool EyeEnabled
        {
            get => _eyeEnabled;
            set => SetProperty(ref _eyeEnabled, value);
        }

        public bool SenhaCartaoEnabled
        {
            get => _senhaCartaoEnabled;
            set => SetProperty(ref _senhaCartaoEnabled, value);
        }

        public CardElo CardElo
        {
            get => _cardElo;
            set => SetProperty(ref _cardElo, value);
        }

        #endregion

        #region Constructors

        public CardPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Titulo = "Cartão Virtual/QRCode";
            Cliente = Acesso.Cliente;

            ShowCardCommand = new Command(OnShowCard);
            ShowQRCodeCommand = new Command(OnShowQRCode);
            ShowEloCommand = new Command(OnShowEloCard);
            CopyCardEloCommand = new Command(CopyCardElo);

            CartaoVirtual = new ObservableCollection<CartaoGreeting>();
            // For example, "A|CvElo|B" yields three entries; only the exact entry "CvElo" is
            // checked here and in OnNavigatedTo.
            _opcoes = new List<string>(Cliente.OpcoesDisponiveis.Split('|'));

            if (_opcoes.IndexOf("CvElo") != -1)
            {
                Titulo = "Cartão Virtual/QRCode/Elo";
            }
            else
            {
                Titulo = "Cartão Virtual/QRCode";
            }

            // The Biometria preference changes only the prompt text; the password itself is filled
            // in OnNavigatedTo when "digitalprint" is passed.
            if (Preferences.Get("Biometria", false) == true)
            {
                TextoInicial = "Senha confirmada por biometria.";
            }
            else
            {
                TextoInicial = "Informe a senha para visualizar\no seu cartão virtual ou\no QRCode do número do cartão.";
            }
        }

        #endregion

        #region Funções On

        private void OnShowEloCard(object obj)
        {                           
            // A plain string comparison with the client's stored password; a mismatch only shows a
            // toast and leaves the form in place.
            if (SenhaCartao == Cliente.Cartao.Senha)
            {   
                Titulo = "Cartão Virtual Elo";

                // Reads Acesso.CardElo, so SolicitaCartaoVirtual must have stored a card first.
                // The number needs at least 16 digits once dots are removed, so "1234567812345678"
                // is shown as "1234.5678.1234.5678".
                string cart = Acesso.CardElo.NumeroCartaoVirtual.Replace(".", "");
                string name = Cliente.NomeAbreviado.ToUpper();
                string[] cartao = { cart.Substring(0, 4), cart.Substring(4, 4), cart.Substring(8, 4), cart.Substring(12, 4) };
                string[] validade;
                // DataValidade is expected as month/year with a four-digit year. Substring(2)
                // keeps the last two year digits, so MM/yyyy becomes MM/yy.
                validade = Acesso.CardElo.DataValidade.Split('/');
                string dataVal1 = validade[0];
                string dataVal2 = validade[1].Substring(2);
                string dataVal = dataVal1 + "/" + dataVal2;
                // The undotted number is kept on CardElo so that CopyCardElo puts only digits on
                // the clipboard, while NumeroCartao holds the dotted display form.
                CardElo.NumeroCartaoVirtual = cart;
                NumeroCartao = string.Join(".", cartao);
                NomeCartao = name;
                DataValidade = dataVal;
                ShowForm = false;
                ShowElo = true;

            }
            else
            {
                Commom.RedToast("Senha inválida.");
            }
        }
        
        private async void CopyCardElo()
        {
            await Clipboard.SetTextAsync(CardElo.NumeroCartaoVirtual);
            Commom.GreenToast("Número do cartão copiado com sucesso.");
        }

        #endregion

        #region Overrides

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("cardpage");

            // The CardElo request runs on every navigation to this page while the option is
            // present, not just the first time.
            if (_opcoes.IndexOf("CvElo") != -1)
            {
                SolicitarCartaoElo();
            }

            // Only the presence of the key matters: the stored password is copied in, and both the
            // eye toggle and the entry are disabled.
            if (parameters.ContainsKey("digitalprint"))
            {
                SenhaCartao = Cliente.Cartao.Senha;
                EyeEnabled = false;
                SenhaCartaoEnabled = false;
            }
        }
        #endregion

        private void SolicitarCartaoElo()
        {
            // The loading indicator is disposed when the using block ends, including when
            // SolicitaCartaoVirtual rethrows.
            using (UserDialogs.Instance.Loading(_loadingMessage, null, null, true, null))
            {
                CardElo cardEloInterno = SolicitaCartaoVirtual();

                if (cardEloInterno != null)
                {
                    // Status "3" enables the CardElo command, and status "2" shows MensagemStatus
                    // and goes back. Any other value leaves the command disabled with no message.
                    if (cardEloInterno.StatusSolicitacao == "3")
                    {
                        isEloEnabled = true;
                    }
                    else if (cardEloInterno.StatusSolicitacao == "2")
                    {
                        Commom.Alert("AVISO", cardEloInterno.MensagemStatus);
                        _navigationService.GoBackAsync();
                    }
                }
            }
        }

        private CardElo SolicitaCartaoVirtual()
        {
            try
            {
                // Without a connection the page goes back, and the method returns whatever
                // Acesso.CardElo already held, which may come from an earlier request.
                if (Commom.DoIHaveConnection())
                {
                    // The root element of the service response is parsed into CardElo, which is
                    // also stored in Acesso.CardElo for OnShowEloCard.
                    CardElo = new CardElo(_services.SendVirtualCardElo(Cliente.Cartao.Senha).DocumentElement);

                    if (CardElo != null)
                    {
                        Acesso.CardElo = CardElo;
                    }

                    // A status code other than "0" raises an alert, but the card is still
                    // returned. A success toast appears only for code "0" together with request
                    // status "2".
                    if (CardElo.Status.Codigo != "0")
                    {
                        Commom.Alert("Solicitação não autorizada", CardElo.Status.Mensagem, "Erro na solicitação do cartão.", _dialogService);
                        
                    }
                    else if(CardElo.StatusSolicitacao == "2")
                    {
                        Commom.GreenToast("Cartão virtual solicitado com sucesso.", "Erro na solicitação do Cartão.", 0);
                    }
                    
                }
                else
                {
                    _navigationService.GoBackAsync();
                }
            }
            catch (Exception ex)
            {
                // Failures are added to ErrorList and sent, then reported with CardElo's message
                // when one exists, followed by a back navigation. The exception is then rethrown
                // to the caller.
                ErrorList.Add(
                        MensagemErrorFactory.NovaMensagemError("OtherServicesPayBarCodePage", "SolicitarCartaoElo",
                            _appVersion + " - " + _currentPlatform, ex)
                    );
                SendListErrors();
                Commom.Alert("Não foi possível Gerar o Cartão", CardElo?.Status?.Mensagem ?? "Erro na solicitação do Cartão.", "Erro na solicitação do Cartão.", _dialogService);
                Commom.RedToast(CardElo?.Status?.Mensagem ?? "Erro na solicitação do Cartão.", "Erro na leitura do Boleto.", 0);
                _navigationService.GoBackAsync();

                throw;
            }

            return Acesso.CardElo;
        }

        private void OnShowCard(object obj)
        {
            if (SenhaCartao == Cliente.Cartao.Senha)
            {
                Titulo = "Cartão Virtual";

                // The same four-group split as the CardElo view, applied to Cliente.Cartao.Numero,
                // which needs 16 digits once dots are removed.
                string cart = Cliente.Cartao.Numero.Replace(".", "");
                string name = Cliente.NomeAbreviado.ToUpper();
                string[] cartao = { cart.Substring(0, 4), cart.Substring(4, 4), cart.Substring(8, 4), cart.Substring(12, 4) };

                NumeroCartao = string.Join(".", cartao);
                NomeCartao = name;
                ShowForm = false;
                ShowCard = true;

                CartaoVirtual.Add(new CartaoGreeting()
                {
                    numeroCartao = NumeroCartao,
                    nomeCartao = NomeCartao,
                    LimiteTotal = "Cartão Virtual " + Preferences.Get("tipocartao", String.Empty),
                    cartaoBackground = "mask.png",
                    cartaoBandeira = (GarroLor.Resources.Resources.Parametros.CartaoVirtualPadrao == "S" ? "logomarca.png" : "")
                });
                
            }
            else
            {
                Commom.RedToast("Senha inválida.");
            }
        }

        private void OnShowQRCode(object obj)
        {
            if (SenhaCartao == Cliente.Cartao.Senha)
            {
                Titulo = "QRCode";
                // The QR view gets the number without dots, unlike the dotted text the card views
                // display.
                NumeroCartao = Cliente.Cartao.Numero.Replace(".", "");
                ShowForm = false;
                ShowQRCode = true;
            }
            else
            {
                Commom.RedToast("Senha inválida.");
            }
        }
    }
}
