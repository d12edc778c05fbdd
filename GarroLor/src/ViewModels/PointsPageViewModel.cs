/*
 * Shows the customer's loyalty points. Each navigation copies the available points, the points
 * about to expire and the expiry date from Acesso.Cliente.Conta into bound properties, then calls
 * ObterPontos. Tab activation goes through IsActive and OnActiveTabChangedAsync, which may call
 * OnNavigatedTo. ObterPontos runs ProcessarXML on a worker thread; that method rebuilds
 * PontosCartao from the service XML, and the result then fills PontosCollection and TotalPontos
 * and is reported with a toast. Once PontosCollection is filled, later activations refresh only
 * the copied account values.
 */
using GarroLor.Classes;
using static GarroLor.Custom.Util;
using GarroLor.Models;
using static GarroLor.Models.MensagemErro;
using GarroLor.Resources;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace GarroLor.ViewModels
{
    public class PointsPageViewModel : ViewModelBase, Prism.IActiveAware
    {
        private bool _frameIsVisible;
        private string _totalPontos;
        private ObservableCollection<Ponto> _pontosCollection;
        private bool _isActive;
        private string _pontosDisponiveis;
        private string _pontosAExpirar;
        private string _dataExpiracao;

        /// <summary>
        /// The accessors are empty, so handlers attached to IsActiveChanged are discarded and never
        /// invoked.
        /// </summary>
        public event EventHandler IsActiveChanged { add { } remove { } }

        public bool FrameIsVisible
        {
            get { return this._frameIsVisible; }
            set { this.SetProperty(ref this._frameIsVisible, value); }
        }

        public string TotalPontos
        {
            get { return this._totalPontos; }
            set { this.SetProperty(ref this._totalPontos, value); }
        }

        public string PontosDisponiveis
        {
            get { return this._pontosDisponiveis; }
            set { this.SetProperty(ref this._pontosDisponiveis, value); }
        }

        public string PontosAExpirar
        {
            get { return this._pontosAExpirar; }
            set { this.SetProperty(ref this._pontosAExpirar, value); }
        }

        public string DataExpiracao
        {
            get { return this._dataExpiracao; }
            set { this.SetProperty(ref this._dataExpiracao, value); }
        }

        public ObservableCollection<Ponto> PontosCollection
        {
            get { return this._pontosCollection; }
            set { this.SetProperty(ref this._pontosCollection, value); }
        }

        /// <summary>
        /// The setter bypasses SetProperty, so no change notification is raised, and each
        /// assignment of true runs the reload check.
        /// </summary>
        public bool IsActive
        {
            get { return this._isActive; }
            set {
                _isActive = value;
                if (_isActive)
                {
                    OnActiveTabChangedAsync();
                }
            }
        }

        public PointsPageViewModel(
                INavigationService navigationService,
                IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Titulo = "Pontos";
        }

        /// <summary>
        /// Runs synchronously. A page marker containing any of the five substrings, such as
        /// "points_menu", skips the reload; "points" contains none of them and triggers it.
        /// </summary>
        public void OnActiveTabChangedAsync()
        {
            var paginaAtual = _dataAccess.GetCurrentPage();
            if (!paginaAtual.Contains("paymentcard_menu") && !paginaAtual.Contains("invoices_menu")
                && !paginaAtual.Contains("lastentries_menu") && !paginaAtual.Contains("points_menu")
                && !paginaAtual.Contains("greeting"))
            {
                OnNavigatedTo(null);
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Stores the marker that OnActiveTabChangedAsync tests when the tab is activated
            // again.
            _dataAccess.SetCurrentPage("points");
            Cliente = Acesso.Cliente;
            Configuracao = Acesso.Configuracao;

            // These three account values are copied on every navigation, even when the point list
            // below is not fetched again.
            PontosDisponiveis = Acesso.Cliente.Conta.PontosDisponiveis;

            PontosAExpirar = Acesso.Cliente.Conta.PontosAExpirar;

            DataExpiracao = Acesso.Cliente.Conta.DataExpiracao;

            ObterPontos();
        }

        /// <summary>
        /// async void: callers do not wait, and every failure is handled inside this method.
        /// </summary>
        private async void ObterPontos()
        {
            if (Commom.DoIHaveConnection())
            {
                try
                {
                    // The collection stays null after an empty result or a non-zero status, so the
                    // next activation fetches again.
                    if (PontosCollection == null)
                    {
                        using (Acr.UserDialogs.UserDialogs.Instance.Loading(_loadingMessage)) {
                            try
                            {
                                // A failure in ProcessarXML is rethrown by the continuation as an
                                // AggregateException. Awaiting the continuation surfaces that
                                // AggregateException to the outer handler.
                                await Task.Run(() => ProcessarXML()).ContinueWith(t =>
                                {
                                    if (t.IsFaulted)
                                    {
                                        throw t.Exception;
                                    }
                                });
                            }
                            catch (AggregateException aex)
                            {
                                throw aex;
                            }
                        }

                        if (PontosCartao.Pontos != null && PontosCartao.Pontos.Count > 0)
                        {
                            // A status code of "0" is the only success case. Any other code leaves
                            // TotalPontos unchanged and shows the service message in a red toast.
                            if (PontosCartao.Status.Codigo == "0")
                            {
                                PontosCollection = new ObservableCollection<Ponto>(PontosCartao.Pontos.ToList());                             
                                FrameIsVisible = true;
                                // The caption uses the configured day count; for example, a
                                // QtdeDiasPontos of 90 gives "Pontos dos últimos 90 dias".
                                TotalPontos = "Pontos dos últimos " + Configuracao.QtdeDiasPontos + " dias";
                                Commom.GreenToast(PontosCartao.Status.Mensagem, "Pontos recuperados com sucesso.", 2);
                            }
                            else
                            {
                                Commom.RedToast(PontosCartao.Status.Mensagem, "Não foi possível recuperar os pontos.", 2);
                            }
                        }
                        else
                        {
                            // An empty or null point list still sets the caption, so the header
                            // appears even when no entries exist.
                            TotalPontos = "Pontos dos últimos " + Configuracao.QtdeDiasPontos + " dias";
                            Commom.OrangeToast(PontosCartao.Status.Mensagem, "Não foram encontrados pontos.", 2);
                        }
                    }
                }
                catch (AggregateException aex)
                {
                    Commom.RedToast("Não foi possível recuperar os pontos.");
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError(
                        "Pontos", "ObterPontos", _appVersion + " - " + _currentPlatform, aex));
                    SendListErrors();
                }
                catch (Exception ex)
                {
                    Commom.RedToast("Erro ao obter os pontos.");
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError(
                        "Pontos", "ObterPontos", _appVersion + " - " + _currentPlatform, ex));
                    SendListErrors();
                }
            }
            else
            {
                // Without a connection the method only alerts; the account values copied in
                // OnNavigatedTo stay visible.
                Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
            }
        }

        /// <summary>
        /// Runs on a worker thread. The service call is synchronous; the status comes from the root
        /// element and the entries from the "lancto" children.
        /// </summary>
        private void ProcessarXML()
        {
            var results = new List<Ponto>();

            try
            {
                XmlElement documentXML = _services.GetPontos().DocumentElement;
                PontosCartao = new PontosCartao(documentXML);
                ListBuilder<Ponto>.Build(documentXML, "lancto", ref results);
                // Requires the PontosCartao constructor to leave Pontos non-null.
                PontosCartao.Pontos.AddRange(results);
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError(
                    "Pontos", "ProcessarXML", _appVersion + " - " + _currentPlatform, ex));

                // Rethrows so that the task faults and ObterPontos reports the failure.
                throw ex;
            }
        }
    }
}
