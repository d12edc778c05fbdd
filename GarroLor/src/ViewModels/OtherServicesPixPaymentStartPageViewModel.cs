/*
 * First step of a Pix transfer: collects the key and the amount, identifies the key type through
 * the injected CustomChavePixEntry, and asks the service for the receiver's data. If the service
 * returns code "0", it fills the response with the typed key, amount and key type. It then shows
 * the receiver in a confirmation dialog and navigates to the effect page with the filled Pix under
 * "pix". RecuperarDadosPix also stores the response in the Pix property and handles the offline,
 * error-code and exception cases itself.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using GarroLor.Classes;
using GarroLor.Custom;
using GarroLor.Enum;
using GarroLor.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;

namespace GarroLor.ViewModels
{
    public class OtherServicesPixPaymentStartPageViewModel : ViewModelBase
    {

        #region Commands

        public ICommand PasteTextCommand { get; }
        public ICommand VoltarCommand { get; }
        public ICommand ContinuarCommand { get; }

        #endregion

        #region Variably

        private string _chavePix;
        private Pix _pix;
        private string _ValorFormatado;
        /// <summary>
        /// Injected through the constructor. Used only to classify the typed key before the service
        /// call.
        /// </summary>
        private readonly CustomChavePixEntry _chavePixEntry;

        #endregion

        #region Getters Setters

        public string ChavePix { get => _chavePix; set => SetProperty(ref _chavePix, value); }
        public Pix Pix { get => _pix; set => SetProperty(ref _pix, value); }
        public string ValorFormatado { get => _ValorFormatado; set => SetProperty(ref _ValorFormatado, value); }

        #endregion

        public OtherServicesPixPaymentStartPageViewModel(INavigationService navigationService, IPageDialogService dialogService, CustomChavePixEntry chavePixEntry) : base(navigationService, dialogService)
        {
            Titulo = "Transferência Pix";
            PasteTextCommand = new DelegateCommand(ExecutePasteTextCommand);
            VoltarCommand = new DelegateCommand(ExecuteVoltarCommand);
            ContinuarCommand = new DelegateCommand(ExecuteContinuarCommand);
            _chavePixEntry = chavePixEntry;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("otherservicesStartPix");
        }

        private async void ExecuteContinuarCommand()
        {
            if (string.IsNullOrEmpty(ChavePix))
            {
                Commom.RedToast("É preciso fornecer a Chave Pix para prosseguir.");
                return;

            }
            if (string.IsNullOrEmpty(ValorFormatado))
            {
                Commom.RedToast("É preciso fornecer o campo valor para prosseguir.");
                return;
            }
            // Amounts of one or two characters are rejected. For example, "50" fails here, while
            // "0,00" passes this check and then fails the positive-value test below.
            if (!string.IsNullOrEmpty(ValorFormatado) && ValorFormatado.Length <= 2)
            {
                Commom.RedToast("Campo de valor deve ter mínimo de 3 dígitos.");
                return;
            }
            // TryParse uses the current culture, so with pt-BR "0,50" parses to 0.50 and is
            // accepted.
            if (!decimal.TryParse(ValorFormatado, out decimal valorPix) || valorPix <= 0)
            {
                Commom.RedToast("Campo de valor deve ser maior que 0 (zero).");
                return;
            }

            TipoChavePix tipochave = _chavePixEntry.IdentificarTipoChaveFormatada(ChavePix);

            using (UserDialogs.Instance.Loading(_loadingMessage))
            {
                await Task.Delay(500); //loading fake 'loading'

                // The loading dialog stays open through the service call and the confirmation
                // dialog below, because both run inside this using block.
                Pix dadosPix = await RecuperarDadosPix(tipochave, ChavePix, ValorFormatado);

                // A null result or any code other than "0" ends the command silently here. Any
                // alert for those cases was already shown in RecuperarDadosPix.
                if (dadosPix != null && dadosPix.Status.Codigo == "0")
                {
                    //show dados verificados popup
                    ConfirmConfig confirmConfig = new ConfirmConfig();
                    dadosPix.ValorPix = ValorFormatado; //preenche o valor, pois o webmethod nao manda o valor de volta
                    dadosPix.ChavePix = ChavePix;
                    // Both the text and the enum form of the key type are stored. The effect page
                    // uses the enum for its button label and for the key type it sends with the
                    // payment.
                    dadosPix.TipoChave = tipochave.ToString();
                    dadosPix.TipoChavePix = tipochave;
                    // Without a beneficiary name, the dialog shows only the key type and the key.
                    // Otherwise it also shows the beneficiary's name, CPF/CNPJ and institution.
                    if (string.IsNullOrEmpty(dadosPix.NomeBeneficiario))
                    {
                        confirmConfig = new ConfirmConfig
                        {
                            Title = "A chave pertence ao recebedor",
                            Message = $"{tipochave}: {ChavePix}\n",
                            OkText = "Continuar",
                            CancelText = "Voltar"
                        };
                    }
                    else
                    {
                        confirmConfig = new ConfirmConfig
                        {
                            Title = "A chave pertence ao recebedor",
                            Message = $"{dadosPix.NomeBeneficiario}\n{dadosPix.CpfCnpjBeneficiario}\n{tipochave}: {ChavePix}\n{dadosPix.InstituicaoPagamento}",
                            OkText = "Continuar",
                            CancelText = "Voltar"

                        };
                    }

                    // Choosing "Voltar" leaves the user on this page with the typed values kept.
                    if (await UserDialogs.Instance.ConfirmAsync(confirmConfig))
                    {
                        NavigationParameters navigationParameters = new NavigationParameters
                        {
                            { "pix",  dadosPix }
                        };

                        // The path keeps this start page under the effect page, so that page's
                        // GoBackAsync calls on failure return here.
                        await _navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationMenuPage/OtherServicesPixPaymentStartPage/OtherServicesPixEffectPaymentPage", navigationParameters);
                    }
                }
            }

        }

        /// <summary>
        /// Returns the parsed response when online. Offline, it navigates to the greeting page and
        /// returns null. If the service call throws, it logs and sends the errors, alerts, goes
        /// back and returns whatever dadosPix held, which is null when the call itself failed.
        /// </summary>
        private async Task<Pix> RecuperarDadosPix(TipoChavePix tipoChave, string chavePix, string valor)
        {
            Pix dadosPix = null;
            try
            {
                if (Commom.DoIHaveConnection())
                {
                    // Dots and commas are removed from the amount before sending, so "1.234,56"
                    // becomes "123456", and the key type goes as its numeric byte value.
                    Pix = new Pix(_services.SendGetDadosPix(((byte)tipoChave).ToString(), chavePix, valor.Replace(".", "").Replace(",", "")).DocumentElement);

                    if (Pix != null)
                    {
                        dadosPix = Pix;
                    }

                    // Codes "0" and "99" pass without an alert. Any other code shows the service
                    // message, and the caller then skips navigation because the code is not "0".
                    if (dadosPix.Status.Codigo != "0" && dadosPix.Status.Codigo != "99")
                    {
                        Commom.Alert("ATENÇÃO", Pix.Status.Mensagem, "Erro na identificação da chave Pix.", _dialogService);
                        return dadosPix;
                    }
                }
                else
                {
                    Voltar();
                    return null;
                }
            }
            catch (Exception e)
            {
                ErrorList.Add(Models.MensagemErro.MensagemErrorFactory.NovaMensagemError("OtherServicesPixPaymentStartPage", "RecuperarDadosPix", _appVersion + " - " + _currentPlatform, e));
                SendListErrors();

                // The message comes from the Pix property, which still holds the previous response
                // if the new call threw, or an empty string when there is none.
                Commom.Alert("Não foi possível Identificar a Chave", Pix?.Status?.Mensagem ?? "", "Erro ao Identificar a Chave.", _dialogService);
                Commom.RedToast(Pix?.Status?.Mensagem ?? "", "Erro ao Identificar a Chave.");
                await _navigationService.GoBackAsync();
            }

            return dadosPix;
        }

        private void ExecuteVoltarCommand()
        {
            Voltar();
        }

        /// <summary>
        /// The pasted text is trimmed, CRLF becomes LF and spaces are removed, so " 123 456 "
        /// becomes "123456". A blank clipboard or a failed read leaves ChavePix unchanged.
        /// </summary>
        private async void ExecutePasteTextCommand()
        {
            try
            {
                string text = await Clipboard.GetTextAsync();

                if (!string.IsNullOrWhiteSpace(text))
                {
                    string dados = text.Trim().Replace("\r\n", "\n").Replace(" ", "");
                    ChavePix = dados;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns to the greeting page as the root of a new stack, passing the base class's
        /// _outrosServicos under "outros_servicos".
        /// </summary>
        private async void Voltar()
        {
            NavigationParameters navigationParameters = new NavigationParameters
            {
                { "outros_servicos", _outrosServicos }
            };

            await _navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationMenuPage/GreetingPage", navigationParameters);
        }

    }
}
