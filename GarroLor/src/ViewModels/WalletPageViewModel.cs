/*
 * A Prism view model for a wallet page that loads grouped balances from a service, binds them to a
 * list, and moves an amount from one selected balance group to another. When the page is navigated
 * to, it shows a loading dialog and calls AtualizarSaldos, which gets a fresh list from
 * CarregarSaldos and refills the same SaldosCollection in place. The two index properties turn
 * picker positions into the SaldoGrupo items used as transfer origin and destination.
 * TransferirSaldo checks the inputs, asks for confirmation, runs the service call on a worker
 * thread through ProcessarXMLTransferencia, then checks the returned status and reloads the
 * balances on success. Failures are added to ErrorList and passed to SendListErrors.
 */
using Acr.UserDialogs;
using GarroLor.Classes;
using GarroLor.Models;
using static GarroLor.Models.Acesso;
using static GarroLor.Models.MensagemErro;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace GarroLor.ViewModels
{
    public class WalletPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Set once in the constructor from the client's account and not updated after a transfer
        /// or reload.
        /// </summary>
        private string _saldoTotal;
        private SaldosGrupo _saldosGrupo;
        private ObservableCollection<SaldoGrupo> _saldos;
        private SaldoGrupo _saldoOrigemSelecionado;
        private SaldoGrupo _saldoDestinoSelecionado;
        private TransferSaldo _transferSaldo;
        /// <summary>
        /// Mirrors the isTransferSaldoVisible flag of the last successful balance load.
        /// </summary>
        private bool _isTransferDisponivel;
        /// <summary>
        /// Kept as the raw text the user typed; ProcessarXMLTransferencia strips its separators
        /// before sending.
        /// </summary>
        private string _valorTransferencia;

        public ObservableCollection<SaldoGrupo> SaldosCollection
        {
            get { return _saldos; }
            set { SetProperty(ref _saldos, value); }
        }

        public string SaldoTotal
        {
            get { return _saldoTotal; }
            set { SetProperty(ref _saldoTotal, value); }
        }

        public SaldosGrupo SaldosGrupo
        {
            get { return _saldosGrupo; }
            set { SetProperty(ref _saldosGrupo, value); }
        }

        public SaldoGrupo SaldoOrigemSelecionado
        {
            get { return _saldoOrigemSelecionado; }
            set { SetProperty(ref _saldoOrigemSelecionado, value); }
        }        

        public SaldoGrupo SaldoDestinoSelecionado
        {
            get { return _saldoDestinoSelecionado; }
            set { SetProperty(ref _saldoDestinoSelecionado, value); }
        }

        public bool IsTransferDisponivel
        {
            get { return _isTransferDisponivel; }
            set { SetProperty(ref _isTransferDisponivel, value); }
        }

        public string ValorTransferencia
        {
            get { return _valorTransferencia; }
            set { SetProperty(ref _valorTransferencia, value); }
        }

        public TransferSaldo TransferSaldo
        {
            get { return _transferSaldo; }
            set { SetProperty(ref _transferSaldo, value); }
        }       

        /// <summary>
        /// A value of -1 means no selection. Setting -1 leaves SaldoOrigemSelecionado on its
        /// previous item.
        /// </summary>
        private int _selectedSaldoOrigemIndex = -1;
        public int SelectedSaldoOrigemIndex
        {
            get
            {
                return _selectedSaldoOrigemIndex;
            }
            set
            {
                try
                {
                    if (_selectedSaldoOrigemIndex != value)
                    {
                        SetProperty(ref _selectedSaldoOrigemIndex, value);
                        // Only a non-negative index updates the selected item. An index past the
                        // end of SaldosCollection throws and falls into the catch below, which
                        // shows a toast.
                        if (value != -1)
                        {
                            _selectedSaldoOrigemIndex = value;
                            SaldoOrigemSelecionado = SaldosCollection[_selectedSaldoOrigemIndex];
                        }
                    }
                }
                catch (Exception)
                {
                    Commom.RedToast("Não foi possível carregar os Saldos.");
                }
            }
        }

        /// <summary>
        /// Works the same way as the origin index, but for the destination group.
        /// </summary>
        private int _selectedSaldoDestinoIndex = -1;
        public int SelectedSaldoDestinoIndex
        {
            get
            {
                return _selectedSaldoDestinoIndex;
            }
            set
            {
                try
                {
                    if (_selectedSaldoDestinoIndex != value)
                    {
                        SetProperty(ref _selectedSaldoDestinoIndex, value);
                        if (value != -1)
                        {
                            _selectedSaldoDestinoIndex = value;
                            SaldoDestinoSelecionado = SaldosCollection[_selectedSaldoDestinoIndex];
                        }
                    }
                }
                catch (Exception)
                {
                    Commom.RedToast("Não foi possível carregar os Saldos.");
                }
            }
        }

        public DelegateCommand TransferirSaldoCommand { get; private set; }        

        /// <summary>
        /// Models.Acesso.Cliente.Conta must already be populated, because the constructor reads the
        /// month's available balance from it.
        /// </summary>
        public WalletPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Titulo = "Meus Saldos";
            SaldoTotal = Models.Acesso.Cliente.Conta.ValorSaldoDisponivelMes;
            // This instance is created once and AtualizarSaldos only clears and refills it, so
            // bindings keep pointing at the same collection.
            SaldosCollection = new ObservableCollection<SaldoGrupo>();
            TransferirSaldoCommand = new DelegateCommand(TransferirSaldo);
        }       

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {            
            _dataAccess.SetCurrentPage("walletPage");
            // The loading dialog stays open through the short delay and the whole reload, and it
            // closes when the using block ends.
            using (UserDialogs.Instance.Loading(_loadingMessage))
            {
                await Task.Delay(500);
                await AtualizarSaldos();
            }
        }

        /// <summary>
        /// Returns an empty collection when there is no connection or when loading throws.
        /// Otherwise it returns the groups parsed from the service's XML root element.
        /// </summary>
        private async Task<ObservableCollection<SaldoGrupo>> CarregarSaldos()
        {
            ObservableCollection<SaldoGrupo> saldos = new ObservableCollection<SaldoGrupo>();          

            try
            {
                // With no connection, Voltar starts navigating to the greeting page without being
                // awaited, and the empty collection is still returned.
                if (Commom.DoIHaveConnection())
                {
                    SaldosGrupo = new SaldosGrupo(_services.GetDadosMultiSaldo().DocumentElement);

                    if (SaldosGrupo != null)
                    {
                        saldos = new ObservableCollection<SaldoGrupo>(SaldosGrupo.SaldoGrupos);

                        if (SaldosGrupo.isTransferSaldoVisible)
                        {
                            IsTransferDisponivel = true;
                        } 
                        else
                        {
                            IsTransferDisponivel = false;
                        }
                    }

                    // A status code of "0" means success. Any other code, including a missing
                    // status, shows an alert with the service message.
                    if (SaldosGrupo?.Status?.Codigo != "0")
                    {                        
                        Commom.Alert("Não foi possível recuperar seus Saldos.", SaldosGrupo.Status.Mensagem, "Erro na identificação dos saldos.", _dialogService);
                    }
                }
                else
                {
                    Voltar();
                }
            }          
            catch (Exception ex)
            {
                // Records the error with page, method, and version-platform text, sends the list,
                // warns the user, and goes back. The empty collection is still returned
                // afterwards.
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("WalletPage", "CarregarSaldos", _appVersion + " - " + _currentPlatform, ex));
                SendListErrors();                
                Commom.Alert("Não foi possível recuperar seus Saldos", SaldosGrupo?.Status?.Mensagem, "Erro na identificação dos saldos.", _dialogService); ;
                Commom.RedToast(SaldosGrupo?.Status?.Mensagem, "Erro na identificação dos saldos.");
                await _navigationService.GoBackAsync();                
            }
           
            return saldos;
        }

        private async void Voltar()
        {
            NavigationParameters parametrosNavegacao = new NavigationParameters
            {
                { "outros_servicos", _outrosServicos }
            };
            
            await _navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationMenuPage/GreetingPage", parametrosNavegacao);
        }

        /// <summary>
        /// Without a connection the command does nothing and shows no message.
        /// </summary>
        private async void TransferirSaldo()
        {
            if (Commom.DoIHaveConnection())
            {
                // Requires both pickers to have a selection and a non-empty amount before the
                // confirmation dialog appears.
                if (SelectedSaldoOrigemIndex < 0 || SelectedSaldoDestinoIndex < 0 || string.IsNullOrEmpty(ValorTransferencia))
                {
                    Commom.RedToast("Por favor, preencha todos os campos.");
                } 
                else
                {
                    // The amount appears in the message exactly as typed, for example "1.234,56"
                    // is shown as "R$ 1.234,56".
                    var setAuthorization = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig()
                    {
                        Title = "Atenção",
                        Message = "Será debitado do saldo " + SaldoOrigemSelecionado.NomeSaldoGrupo + " o valor de R$ " + ValorTransferencia + " referente a transferência para o saldo " + SaldoDestinoSelecionado.NomeSaldoGrupo + ". \n\nConfirma ?",
                        OkText = "Sim",
                        CancelText = "Não"
                    });

                    if (setAuthorization)
                    {
                        using (UserDialogs.Instance.Loading(_loadingMessage))
                        {
                            try
                            {
                                // The blocking service call runs off the UI thread. The
                                // continuation rethrows the task's AggregateException, so awaiting
                                // it surfaces an AggregateException that the catch below handles.
                                await Task.Run(() =>
                                {
                                    ProcessarXMLTransferencia();
                                }).ContinueWith(t =>
                                {
                                    if (t.IsFaulted)
                                    {
                                        throw t.Exception;
                                    }
                                });
                            }
                            catch (AggregateException)
                            {
                                SendListErrors();
                                Commom.RedToast("Não foi possível efetuar a transferência.");
                                // Returning inside the using block closes the loading dialog and
                                // skips the status check. The status check would otherwise read a
                                // TransferSaldo that was never replaced.
                                return;
                            }
                        }

                        // TransferSaldo is assigned by ProcessarXMLTransferencia, and a status
                        // code of "0" means the transfer went through.
                        if (TransferSaldo.Status.Codigo != "0")
                        {
                            Commom.Alert("Erro ao transferir", TransferSaldo.Status.Mensagem, "Não foi possível efetuar a transferência.", _dialogService);
                            Commom.RedToast(TransferSaldo.Status.Mensagem, "Não foi possível efetuar a transferência.");
                        }
                        else
                        {
                            Commom.GreenToast("Transferência realizada com sucesso!");
                            using (UserDialogs.Instance.Loading(_loadingMessage))
                            {
                                await Task.Delay(100);
                                // The balances are reloaded and the amount is cleared, but the
                                // origin and destination indexes keep their values.
                                await AtualizarSaldos();
                                ValorTransferencia = null;
                            }
                        }
                    }
                }               
            }
        }

        /// <summary>
        /// If CarregarSaldos fails, it returns an empty list, so the bound collection ends up empty
        /// rather than showing stale values.
        /// </summary>
        private async Task AtualizarSaldos()
        {
            //Atualiza valores de Saldo
            var novosSaldos = await CarregarSaldos();
            SaldosCollection.Clear();
            foreach (var saldo in novosSaldos)
            {
                SaldosCollection.Add(saldo);
            }
        }

        /// <summary>
        /// Called on a worker thread from TransferirSaldo, so the TransferSaldo property change is
        /// raised from that thread.
        /// </summary>
        private void ProcessarXMLTransferencia()
        {
            try
            {                            
                // Removing "." and "," sends the amount as plain digits, for example "1.234,56"
                // becomes "123456". The group codes are sent as strings.
                TransferSaldo = new TransferSaldo(_services.SendMultiSaldoTransfer(ValorTransferencia.Replace(".", "").Replace(",", ""),SaldoOrigemSelecionado.CodigoGrupo.ToString(), SaldoDestinoSelecionado.CodigoGrupo.ToString()).DocumentElement);
            }
            catch (Exception ex)
            {
                // The error is recorded here and then rethrown, so TransferirSaldo's catch sends
                // the list and shows the failure toast.
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Transfêrencia Pix", "ProcessarXMLPagamento", _appVersion + " - " + _currentPlatform, ex));
                throw ex;
            }
        }
    }
}
