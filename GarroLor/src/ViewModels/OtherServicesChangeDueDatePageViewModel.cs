/*
 * Loads the invoice due-day options and offers them for selection. Each arrival records the page
 * and calls ObterVencimentos. The first time only, this runs ProcessarXML on a worker thread
 * behind a loading dialog. ProcessarXML fetches the service XML and parses it into _statusRequest
 * and VencimentosFatura, which is also stored in Acesso.VencimentosFatura. ObterVencimentos then
 * fills VencimentosCollection or reports why it cannot. Failures are added to ErrorList and sent
 * with SendListErrors.
 */
using GarroLor.Classes;
using static GarroLor.Custom.Util;
using GarroLor.Models;
using static GarroLor.Models.Acesso;
using static GarroLor.Models.MensagemErro;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using Acr.UserDialogs;

namespace GarroLor.ViewModels
{
    public class OtherServicesChangeDueDatePageViewModel : ViewModelBase
    {
        private ObservableCollection<Vencimento> _vencimentosCollection;

        private VencimentosFatura _vencimentosFatura;

        /// <summary>
        /// Holds the same navigation service that is passed to the base class, exposed as a
        /// bindable property.
        /// </summary>
        private INavigationService _navigationServiceButtom;

        public ObservableCollection<Vencimento> VencimentosCollection
        {
            get => _vencimentosCollection;
            set => SetProperty(ref _vencimentosCollection, value);
        }

        public  VencimentosFatura VencimentosFatura
        {
            get => _vencimentosFatura;
            set => SetProperty(ref _vencimentosFatura, value);
        }

        public INavigationService NavigationServiceButtom
        {
            get => _navigationServiceButtom;
            set => SetProperty(ref _navigationServiceButtom, value);
        }

        public OtherServicesChangeDueDatePageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Titulo = "Alterar Vencimento";
            NavigationServiceButtom = navigationService;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("otherservicesAVenc");
            Cliente = Acesso.Cliente;
            ObterVencimentos();
        }

        /// <summary>
        /// An async void method, so every failure is handled inside it rather than passed to the
        /// caller.
        /// </summary>
        private async void ObterVencimentos()
        {
            if (Commom.DoIHaveConnection())
            {
                try
                {
                    // The fetch runs only while VencimentosCollection is null. After a successful
                    // load, later arrivals reuse the list without a new request. After an error, a
                    // non-zero status or an empty result, the collection stays null, so the next
                    // arrival fetches again.
                    if (VencimentosCollection == null)
                    {
                        using (UserDialogs.Instance.Loading(_loadingMessage))
                        {
                            try
                            {
                                // ProcessarXML blocks on the service call, so it runs on a worker
                                // thread while the loading dialog shows. The continuation rethrows
                                // a fault as t.Exception, an AggregateException, and awaiting the
                                // continuation raises that AggregateException here.
                                await System.Threading.Tasks.Task.Run(() => 
                                {
                                    ProcessarXML();

                                }).ContinueWith((t) =>
                                {
                                    if (t.IsFaulted)
                                        throw t.Exception;
                                });
                            }
                            catch (AggregateException ex)
                            {
                                // Rethrowing leaves the using block, which disposes the loading
                                // dialog, and reaches the outer AggregateException handler.
                                throw ex;
                            }
                        }

                        // A missing or empty list goes to the not-found branch, which navigates
                        // back.
                        if (VencimentosFatura.Vencimentos != null && VencimentosFatura.Vencimentos.Count > 0)
                        {
                            // Only status code "0" counts as success.
                            if (VencimentosFatura.Status.Codigo == "0")
                            {
                                VencimentosCollection = new ObservableCollection<Vencimento>(VencimentosFatura.Vencimentos.ToList());
                                // The alert shows the current due day from
                                // Cliente.Conta.DiaVencimento, then the toast shows the service
                                // message.
                                Commom.Alert("Atenção", $"O vencimento atual de sua fatura é no dia {Cliente.Conta.DiaVencimento}. Para alterá-lo, selecione o novo vencimento conforme as opções a seguir e confirme.", _dialogService);
                                Commom.GreenToast(VencimentosFatura.Status.Mensagem, "Vencimentos recuperados com sucesso.", 2);
                            }
                            else
                            {
                                // _statusRequest holds the status that ProcessarXML parsed from
                                // the "erro" node.
                                Commom.Alert("Atenção", _statusRequest.Mensagem, "Não foi possível recuperar os vencimentos.", _dialogService);
                                Commom.RedToast(VencimentosFatura.Status.Mensagem, "Não foi possível recuperar os vencimentos.", 2);
                            }
                        }
                        else
                        {
                            Commom.Alert("Atenção", _statusRequest.Mensagem, "Não foram encontrados vencimentos.", _dialogService);
                            Commom.OrangeToast(VencimentosFatura.Status.Mensagem, "Não foram encontrados vencimentos.", 2);
                            await _navigationService.GoBackAsync();
                        }
                    }
                }
                catch (AggregateException ex)
                {
                    // Worker failures end here: a toast, an entry in ErrorList, then
                    // SendListErrors. ProcessarXML has already added its own entry before
                    // rethrowing.
                    Commom.RedToast("Não foi possível recuperar os vencimentos.");
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Alterar Vencimento", "ObterVencimentos", $"{_appVersion} - {_currentPlatform}", ex));
                    SendListErrors();
                }
                catch (Exception ex)
                {
                    Commom.RedToast("Erro ao obter os vencimentos.");
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Alterar Vencimento", "ObterVencimentos", $"{_appVersion} - {_currentPlatform}", ex));
                    SendListErrors();
                }
            }
            else
            {
                Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
            }
        }

        /// <summary>
        /// Runs on a worker thread. The single response element is read three ways: the "erro" node
        /// into _statusRequest, the whole element into the VencimentosFatura constructor, and the
        /// "vencto" nodes into a list that is appended to its Vencimentos.
        /// </summary>
        private void ProcessarXML()
        {
            List<Vencimento> vencimentos = new List<Vencimento>();

            try
            {
                XmlElement element = _services.GetVencimentos().DocumentElement;
                ListBuilder<StatusRequest>.Build(element, "erro", ref _statusRequest);
                VencimentosFatura = new VencimentosFatura(element);
                ListBuilder<Vencimento>.Build(element, "vencto", ref vencimentos);
                // AddRange needs Vencimentos to be non-null once the constructor has run.
                VencimentosFatura.Vencimentos.AddRange(vencimentos);
                Acesso.VencimentosFatura = VencimentosFatura;
            }
            catch (Exception ex)
            {
                // Logs the error, then rethrows so ObterVencimentos sees the failure through the
                // task.
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Alterar Vencimentos", "ProcessarXML", $"{_appVersion} - {_currentPlatform}", ex));
                throw ex;
            }
        }
    }
}
