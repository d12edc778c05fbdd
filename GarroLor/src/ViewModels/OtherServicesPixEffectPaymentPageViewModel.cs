/*
 * Final step of a Pix transfer: the page receives a prepared Pix under the "pix" navigation key,
 * shows its key, amount and today's date, and sends the payment when the user gives a password and
 * confirms. The payment call runs on a background task and replaces the shared Pix property with
 * the service response. The response's status, StatusPix and alert message decide whether the flow
 * goes back, stops or continues. On success, a copy of the Pix taken before the call receives the
 * new PixId and is passed as "comprovante" to the confirmation page, which becomes the root of a
 * new navigation stack.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using GarroLor.Classes;
using GarroLor.Enum;
using GarroLor.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace GarroLor.ViewModels
{
    public class OtherServicesPixEffectPaymentPageViewModel : ViewModelBase
    {
        #region Commands

        public ICommand EfetuarPixCommand { get; }

        #endregion

        #region Variably

        private string _chavePix;
        private Pix _pix;
        private string _valorPixFormatado;
        private string _tipoChaveButton;

        private string _senha;
        private bool _isPixConsult;
        private string _data;

        #endregion

        #region Getters Setters

        public string ChavePix
        {
            get => _chavePix;
            set => SetProperty(ref _chavePix, value);
        }

        public Pix Pix
        {
            get => _pix;
            set => SetProperty(ref _pix, value);
        }

        public string ValorPixFormatado
        {
            get => _valorPixFormatado;
            set => SetProperty(ref _valorPixFormatado, value);
        }

        public string TipoChaveButton
        {
            get => _tipoChaveButton;
            set => SetProperty(ref _tipoChaveButton, value);
        }

        public string Data
        {
            get => _data;
            set => SetProperty(ref _data, value);
        }

        public string Senha
        {
            get => _senha; set => SetProperty(ref _senha, value);
        }

        public bool IsPixConsult
        {
            get => _isPixConsult;
            set => SetProperty(ref _isPixConsult, value);
        }

        #endregion

        public OtherServicesPixEffectPaymentPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Titulo = "Transferência Pix";
            EfetuarPixCommand = new Command(Pagar);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("otherservicesEffectPix");
            try
            {
                if (parameters.ContainsKey("pix"))
                {
                    Pix = parameters.GetValue<Pix>("pix");

                    // Either the paying institution or the beneficiary name being filled is enough
                    // to mark the key as already consulted.
                    if (!string.IsNullOrEmpty(Pix.InstituicaoPagamento) || !string.IsNullOrEmpty(Pix.NomeBeneficiario))
                    {
                        IsPixConsult = true;
                    }

                    // The amount is shown exactly as typed on the previous page, for example
                    // "1.234,56", and is not reformatted here.
                    ValorPixFormatado = Pix.ValorPix;
                    ChavePix = Pix.ChavePix;

                    Data = DateTime.Now.ToString("dd/MM/yyyy");
                    // TipoChavePix is the enum the start page set from the identified key type, so
                    // the button text names that type.
                    TipoChaveButton = "Transferir para a chave " + Pix.TipoChavePix.ToString();
                }
            }
            catch (Exception)
            {
                Commom.Alert("Não foi possível ler os dados da chave Pix. Tente novamente.", _dialogService);
                await _navigationService.GoBackAsync();
            }

        }

        /// <summary>
        /// Nothing happens without a connection, and the password check comes before the
        /// confirmation dialog, so an empty password never reaches the service.
        /// </summary>
        private async void Pagar(object obj)
        {
            if (Commom.DoIHaveConnection())
            {
                try
                {
                    if (string.IsNullOrEmpty(Senha))
                    {
                        Commom.RedToast("É preciso fornecer a senha para prosseguir.");
                        return;
                    }

                    Commom.Vibrate(500);

                    // The alert message can hold literal backslash-n pairs, which are turned into
                    // real line breaks before display.
                    bool isOk = await UserDialogs.Instance.ConfirmAsync(
                        new ConfirmConfig
                        {
                            Title = "Atenção",
                            Message = Pix.MensagemAlerta.Replace("\\n", "\n"),
                            OkText = "Sim",
                            CancelText = "Não",
                        });

                    // A new Pix is built from the current one before the call, because
                    // ProcessarXMLPagamento overwrites the Pix property with the response object.
                    Pix pix = new Pix(Pix, Pix.TipoChavePix);

                    if (isOk)
                    {
                        // The loading dialog is disposed at the end of this block, so it closes
                        // before any status alert or navigation below.
                        using (UserDialogs.Instance.Loading(_loadingMessage))
                        {
                            try
                            {
                                // The continuation rethrows the task's exception, so awaiting it
                                // surfaces a failed payment, and the outer catch turns that into a
                                // generic alert.
                                await Task.Run(() => //Exec task asynchronously
                                {
                                    ProcessarXMLPagamento();
                                }).ContinueWith(t =>
                                {
                                    //optional step of checking if any exceptions were thrown during execution
                                    if (t.IsFaulted)
                                    {
                                        //throw the fault exception
                                        throw t.Exception;
                                    }
                                });
                            }
                            catch (AggregateException e)
                            {
                                throw e;
                            }
                        }

                        // Only code "0" counts as success. Any other code shows the service
                        // message and returns to the start page.
                        if (Pix.Status.Codigo != "0")
                        {
                            Commom.Alert("Transferência de Pix não realizada", Pix.Status.Mensagem, "Não foi possível efetuar a transferência.", _dialogService);
                            Commom.RedToast(Pix.Status.Mensagem, "Não foi possível efetuar o pagamento.");
                            await _navigationService.GoBackAsync();
                            return;
                        }

                        if (Pix.StatusPix.Contains("N"))
                        {
                            Commom.RedToast(Pix.Status.Mensagem, "Não foi possível efetuar o pagamento.");
                            await _navigationService.GoBackAsync();
                            return;
                        }

                        // A non-empty alert message in the response stops the flow on this page
                        // after showing it, with no navigation to the confirmation page.
                        if (!string.IsNullOrEmpty(Pix.MensagemAlerta))
                        {
                            Commom.Alert("ATENÇÃO", Pix.MensagemAlerta, _dialogService);
                            return;
                        }

                        // When the original data had no beneficiary name, UpdatePix is called with
                        // the response.
                        if (string.IsNullOrEmpty(pix.NomeBeneficiario))
                        {
                            pix.UpdatePix(Pix);
                        }

                        // The copy always receives the PixId from the response, whichever branch
                        // ran above.
                        pix.UpdatePixId(Pix.PixId);

                        // The "data" value uses the "G" format of the current culture, so it holds
                        // both date and time.
                        NavigationParameters navigationParameters = new NavigationParameters
                        {
                            { "comprovante",  pix },
                            { "data", DateTime.Now.ToString("G") }
                        };

                        await _navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationMenuPage/GreetingPage/OtherServicesPixConfirmationPage", navigationParameters);
                    }

                }
                catch (Exception)
                {
                    Commom.Alert("Não foi possível efetuar a transferência. Tente novamente.", _dialogService);
                }

            }

        }

        /// <summary>
        /// Parses with the current culture and formats as pt-BR currency. For example, 1234.5
        /// becomes R$ 1.234,50 with a comma for decimals.
        /// </summary>
        private string FormataStringDecimal(string valor)
        {
            CultureInfo ptBr = new CultureInfo("pt-BR");

            return decimal.Parse(valor).ToString("c", ptBr);
        }

        private void ProcessarXMLPagamento()
        {
            try
            {
                // The key type is sent as the enum's numeric byte value. The amount has its dots
                // and commas removed, so "1.234,56" is sent as "123456".
                Pix = new Pix(_services.SendPaymentPix(((byte)Pix.TipoChavePix).ToString(), Pix.ChavePix, Pix.ValorPix.Replace(".", "").Replace(",", ""), Senha).DocumentElement);
            }
            catch (Exception e)
            {
                // The error is logged in ErrorList with the platform and app version and then
                // rethrown, so the faulted task reaches the handling in Pagar.
                ErrorList.Add(Models.MensagemErro.MensagemErrorFactory.NovaMensagemError("Outros Serviços - Transfêrencia Pix", "ProcessarXMLPagamento", _appVersion + " - " + _currentPlatform, e));
                throw;
            }
        }

    }
}
