/*
 * Runs the second, committing step of a card-limit transfer. It receives the transfer already
 * checked on the validation page, shows it, and sends it to the service with flag "S" once the
 * user confirms. OnNavigatedTo copies the incoming "transferencia" parameter into a fresh
 * Transferencia and appends " (Reais)" to the value for display. Transferir asks for confirmation,
 * then runs ProcessarXMLTransferencia on a worker thread under a loading dialog. That method
 * normalises the value and card number, calls SendTransfer and replaces Transferencia with the
 * object parsed from the reply, whose Status decides the message shown. Both outcomes navigate
 * back, and a success passes back a blanked Transferencia.
 */
using GarroLor.Models;
using Plugin.Vibrate.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using static GarroLor.Enum.AppEnumerators;
using Acr.UserDialogs;
using GarroLor.Classes;
using static GarroLor.Models.MensagemErro;

namespace GarroLor.ViewModels
{
    public class OtherServicesTransferLimitPageViewModel : ViewModelBase
    {
        #region Propriedades bindadas à View

        private string _numeroCartaoDestino;
        public string NumeroCartaoDestino
        {
            get => _numeroCartaoDestino;
            set => SetProperty(ref _numeroCartaoDestino, value);
        }

        private string _nomeClienteDestino;
        public string NomeClienteDestino
        {
            get => _nomeClienteDestino;
            set => SetProperty(ref _nomeClienteDestino, value);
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
        /// Holds the transfer shown on the page. ProcessarXMLTransferencia replaces it with the
        /// object built from the service reply, so after that call it carries the reply's Status.
        /// </summary>
        private Transferencia _transferencia;
        public Transferencia Transferencia
        {
            get => _transferencia;
            set => SetProperty(ref _transferencia, value);
        }

        public System.Windows.Input.ICommand TransferCommand { get; set; }

   

        #endregion

        #region Construtor
        public OtherServicesTransferLimitPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Titulo = "Transferir Limite de Saldo";
            TransferCommand = new Command(Transferir);
          
        }

        /// <summary>
        /// Assumes the navigation carries a "transferencia" entry and reads it once per field. The
        /// " (Reais)" suffix added to Valor is for display only and is stripped again before
        /// sending.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("otherservicestransfer");
            Transferencia = new Transferencia
            {
                NomeClienteDestino = parameters.GetValue<Transferencia>("transferencia").NomeClienteDestino,
                NumeroCartaoDestino = parameters.GetValue<Transferencia>("transferencia").NumeroCartaoDestino,
                Senha = parameters.GetValue<Transferencia>("transferencia").Senha,
                Valor = parameters.GetValue<Transferencia>("transferencia").Valor + " (Reais)",
            };
        }
        #endregion

        #region Métodos

        private async void Transferir()
        {
            // The connection check comes before vibrating or asking anything. Without a connection
            // only the no-internet alert is shown.
            if (Commom.DoIHaveConnection())
            {
                try
                {
                    Commom.Vibrate(500);

                    // The message strips the display suffix, so "150,00 (Reais)" is shown as R$
                    // 150,00. Answering "Não" ends the method without navigating.
                    if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                    {
                        Title = $"Atenção",
                        Message = $"Será transferido do limite do seu cartão, o valor de R$ {Transferencia.Valor.Replace(" (Reais)", "")}, para o cartão {Transferencia.NumeroCartaoDestino}. \n\nConfirma ?",
                        OkText = "Sim",
                        CancelText = "Não",
                    }))
                    {
                        // The loading dialog is disposed when the using block ends, so it closes
                        // before any result alert or toast appears.
                        using (UserDialogs.Instance.Loading(_loadingMessage, null, null, true, null))
                        {
                            // The continuation rethrows the worker's AggregateException. Awaiting
                            // the faulted continuation surfaces that same AggregateException,
                            // which is rethrown to the outer handler that logs and reports it.
                            try
                            {
                                //chama a função para obter os dados da DLL em uma nova thread
                                await Task.Run(() => { ProcessarXMLTransferencia("S"); }).ContinueWith(t =>
                                {
                                    //se estiver faultado, lança novamente o erro original
                                    if (t.IsFaulted == true) { throw t.Exception; }
                                });
                            }
                            catch (AggregateException e) { throw e; }
                        }

                        // Any code other than "0" counts as failure. Codes containing "A" get a
                        // blocking alert and the others only a red toast.
                        if (Transferencia.Status.Codigo != "0")
                        {
                            if (Transferencia.Status.Codigo.Contains("A"))
                            {
                                Commom.Alert("Transferência Não Realizada", Transferencia.Status.Mensagem, $"Não foi possível transferir o limite de saldo.", _dialogService);
                            }
                            else
                            {
                                Commom.RedToast(Transferencia.Status.Mensagem, $"Não foi possível transferir o limite de saldo.");
                            }

                            // Going back without parameters leaves the validation page's fields as
                            // typed, because its OnNavigatedTo reads values only when
                            // "transferencia" is present.
                            Transferencia.Status = null;
                            Transferencia.NomeClienteDestino = "";

                            await _navigationService.GoBackAsync();
                        }
                        else
                        {
                            // On success the inputs are blanked and the object is sent back as
                            // "transferencia". The validation page's OnNavigatedTo then overwrites
                            // its card number, password and value with these empty strings.
                            Commom.Alert("Transferência Realizada", Transferencia.Status.Mensagem, $"Transferência realizada com sucesso.", _dialogService);
                            Transferencia.NomeClienteDestino = "";
                            Transferencia.NumeroCartaoDestino = "";
                            Transferencia.Senha = "";
                            Transferencia.Valor = "";

                            NavigationParameters parameters = new NavigationParameters();
                            parameters.Add("transferencia", Transferencia);

                            await _navigationService.GoBackAsync(parameters);
                        }
                    }
                }
                catch (AggregateException e)
                {
                    //adiciona o erro na lista (aggregate)
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Transferir Limite", "Transferir", $"{_appVersion} - {_currentPlatform}", e));

                    // A service failure arrives here after ProcessarXMLTransferencia has added its
                    // own entry, so the list sent carries one entry from each method.
                    SendListErrors();

                    Commom.RedToast($"Não foi possível transferir o limite.");
                }
                catch (Exception e)
                {
                    //adiciona o erro na lista (exception)
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Transferir Limite", "Transferir", $"{_appVersion} - {_currentPlatform}", e));

                    SendListErrors();

                    Commom.RedToast($"Não foi possível transferir o limite.");
                }
            }
            else
            {
                Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
            }
        }

        /// <summary>
        /// Runs on a worker thread. flag goes straight to SendTransfer: this page uses "S", while
        /// the validation page makes the same call with "N".
        /// </summary>
        private void ProcessarXMLTransferencia(string flag)
        {
            try
            {
                // Removes the display suffix and every comma and dot, so "1.234,56 (Reais)"
                // becomes "123456". The card number loses its dots, so "1234.5678.9012.3456"
                // becomes "1234567890123456". These are the values the call below sends.
                Transferencia.Valor = Transferencia.Valor.Replace(" (Reais)", "").Replace(",", "").Replace(".","");
                Transferencia.NumeroCartaoDestino = Transferencia.NumeroCartaoDestino.Replace(".", "");

                // The arguments are read from the current Transferencia before the assignment, and
                // then the reply's DocumentElement builds the new one.
                Transferencia = new Transferencia(
                    _services.SendTransfer(
                        flag,
                        Transferencia.Valor,
                        Transferencia.Senha,
                        Transferencia.NumeroCartaoDestino).DocumentElement);
            }
            catch (Exception e)
            {
                //adiciona o erro na lista
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Transferir Limite", "ProcessarXMLTransferencia", $"{_appVersion} - {_currentPlatform}", e));
                // The error is logged and rethrown so the worker task faults and Transferir's
                // handlers show the failure toast.
                throw e;
            }
        }

        #endregion
    }
}
