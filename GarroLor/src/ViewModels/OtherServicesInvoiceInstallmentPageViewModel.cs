/*
 * Shows an installment simulation for the client's current invoice. On each navigation, if the
 * device is online and nothing is loaded yet, ProcessarXML runs on a worker thread. It parses the
 * service's XML into _statusRequest and ParcelamentosFatura. The UI thread then fills
 * ParcelamentosCollection and shows the payment conditions, or reports that nothing was found and
 * goes back. Failures are added to ErrorList and sent through SendListErrors.
 */
using System;
using Acr.UserDialogs;
using Prism.Navigation;
using Prism.Services;
using GarroLor.Classes;
using GarroLor.Models;
using static GarroLor.Models.MensagemErro;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace GarroLor.ViewModels
{
    public class OtherServicesInvoiceInstallmentPageViewModel : ViewModelBase
    {
        private ObservableCollection<Parcelamento> _parcelamentosCollection;
        private ParcelamentosFatura _parcelamentosFaturas;
        private string _aviso;

        public string Aviso
        {
            get
            {
                return _aviso;
            }
            set
            {
                SetProperty(ref _aviso, value);
            }
        }

        public ObservableCollection<Parcelamento> ParcelamentosCollection
        {
            get { return _parcelamentosCollection; }
            set { SetProperty(ref _parcelamentosCollection, value); }
        }

        public ParcelamentosFatura ParcelamentosFatura
        {
            get { return _parcelamentosFaturas; }
            set { SetProperty(ref _parcelamentosFaturas, value); }
        }

        public OtherServicesInvoiceInstallmentPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Titulo = "Parcelar Fatura";
            // Built once from Acesso.Cliente.SituacaoFatura, so the client's invoice data must be
            // loaded before this view model is created.
            Aviso = "Simulação do parcelamento da fatura com vencimento em " + Acesso.Cliente.SituacaoFatura.DataVencimentoFatura + " no valor de " + Acesso.Cliente.SituacaoFatura.SaldoFatura;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("otherservicesFParc");
            // Not awaited (async void); loading and any navigation back finish after OnNavigatedTo
            // returns.
            ObterParcelamentos();
        }

        private async void ObterParcelamentos()
        {
            if (Commom.DoIHaveConnection())
            {
                try
                {
                    // The null check limits the request to once per view model instance; later
                    // visits reuse the collection already loaded.
                    if (ParcelamentosCollection == null)
                    {
                        using (UserDialogs.Instance.Loading(_loadingMessage))
                        {
                            try
                            {
                                // When ProcessarXML fails, the continuation rethrows the task's
                                // AggregateException, and awaiting the continuation surfaces it
                                // here. It is rethrown after the loading dialog is disposed and
                                // lands in the outer AggregateException handler.
                                await Task.Run(() =>
                                {
                                    ProcessarXML();
                                }).ContinueWith(t =>
                                {
                                    if (t.IsFaulted)
                                    {
                                        throw t.Exception;
                                    }
                                });
                            }
                            catch (AggregateException ex)
                            {
                                throw ex;
                            }
                        }

                        // ParcelamentosFatura was assigned on the worker thread by ProcessarXML;
                        // reaching this line means that call did not throw.
                        if (ParcelamentosFatura.Parcelamentos != null && ParcelamentosFatura.Parcelamentos.Count > 0)
                        {
                            // Status code "0" is success; any other code keeps the collection
                            // empty but still shows the conditions alert below.
                            if (ParcelamentosFatura.Status.Codigo == "0")
                            {
                                ParcelamentosCollection = new ObservableCollection<Parcelamento>(ParcelamentosFatura.Parcelamentos.ToList());
                                Commom.GreenToast(ParcelamentosFatura.Status.Mensagem, "Parcelamentos recuperados com sucesso.");
                            }
                            else
                            {
                                Commom.RedToast(ParcelamentosFatura.Status.Mensagem, "Não foi possível recuperar os parcelamentos.");
                            }

                            // Shown whenever installments came back, regardless of the status
                            // code, using the deadline date parsed from the response.
                            Commom.Alert("Atenção", "O parcelamento é apenas da fatura atual, não inclui lançamentos futuros, não muda a data do seu vencimento e só será contratado se o pagamento for realizado até o dia " + ParcelamentosFatura.DataLimiteParcelamento + ", no valor exato da parcela escolhida.\n\nPague diretamente na loja ou com a sua fatura em um correspondente bancário.\n\nNo caso de pagamento em banco, esse deve ser realizado com pelo menos 2 dias úteis de antecedência.", _dialogService);
                        }
                        else
                        {
                            // _statusRequest comes from the "erro" elements. A code containing "A"
                            // shows that message in an alert; otherwise an orange toast shows the
                            // invoice status message. Both paths then go back.
                            if (_statusRequest.Codigo.Contains("A"))
                            {
                                Commom.Alert("Atenção", _statusRequest.Mensagem, "Não foram encontrados parcelamentos.", _dialogService);
                            }
                            else
                            {
                                Commom.OrangeToast(ParcelamentosFatura.Status.Mensagem, "Não foram encontrados parcelamentos.");
                            }
                            await _navigationService.GoBackAsync();
                        }
                    }
                }
                catch (AggregateException ex)
                {
                    // Parsing or service failures arrive here as the AggregateException from the
                    // worker; other errors fall to the general handler below.
                    Commom.RedToast("Não foi possível recuperar os parcelamentos.");
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Parcelar Fatura", "ObterParcelamentos", _appVersion + " - " + _currentPlatform, ex));
                    SendListErrors();
                }
                catch (Exception ex)
                {
                    Commom.RedToast("Erro ao obter os parcelamentos.");
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Parcelar Fatura", "ObterParcelamentos", _appVersion + " - " + _currentPlatform, ex));
                    SendListErrors();
                }
            }
            else
            {
                Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
            }
        }

        private void ProcessarXML()
        {
            List<Parcelamento> _parcelamentoLista = new List<Parcelamento>();

            try
            {
                // A synchronous service call; it runs off the UI thread only because
                // ObterParcelamentos wraps this method in Task.Run.
                var xElt = _services.GetParcelamentos().DocumentElement;

                // All three builders read the same root element. AddRange needs Parcelamentos to
                // be non-null once the ParcelamentosFatura constructor returns.
                Custom.Util.ListBuilder<StatusRequest>.Build(xElt, "erro", ref _statusRequest);
                ParcelamentosFatura = new ParcelamentosFatura(xElt);
                Custom.Util.ListBuilder<Parcelamento>.Build(xElt, "parcelamento", ref _parcelamentoLista);
                ParcelamentosFatura.Parcelamentos.AddRange(_parcelamentoLista);
            }
            catch (Exception e)
            {
                // Recorded here under the ProcessarXML name and rethrown, so the caller's handler
                // adds its own entry and sends the list.
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Parcelar Faturas", "ProcessarXML", _appVersion + " - " + _currentPlatform, e));
                throw e;
            }
        }
    }
}
