/*
 * Loads the card's recent entries for a tab page and shows a daily spending average. Activating
 * the tab or navigating to it records the current page key, copies the client and configuration
 * from Acesso, and starts the load. The load fetches an XML document on a background thread and
 * parses it into UltimosLancamentosCartao plus its entry list. The view model then fills the bound
 * collection, the frame visibility and the summary text from that result. Every failure shows a
 * toast, adds an entry to ErrorList and calls SendListErrors.
 */
using Acr.UserDialogs;
using GarroLor.Classes;
using static GarroLor.Custom.Util;
using GarroLor.Models;
using static GarroLor.Models.MensagemErro;
using GarroLor.Services;
using Prism;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GarroLor.ViewModels
{
    public class LastEntriesPageViewModel : ViewModelBase, IActiveAware
    {
        bool _frameIsVisible;
        string _totalLancamentos;
        UltimosLancamentosCartao _ultimosLancamentosCartao;
        ObservableCollection<UltimoLancamento> _ultimosLancamentosCollection;
        bool _isActive;

        /// <summary>
        /// Both accessors are empty, so attached handlers are dropped and the event is never
        /// raised.
        /// </summary>
        public event EventHandler IsActiveChanged
        {
            add { }
            remove { }
        }

        public UltimosLancamentosCartao UltimosLancamentosCartao
        {
            get => _ultimosLancamentosCartao;
            set => SetProperty(ref _ultimosLancamentosCartao, value);
        }

        public bool FrameIsVisible
        {
            get => _frameIsVisible;
            set => SetProperty(ref _frameIsVisible, value);
        }

        public string TotalLancamentos
        {
            get => _totalLancamentos;
            set => SetProperty(ref _totalLancamentos, value);
        }

        public ObservableCollection<UltimoLancamento> UltimosLancamentosCollection
        {
            get => _ultimosLancamentosCollection;
            set => SetProperty(ref _ultimosLancamentosCollection, value);
        }

        /// <summary>
        /// Only a change to true triggers a reload check; setting false just stores the flag.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                if (_isActive == true)
                {
                    OnActiveTabChangedAsync();
                }
            }
        }

        public LastEntriesPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Titulo = "Lançamentos";
        }

        /// <summary>
        /// Reloads only when the stored page key contains none of the five menu or greeting names.
        /// For example, after OnNavigatedTo stores "lastentries", none of the names match, so the
        /// next activation calls OnNavigatedTo again. That call fetches nothing new once the
        /// collection has been filled.
        /// </summary>
        public void OnActiveTabChangedAsync()
        {
            var _currentPage = _dataAccess.GetCurrentPage();

            if (_currentPage.Contains("paymentcard_menu") == false && 
                _currentPage.Contains("invoices_menu") == false && 
                _currentPage.Contains("lastentries_menu") == false && 
                _currentPage.Contains("points_menu") == false && 
                _currentPage.Contains("greeting") == false)
            {
                OnNavigatedTo(null);
            }
        }

        /// <summary>
        /// Parameters are ignored, which is why OnActiveTabChangedAsync can pass null.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("lastentries");
            Cliente = Acesso.Cliente;
            Configuracao = Acesso.Configuracao;
            ObterUltimosLancamentos();
        }

        /// <summary>
        /// Runs as a fire-and-forget async void, so callers do not wait for it. Its exceptions are
        /// caught inside and reported, not passed back to the caller.
        /// </summary>
        async void ObterUltimosLancamentos()
        {
            if (Commom.DoIHaveConnection())
            {
                try
                {
                    // Data is fetched only while the collection is null. After a successful load,
                    // later calls do nothing. After an empty or non-zero-status result, the
                    // collection is still null, so the next call fetches again.
                    if (UltimosLancamentosCollection == null)
                    {
                        using (UserDialogs.Instance.Loading(_loadingMessage))
                        {
                            try
                            {
                                // ProcessarXML runs off the UI thread while the loading dialog is
                                // shown. The continuation rethrows the task's AggregateException,
                                // so after the await the outer catch receives an
                                // AggregateException and shows its specific toast.
                                await System.Threading.Tasks.Task.Run(() =>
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

                        #region Verificar se existe lancamentos	

                        // Reached only after ProcessarXML succeeded, because any exception leaves
                        // the block before this point. If the entry list is null or empty, nothing
                        // is shown and no toast appears.
                        if (UltimosLancamentosCartao.Lancamentos != null && UltimosLancamentosCartao.Lancamentos.Count > 0)
                        {
                            // Status code "0" is the only case that fills the collection and makes
                            // the frame visible.
                            if (UltimosLancamentosCartao.Status.Codigo == "0")
                            {
                                // adiciona os lancamentos
                                UltimosLancamentosCollection = new ObservableCollection<UltimoLancamento>(UltimosLancamentosCartao.Lancamentos.ToList());

                                // libera visualizacao dos componentes
                                FrameIsVisible = true;

                                // define o total de lancamentos
                                if (UltimosLancamentosCollection != null)
                                {
                                    //total de lancamentos
                                    var compras = UltimosLancamentosCollection.Where(x => x.Descricao.Contains("Compra"));

                                    // Only entries whose description contains "Compra" count
                                    // toward the average. If there are none, the summary text is
                                    // left unchanged, but the success toast still appears.
                                    if (compras.Any())
                                    {
                                        var totalCompras = compras.Sum(x =>
                                        {
                                            decimal value;
                                            // The "R$" prefix is stripped and the rest is parsed
                                            // with the current culture. For example, "R$ 10,50"
                                            // becomes "10,50", which a culture using a comma as
                                            // the decimal separator reads as 10.50. Values that do
                                            // not parse add 0 instead of failing the sum.
                                            if (decimal.TryParse(x.Valor.Replace("R$", "").Trim(), out value))
                                                return value;
                                            else
                                                return 0;
                                        });


                                        //total de dias
                                        decimal dias;
                                        // Dividing requires a positive, parseable day count. For
                                        // example, purchases totalling 300 over "30" days give 10,
                                        // which is formatted as currency in the current culture.
                                        // An invalid or zero count leaves the text unchanged.
                                        if (decimal.TryParse(Configuracao.QtdeDiasLancamentos, out dias) && dias > 0)
                                        {
                                            //consumo medio
                                            var media = totalCompras / dias;
                                            var mediaFormatada = media.ToString("C");

                                            TotalLancamentos = "Últimos " + Configuracao.QtdeDiasLancamentos + " dias - Média Consumo Diário: " + mediaFormatada;
                                        }
                                    }

                                    // toast de sucesso
                                    Commom.GreenToast(UltimosLancamentosCartao.Status.Mensagem, "Lançamentos recuperados com sucesso.", 2);
                                }
                                else
                                {
                                    TotalLancamentos = "Últimos " + Configuracao.QtdeDiasLancamentos + " dias";

                                    //sem dados para exibir
                                    Commom.RedToast(UltimosLancamentosCartao.Status.Mensagem, "Não foi possível recuperar os últimos lançamentos.", 2);
                                }
                            }
                            else
                            {
                                // A non-zero status code keeps the frame hidden and the collection
                                // null, so the data is fetched again on the next activation.
                                TotalLancamentos = "Lançamentos dos últimos " + Configuracao.QtdeDiasLancamentos + " dias";

                                //erro - atencao
                                Commom.OrangeToast(UltimosLancamentosCartao.Status.Mensagem, "Não foram encontrados lançamentos.", 2);
                            }
                        }

                        #endregion
                    }
                }
                catch (AggregateException ex)
                {
                    // toast de erro
                    Commom.RedToast("Não foi possível recuperar os últimos lançamentos.");

                    // The error is recorded and then sent immediately through SendListErrors.
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Últimos Lançamentos", "ObterUltimosLancamentos", $"{_appVersion} - {_currentPlatform}", ex));

                    SendListErrors();
                }
                catch (Exception ex)
                {
                    // toast de erro
                    Commom.RedToast("Erro ao obter os últimos lançamentos.");

                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Últimos Lançamentos", "ObterUltimosLancamentos", $"{_appVersion} - {_currentPlatform}", ex));
                    
                    SendListErrors();
                }
            }
            else
            {
                // With no connection, nothing is fetched and the existing state is kept.
                Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
            }
        }

        /// <summary>
        /// Builds the result in two steps. First the card object is built from the document root.
        /// Then every "lancto" element is parsed into entries and appended to its Lancamentos list.
        /// A failure is added to ErrorList here and rethrown, so the caller's catch adds a second
        /// entry before sending.
        /// </summary>
        private void ProcessarXML()
        {
            var lancamentos = new List<UltimoLancamento>();

            try
            {
                var xmlResult = _services.GetUltimosLancamentos().DocumentElement;

                UltimosLancamentosCartao = new UltimosLancamentosCartao(xmlResult);
                ListBuilder<UltimoLancamento>.Build(xmlResult, "lancto", ref lancamentos);
                UltimosLancamentosCartao.Lancamentos.AddRange(lancamentos);
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Últimos Lançamentos", "ProcessarXML", $"{_appVersion} - {_currentPlatform}", ex));
                throw ex;
            }
        }
    }
}
