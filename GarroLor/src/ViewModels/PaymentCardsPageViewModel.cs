/*
 * Loads the customer's payment booklets (Carne) from a web service as XML and shows them in a
 * tappable list. Activating the tab sets IsActive, which calls OnActiveTabChangedAsync, which may
 * call OnNavigatedTo, which calls ObterCarnes. ObterCarnes runs ProcessarXML on a worker thread;
 * that method replaces ParcelasCarne and fills its Carnes list, and the result is then copied into
 * CarnesCollection and reported with a toast. Once CarnesCollection has been filled, later
 * activations skip the fetch. A tap records the chosen booklet in ParcelasCarne and Acesso, then
 * navigates to "PaymentCardPage" with it.
 */
using GarroLor.Classes;
using static GarroLor.Custom.Util;
using GarroLor.Models;
using static GarroLor.Models.MensagemErro;
using GarroLor.Resources;
using Prism.Navigation;
using Prism.Services;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Xamarin.Forms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace GarroLor.ViewModels
{
    public class PaymentCardsPageViewModel : ViewModelBase, Prism.IActiveAware
    {
        /// <summary>
        /// Replaced by ProcessarXML on each fetch; it holds the service status, the booklet list
        /// and, after a tap, the booklet being viewed.
        /// </summary>
        private ParcelasCarne _parcelasCarne;
        private ObservableCollection<Carne> _carnesCollection;
        private bool _frameIsVisible;
        private bool _isActive;

        /// <summary>
        /// The accessors are empty, so handlers attached to IsActiveChanged are discarded and never
        /// invoked.
        /// </summary>
        public event EventHandler IsActiveChanged { add { } remove { } }

        private Command<ItemTappedEventArgs> itemTappedCommand;
        public Command<ItemTappedEventArgs> ItemTappedCommand
        {
            get { return this.itemTappedCommand; }
            protected set { itemTappedCommand = value; }
        }

        public ParcelasCarne ParcelasCarne
        {
            get { return this._parcelasCarne; }
            set { this.SetProperty(ref this._parcelasCarne, value); }
        }

        public ObservableCollection<Carne> CarnesCollection
        {
            get { return this._carnesCollection; }
            set { this.SetProperty(ref this._carnesCollection, value); }
        }

        public bool FrameIsVisible
        {
            get { return this._frameIsVisible; }
            set { this.SetProperty(ref this._frameIsVisible, value); }
        }

        /// <summary>
        /// The setter bypasses SetProperty, so no change notification is raised, and every
        /// assignment of true runs the reload check, even when the tab was already active.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                if (_isActive)
                {
                    OnActiveTabChangedAsync();
                }
            }
        }

        public PaymentCardsPageViewModel(
                INavigationService navigationService,
                IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Titulo = "Carnês";
            this.ItemTappedCommand = new Command<ItemTappedEventArgs>(OnItemTapped);
        }

        /// <summary>
        /// The argument arrives as object and is cast to Syncfusion's ItemTappedEventArgs; taps
        /// whose ItemData is not a Carne do nothing.
        /// </summary>
        private async void OnItemTapped(object obj)
        {
            var item = (obj as ItemTappedEventArgs).ItemData as Carne;
            if (item != null)
            {
                ParcelasCarne.CarneVisualizado = item;
                // Publishes the container, with its viewed booklet set, through Acesso before
                // navigating.
                Acesso.ParcelasCarne = _parcelasCarne;

                var parameters = new NavigationParameters
                {
                    { "paymentcard", item }
                };

                await _navigationService.NavigateAsync("PaymentCardPage", parameters);
            }
        }

        /// <summary>
        /// Runs synchronously. It reloads only when the stored page marker contains none of the
        /// five substrings: a marker of "invoices_menu" skips the reload, while "paymentcards"
        /// triggers it.
        /// </summary>
        public void OnActiveTabChangedAsync()
        {
            var paginaAtual = _dataAccess.GetCurrentPage();
            if (!paginaAtual.Contains("paymentcard_menu") && !paginaAtual.Contains("invoices_menu")
                && !paginaAtual.Contains("lastentries_menu") && !paginaAtual.Contains("points_menu")
                && !paginaAtual.Contains("greeting"))
            {
                // Passes null because OnNavigatedTo does not read its parameters.
                OnNavigatedTo(null);
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // This marker is the value OnActiveTabChangedAsync tests later. It contains none of
            // the excluded substrings, so reactivating this tab calls OnNavigatedTo again.
            _dataAccess.SetCurrentPage("paymentcards");
            Cliente = Acesso.Cliente;
            Configuracao = Acesso.Configuracao;
            ObterCarnes();
        }

        /// <summary>
        /// async void: the caller does not wait, and every failure has to be handled inside this
        /// method.
        /// </summary>
        private async void ObterCarnes()
        {
            if (Commom.DoIHaveConnection())
            {
                try
                {
                    // A null collection means nothing has been shown yet. An empty result or a
                    // non-zero status leaves it null, so the next activation fetches again.
                    if (CarnesCollection == null)
                    {
                        // The loading dialog stays up until the background work finishes or
                        // throws, because it is closed when the using block ends.
                        using (Acr.UserDialogs.UserDialogs.Instance.Loading(_loadingMessage)) {
                            try
                            {
                                // If ProcessarXML throws, the continuation rethrows t.Exception,
                                // which is an AggregateException. Awaiting the continuation then
                                // surfaces that AggregateException, which the outer
                                // AggregateException handler catches.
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

                        // Both branches read ParcelasCarne.Status, so ProcessarXML must have
                        // produced a status even when no "carne" elements exist.
                        if (ParcelasCarne.Carnes != null && ParcelasCarne.Carnes.Count > 0)
                        {
                            // A status code of "0" is the only success case. Any other code keeps
                            // the list hidden and shows the service message in a red toast.
                            if (ParcelasCarne.Status.Codigo == "0")
                            {
                                CarnesCollection = new ObservableCollection<Carne>(ParcelasCarne.Carnes.ToList());
                                // Attaches the customer loaded in OnNavigatedTo to the container
                                // that the detail page receives through Acesso.
                                ParcelasCarne.Cliente = Cliente;
                                FrameIsVisible = true;
                                Commom.GreenToast(ParcelasCarne.Status.Mensagem, "Carnês recuperados com sucesso.", 2);
                            }
                            else
                            {
                                Commom.RedToast(ParcelasCarne.Status.Mensagem, "Não foi possível recuperar os carnês.", 0);
                            }
                        }
                        else
                        {
                            Commom.OrangeToast(ParcelasCarne.Status.Mensagem, "Não foram encontrados carnês.", 0);
                        }
                    }
                }
                catch (AggregateException aex)
                {
                    Commom.RedToast("Não foi possível recuperar os carnês.");
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError(
                        "Carnês", "ObterCarnes", _appVersion + " - " + _currentPlatform, aex));
                    SendListErrors();
                }
                catch (Exception ex)
                {
                    Commom.RedToast("Erro ao obter os carnês.");
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError(
                        "Carnês", "ObterCarnes", _appVersion + " - " + _currentPlatform, ex));
                    SendListErrors();
                }
            }
            else
            {
                // Without a connection the method only shows an alert, so the collection stays
                // null and the next activation tries again.
                Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
            }
        }

        /// <summary>
        /// Runs on a worker thread through Task.Run. The service call is synchronous, and
        /// ParcelasCarne is built from the root element before the "carne" children are appended to
        /// its Carnes list.
        /// </summary>
        private void ProcessarXML()
        {
            List<Carne> results = new List<Carne>();

            try
            {
                XmlElement documentXML = _services.GetCarnes().DocumentElement;
                ParcelasCarne = new ParcelasCarne(documentXML);
                ListBuilder<Carne>.Build(documentXML, "carne", ref results);
                // Requires the ParcelasCarne constructor to leave Carnes non-null.
                ParcelasCarne.Carnes.AddRange(results);
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError(
                    "Carnês", "ProcessarXML", _appVersion + " - " + _currentPlatform, ex));

                // Rethrows so that the task faults and ObterCarnes reports the failure to the
                // user.
                throw ex;
            }
        }
    }
}
