/*
 * Lets the client choose how invoices are delivered, using a four-option radio group.
 * OnNavigatedTo maps the stored Acesso.Cliente.TipoEnvioFatura code to a radio index.
 * TipoFaturaCommand asks for confirmation and then calls SendOption, which maps the index back to
 * a code and sends it to the service. The stored code changes only when the service replies "OK".
 * The static RadioGroup must be assigned before OnNavigatedTo or the command runs.
 */
using System;
using System.Windows.Input;
using Plugin.InputKit.Shared.Controls;
using Xamarin.Forms;
using Acr.UserDialogs;
using Prism.Navigation;
using Prism.Services;
using GarroLor.Classes;
using GarroLor.Models;
using static GarroLor.Models.MensagemErro;

namespace GarroLor.ViewModels
{
    public class OtherServicesInvoicePageViewModel : ViewModelRadioBase
    {
        /// <summary>
        /// Gate for SendOption: set after the user confirms and cleared after a completed send. An
        /// exception during the send leaves it set.
        /// </summary>
        private bool _alterou;

        public ICommand TipoFaturaCommand { get; set; }
        /// <summary>
        /// Static and assigned from outside this class; every instance reads and writes the same
        /// control.
        /// </summary>
        public static RadioButtonGroupView RadioGroup { get; set; }

        public bool Alterou
        {
            get
            {
                return _alterou;
            }
            set
            {
                SetProperty(ref _alterou, value);
            }
        }

        public OtherServicesInvoicePageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Titulo = "Fatura Digital";

            TipoFaturaCommand = new Command(OnRadioButtonChecked);
        }

        private async void OnRadioButtonChecked()
        {
            // Any index outside 0–3 leaves this empty, so the prompt reads only "Você optou em ".
            string a = string.Empty;

            switch (RadioGroup.SelectedIndex)
            {
                case 0: //correio
                    a = "RECEBER suas faturas por correio.\n\nConfirma alteração ?";
                    break;
                case 1: //email
                    a = "RECEBER suas faturas no seu e-mail cadastrado.\n\nConfirma alteração ?";
                    break;
                case 2: //correio + email
                    a = "RECEBER suas faturas por correio e por e-mail cadastrado.\n\nConfirma alteração ?";
                    break;
                case 3: //não enviar
                    a = "NÃO RECEBER suas faturas, pois prefere realizar suas consultas pelo aplicativo.\n\nConfirma alteração ?";
                    break;
            }

            if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig()
            {
                Title = "Atenção",
                Message = "Você optou em " + a,
                OkText = "Sim",
                CancelText = "Não"
            }))
            {
                Alterou = true;
                SendOption();
            }
            else
            {
                // Declining reruns OnNavigatedTo, which moves the radio back to the stored code
                // and undoes the selection; the null parameters are never read there.
                OnNavigatedTo(null);
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("otherservicesFDig");

            // Codes "1", "2", "3" and "9" map to indexes 0–3; any other value, including null,
            // selects index 0 (post).
            switch (Acesso.Cliente.TipoEnvioFatura)
            {
                case "1": //correio
                    RadioGroup.SelectedIndex = 0;
                    break;
                case "2": //email
                    RadioGroup.SelectedIndex = 1;
                    break;
                case "3": //correio + email
                    RadioGroup.SelectedIndex = 2;
                    break;
                case "9": //não enviar
                    RadioGroup.SelectedIndex = 3;
                    break;
                default:
                    RadioGroup.SelectedIndex = 0;
                    break;
            }
        }

        private void SendOption()
        {
            if (Commom.DoIHaveConnection())
            {
                RetornoEnvio retornoEnvio = new RetornoEnvio();
                try
                {
                    if (Alterou)
                    {
                        string type = string.Empty;

                        // The inverse of the mapping in OnNavigatedTo; an index outside 0–3 sends
                        // an empty code.
                        switch (RadioGroup.SelectedIndex)
                        {
                            case 0: //correio
                                type = "1";
                                break;
                            case 1: //email
                                type = "2";
                                break;
                            case 2: //correio + email
                                type = "3";
                                break;
                            case 3: //não enviar
                                type = "9";
                                break;
                        }

                        // A synchronous call on the calling thread, with no loading dialog; the
                        // reply's "erro" elements fill retornoEnvio.
                        Custom.Util.ListBuilder<RetornoEnvio>.Build(_services.SendDigitalInvoiceOption(type).DocumentElement, "erro", ref retornoEnvio);

                        // Success is judged by the message text "OK", not by a code. On failure
                        // the radio keeps the new choice while the stored code stays the same.
                        if (retornoEnvio.Status.Mensagem != "OK")
                        {
                            Commom.RedToast(retornoEnvio.Status.Mensagem, "Não foi possível enviar a opção de fatura digital.", 0);
                        }
                        else
                        {
                            // Updating the stored code makes later OnNavigatedTo calls select the
                            // new option.
                            Acesso.Cliente.TipoEnvioFatura = type;
                            Commom.GreenToast(retornoEnvio.Status.Mensagem, "Fatura Digital alterada com sucesso.");
                        }

                        Alterou = false;
                    }
                }
                catch (Exception ex)
                {
                    Commom.RedToast("Erro ao enviar a opção de fatura digital.");
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outras Serviços - Fatura Digital", "SendOption", _appVersion + " - " + _currentPlatform, ex));
                    SendListErrors();
                }
            }
            else
            {
                Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
            }
        }
    }
}
