/*
 * Collects and checks the destination card number, amount and card password for a limit transfer,
 * then asks the service to validate them before the committing page opens. Confirmar checks
 * lengths locally, runs ProcessarXMLConfirmacao on a worker thread under a loading dialog, and
 * reads Status from the reply that method stores in _transferencia. Only a "0" status moves on.
 * The typed values are then copied onto the reply object and passed as "transferencia" to
 * OtherServicesTransferLimitPage, which sends the same data with flag "S". OnNavigatedTo refills
 * the fields from a "transferencia" parameter, which is how a successful return from that page
 * blanks them.
 */
using GarroLor.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.ComponentModel;
using System.Windows.Input;
using GarroLor.Classes;
using static GarroLor.Models.MensagemErro;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace GarroLor.ViewModels
{
    public class OtherServicesValidateTransferLimitPageViewModel : ViewModelBase
    {
        #region Propriedades bindadas à View

        private string _numeroCartaoDestino;
        public string NumeroCartaoDestino
        {
            get => _numeroCartaoDestino;
            set => SetProperty(ref _numeroCartaoDestino, value);
        }

        private string _senhaCartao;
        public string SenhaCartao
        {
            get => _senhaCartao;
            set => SetProperty(ref _senhaCartao, value);
        }

        private string _valor;
        public string Valor
        {
            get => _valor;
            set => SetProperty(ref _valor, value);
        }

        /// <summary>
        /// Starts as an empty Transferencia and is replaced by the parsed reply on each
        /// confirmation. Confirmar reads its Status only after ProcessarXMLConfirmacao has run.
        /// </summary>
        private Transferencia _transferencia = new Transferencia();

        public System.Windows.Input.ICommand ConfirmCommand { get; set; }

#endregion

        #region Construtor
        public OtherServicesValidateTransferLimitPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Titulo = "Transferir Limite de Saldo";
            ConfirmCommand = new Command(Confirmar);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("otherservicesvalidatetransfer");

            // Only navigations carrying "transferencia" change the fields. A back navigation
            // without parameters leaves them as they were.
            if (parameters.ContainsKey("transferencia"))
            {
                NumeroCartaoDestino = parameters.GetValue<Transferencia>("transferencia").NumeroCartaoDestino;
                SenhaCartao = parameters.GetValue<Transferencia>("transferencia").Senha;
                Valor = parameters.GetValue<Transferencia>("transferencia").Valor;
            }
        }
        #endregion

        #region Métodos

        private async void Confirmar()
        {
            if (Commom.DoIHaveConnection())
            {
                try
                {
                    // The card number must be non-empty and at least 19 characters long, such as
                    // 16 digits grouped by three dots. Null and empty input get the same message.
                    if (!string.IsNullOrEmpty(NumeroCartaoDestino))
                    {
                        if (NumeroCartaoDestino.Length < 19)
                        {
                            Commom.Alert("Número de cartão inválido.", _dialogService);
                            Commom.RedToast("Número de cartão inválido.");
                            return;
                        }
                    }
                    else
                    {
                        Commom.Alert("Número de cartão inválido.", _dialogService);
                        Commom.RedToast("Número de cartão inválido.");
                        return;
                    }

                    // Valor needs at least three characters, so "10" fails and "100" passes. The
                    // length counts every character in the string, not only digits.
                    if (!string.IsNullOrEmpty(Valor))
                    {
                        if (Valor.Length <= 2)
                        {
                            Commom.Alert("Valor deve ter mínimo de 3 dígitos.", _dialogService);
                            Commom.RedToast("Valor deve ter mínimo de 3 dígitos.");
                            return;
                        }

                    }
                    else
                    {
                        Commom.Alert("Valor deve ter mínimo de 3 dígitos.", _dialogService);
                        Commom.RedToast("Valor deve ter mínimo de 3 dígitos.");
                        return;
                    }

                    // The password must have at least six characters. Nothing else about its
                    // content is checked.
                    if (!string.IsNullOrEmpty(SenhaCartao))
                    {
                        if (SenhaCartao.Length < 6)
                        {
                            Commom.Alert("Senha inválida.", _dialogService);
                            Commom.RedToast("Senha inválida.");
                            return;
                        }
                    }
                    else
                    {
                        Commom.Alert("Senha inválida.", _dialogService);
                        Commom.RedToast("Senha inválida.");
                        return;
                    }

                    // The loading dialog closes when the using block ends, before any result
                    // message. The continuation rethrows the worker's AggregateException so that
                    // the outer AggregateException handler logs it.
                    using (UserDialogs.Instance.Loading(_loadingMessage, null, null, true, null))
                    {
                        try
                        {
                            //chama a função para obter os dados da DLL em uma nova thread
                            await Task.Run(() => { ProcessarXMLConfirmacao("N"); }).ContinueWith(t =>
                            {
                                //se estiver faultado, lança novamente o erro original
                                if (t.IsFaulted == true) { throw t.Exception; }
                            });
                        }
                        catch (AggregateException e) { throw e; }
                    }

                    // Any code other than "0" stops here and the page stays open with the typed
                    // values. Codes containing "A" get an alert and the rest a red toast.
                    if (_transferencia.Status.Codigo != "0")
                    {
                        if (_transferencia.Status.Codigo.Contains("A"))
                        {
                            Commom.Alert("Transferência não Confirmada", _transferencia.Status.Mensagem, $"Não foi possível confirmar a transferência de limite de saldo.", _dialogService);
                        }
                        else
                        {
                            Commom.RedToast(_transferencia.Status.Mensagem, $"Não foi possível confirmar a transferência de limite de saldo.");
                        }
                    }
                    else
                    {
                        // The reply object keeps its own fields and Status and takes the typed
                        // card number, password and value. The transfer page copies these in its
                        // OnNavigatedTo.
                        _transferencia.NumeroCartaoDestino = NumeroCartaoDestino;
                        _transferencia.Senha = SenhaCartao;
                        _transferencia.Valor = Valor;

                        NavigationParameters parameters = new NavigationParameters();
                        parameters.Add("transferencia", _transferencia);

                        await _navigationService.NavigateAsync("OtherServicesTransferLimitPage", parameters);
                    }
                }
                catch (AggregateException e)
                {
                    //adiciona o erro na lista (aggregate)
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Transferir Limite", "Confirmar", $"{_appVersion} - {_currentPlatform}", e));

                    // A service failure arrives here after ProcessarXMLConfirmacao has added its
                    // own entry, so the sent list carries one entry from each method.
                    SendListErrors();

                    Commom.RedToast($"Não foi possível confirmar a transferência de limite.");
                }
                catch (Exception e)
                {
                    //adiciona o erro na lista (exception)
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Transferir Limite", "Confirmar", $"{_appVersion} - {_currentPlatform}", e));

                    SendListErrors();

                    Commom.RedToast($"Não foi possível confirmar a transferência de limite.");
                }
            }
            else
            {
                Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
            }
        }

        /// <summary>
        /// Sends the bound values exactly as typed, with flag "N"; no dots or commas are removed
        /// here. Runs on a worker thread, and the rethrow faults that task so Confirmar reports the
        /// failure.
        /// </summary>
        private void ProcessarXMLConfirmacao(string flag)
        {
            try
            {
                _transferencia = new Transferencia(
                    _services.SendTransfer(
                        flag,
                        Valor,
                        SenhaCartao,
                        NumeroCartaoDestino).DocumentElement);
            }
            catch (Exception e)
            {
                //adiciona o erro na lista
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Transferir Limite", "ProcessarXMLTransferencia", $"{_appVersion} - {_currentPlatform}", e));
                throw e;
            }
        }

        #endregion
    }
}
