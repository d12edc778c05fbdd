/*
 * Shared base for the app's Prism view models. It holds bindable state (customer, card,
 * configuration, points, store list and a set of navigation guard flags) and the services each
 * page uses. The constructor that takes the navigation and dialog services fills in resource
 * texts, the app version and the platform. Pages then call helpers to fetch stores, check location
 * and show service replies. Service replies arrive as XML and are turned into model objects by
 * ListBuilder, using element names such as "erro" and "loja". Errors caught inside helpers are
 * queued in ErrorList, and SendListErrors later bundles the queue into one report through
 * AppServices.SendError.
 */
using GarroLor.Classes;
using static GarroLor.Custom.Util;
using GarroLor.Database;
using GarroLor.Interfaces;
using GarroLor.Models;
using static GarroLor.Resources.Resources;
using GarroLor.Services;
using Plugin.Geolocator.Abstractions;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Xamarin.Forms;

namespace GarroLor.ViewModels
{
    /// <summary>
    /// Implements Prism's navigation and destruction hooks as empty virtual methods, so derived
    /// view models override only the ones they need.
    /// </summary>
    public class ViewModelBase : BindableBase, INavigationAware, INavigatedAware, IDestructible
    {
        private string _titulo;
        protected Cliente _cliente;
        protected Cartao _cartao;
        protected Configuracao _configuracao;
        protected PontosCartao _pontos;
        protected StatusRequest _statusRequest;
        protected int _diasUltimosLancamentos;
        protected int _diasPontos;
        /// <summary>
        /// Each instance obtains its own connection from the platform ISQLiteConnection service
        /// when it is created, before either constructor body runs.
        /// </summary>
        protected SQLite.SQLiteConnection _sqlLiteConnection =
            DependencyService.Get<ISQLiteConnection>().GetConnection();
        protected DataAccess _dataAccess = new DataAccess();
        protected AppServices _services = new AppServices();
        protected INavigationService _navigationService { get; private set; }
        protected IPageDialogService _dialogService;
        protected string _loadingMessage = string.Empty;
        protected string _noInternetTitle = string.Empty;
        protected string _noInternetMessage = string.Empty;
        protected string _appVersion = string.Empty;
        protected string _appBuild = string.Empty;
        protected string _currentPlatform = string.Empty;
        /// <summary>
        /// Per-instance queue of caught errors; helpers add to it and SendListErrors sends and then
        /// empties it.
        /// </summary>
        protected IList<MensagemErro> ErrorList = new List<MensagemErro>();
        private ObservableCollection<Loja> _lojasCollection;
        /// <summary>
        /// Guard flags bound by the views, all starting true; code sets one to false while its
        /// navigation runs, as HardCloseApp does for CanNavigateRemoverLogin.
        /// </summary>
        private bool _canNavigateHome = true;
        private bool _canNavigatePaymentCard = true;
        private bool _canNavigateInvoices = true;
        private bool _canNavigateLastEntries = true;
        private bool _canNavigatePoints = true;
        private bool _canNavigateStores = true;
        private bool _canNavigatePayQrCode = true;
        private bool _canNavigatePayBarCode = true;
        private bool _canNavigateFaleConosco = true;
        private bool _canNavigateOtherService = true;
        private bool _canNavigateDetails = true;
        private bool _canNavigateRemoverLogin = true;
        private bool _canNavigateListCardsService = true;
        private bool _sliderEnabled = true;
        private bool _canNavigateBoleto = true;
        private bool _canNavigateCardPage = true;
        private bool _canNavigatePix = true;
        /// <summary>
        /// Static, so this one list is shared by every view model instance for the life of the
        /// process.
        /// </summary>
        protected static IList<string> _outrosServicos = new List<string>();
        /// <summary>
        /// The parameterless constructor leaves the navigation and dialog services and the Cliente,
        /// Cartao, Configuracao and PontosCartao objects null; it only records the platform.
        /// </summary>
        protected ViewModelBase()
        {
            // Only iOS and Android are recognised; on any other platform _currentPlatform stays
            // empty.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    _currentPlatform = Device.iOS;
                    break;
                case Device.Android:
                    _currentPlatform = Device.Android;
                    break;
            }
        }
        protected ViewModelBase(INavigationService navigationService,
                                IPageDialogService dialogService)
        {
            _navigationService = navigationService;
            _dialogService = dialogService;
            // Bindings to members of these objects find an instance instead of null before any
            // data is loaded.
            Cliente = new Cliente();
            Configuracao = new Configuracao();
            Cartao = new Cartao();
            PontosCartao = new PontosCartao();
            // Field initializers run before this body, so these fields are still empty here and
            // the Parametros texts are always taken; the checks would matter only if a field
            // started with another value.
            _loadingMessage = _loadingMessage == string.Empty
                ? Parametros.Loading
                : _loadingMessage;
            _noInternetTitle = _noInternetTitle == string.Empty
                ? Parametros.NoInternetTitle
                : _noInternetTitle;
            _noInternetMessage = _noInternetMessage == string.Empty
                ? Parametros.NoInternetMessage
                : _noInternetMessage;
            // Version and build come from the platform IAppVersion service and are then merged,
            // e.g. version 2.1 and build 45 give "2.1 - 45", while _appBuild keeps the build
            // alone.
            _appVersion = _appVersion?.Length == 0
                ? DependencyService.Get<IAppVersion>().GetVersion()
                : _appVersion;
            _appBuild = _appBuild?.Length == 0
                ? DependencyService.Get<IAppVersion>().GetBuild()
                : _appBuild;
            _appVersion = $"{_appVersion} - {_appBuild}";
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    _currentPlatform = Device.iOS;
                    break;
                case Device.Android:
                    _currentPlatform = Device.Android;
                    break;
            }
        }
        /// <summary>
        /// Raised only by OnNotifyCollectionChanged, separately from the PropertyChanged events
        /// that SetProperty raises.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        /// <summary>
        /// propertyName is not used: every call raises a Reset, which tells listeners to re-read
        /// the whole collection.
        /// </summary>
        protected virtual void OnNotifyCollectionChanged([CallerMemberName] string propertyName = null)
        {
            CollectionChanged?.Invoke(this,
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        /// <summary>
        /// Each property below sets its field through SetProperty, which raises PropertyChanged
        /// only when the new value differs.
        /// </summary>
        public string Titulo
        {
            get => _titulo;
            set => SetProperty(ref _titulo, value);
        }
        public Cliente Cliente
        {
            get => _cliente;
            set => SetProperty(ref _cliente, value);
        }
        public Cartao Cartao
        {
            get => _cartao;
            set => SetProperty(ref _cartao, value);
        }
        public Configuracao Configuracao
        {
            get => _configuracao;
            set => SetProperty(ref _configuracao, value);
        }
        public PontosCartao PontosCartao
        {
            get => _pontos;
            set => SetProperty(ref _pontos, value);
        }
        /// <summary>
        /// Filled by GetLojas from the reply's "erro" element.
        /// </summary>
        public StatusRequest StatusRequest
        {
            get => _statusRequest;
            set => SetProperty(ref _statusRequest, value);
        }
        public bool CanNavigateHome
        {
            get => _canNavigateHome;
            set => SetProperty(ref _canNavigateHome, value);
        }
        public bool CanNavigatePaymentCard
        {
            get => _canNavigatePaymentCard;
            set => SetProperty(ref _canNavigatePaymentCard, value);
        }
        public bool CanNavigateInvoices
        {
            get => _canNavigateInvoices;
            set => SetProperty(ref _canNavigateInvoices, value);
        }
        public bool CanNavigateLastEntries
        {
            get => _canNavigateLastEntries;
            set => SetProperty(ref _canNavigateLastEntries, value);
        }
        public bool CanNavigatePoints
        {
            get => _canNavigatePoints;
            set => SetProperty(ref _canNavigatePoints, value);
        }
        public bool CanNavigateBoleto
        {
            get => _canNavigateBoleto;
            set => SetProperty(ref _canNavigateBoleto, value);
        }
        public bool CanNavigatePix
        {
            get => _canNavigatePix;
            set => SetProperty(ref _canNavigatePix, value);
        }
        public bool CanNavigateStores
        {
            get => _canNavigateStores;
            set => SetProperty(ref _canNavigateStores, value);
        }
        public bool CanNavigatePayQrCode
        {
            get => _canNavigatePayQrCode;
            set => SetProperty(ref _canNavigatePayQrCode, value);
        }
        public bool CanNavigatePayBarCode
        {
            get => _canNavigatePayBarCode;
            set => SetProperty(ref _canNavigatePayBarCode, value);
        }
        public bool CanNavigateFaleConosco
        {
            get => _canNavigateFaleConosco;
            set => SetProperty(ref _canNavigateFaleConosco, value);
        }
        public bool CanNavigateOtherService
        {
            get => _canNavigateOtherService;
            set => SetProperty(ref _canNavigateOtherService, value);
        }
        public bool CanNavigateCardPage
        {
            get => _canNavigateCardPage;
            set => SetProperty(ref _canNavigateCardPage, value);
        }
        public bool CanNavigateDetails
        {
            get => _canNavigateDetails;
            set => SetProperty(ref _canNavigateDetails, value);
        }
        public bool CanNavigateRemoverLogin
        {
            get => _canNavigateRemoverLogin;
            set => SetProperty(ref _canNavigateRemoverLogin, value);
        }
        public bool CanNavigateListCardsService
        {
            get => _canNavigateListCardsService;
            set => SetProperty(ref _canNavigateListCardsService, value);
        }
        public ObservableCollection<Loja> LojasCollection
        {
            get => _lojasCollection;
            set => SetProperty(ref _lojasCollection, value);
        }
        public bool SliderEnabled
        {
            get => _sliderEnabled;
            set => SetProperty(ref _sliderEnabled, value);
        }
        /// <summary>
        /// Holds the last result of ValidateGeoLocation, which resets it to (0, 0) before each
        /// read.
        /// </summary>
        protected Position Position { get; set; }
        public string CurrentPlatform { get; private set; }
        protected async void HardCloseApp()
        {
            var login = _dataAccess.GetLogin();
            var navigationParams = new NavigationParameters()
            {
                { "login", login },
                { "close", true },
                { "hard", true }
            };
            // The guard is off while navigation runs, so anything bound to it is disabled until
            // NavigateAsync finishes.
            CanNavigateRemoverLogin = false;
            await _navigationService.NavigateAsync("app:///NavigationPage/LoginPage", navigationParams);
            CanNavigateRemoverLogin = true;
        }
        /// <summary>
        /// Loads the accredited stores for the given filters and replaces LojasCollection with
        /// them. The flag strings default to "N" and distancia to "0". The service call returns its
        /// XmlDocument directly, so the caller waits until the reply arrives.
        /// </summary>
        protected void GetLojas(string estado,
                                int cidade,
                                string bairro,
                                int atividade,
                                string posicao = "",
                                string distancia = "0",
                                string apenasAutorizadoApp = "N",
                                string apenasCashBack = "N",
                                string apenasDelivery = "N")
        {
            List<Loja> enumerable = new List<Loja>();
            try
            {
                var DocumentElement = _services.GetLojasCredenciadas(estado,
                                                                    cidade,
                                                                    bairro,
                                                                    atividade,
                                                                    posicao,
                                                                    distancia,
                                                                    apenasAutorizadoApp,
                                                                    apenasCashBack,
                                                                    apenasDelivery
                                                                    ).DocumentElement;
                // The status is written by ref straight into _statusRequest, so no PropertyChanged
                // is raised for StatusRequest; each "loja" element becomes a store in enumerable.
                ListBuilder<StatusRequest>.Build(DocumentElement, "erro", ref _statusRequest);
                ListBuilder<Loja>.Build(DocumentElement, "loja", ref enumerable);

                // A new collection is assigned rather than filled, so the view is refreshed once
                // through PropertyChanged.
                LojasCollection = new ObservableCollection<Loja>(enumerable.ToList());
            }
            catch (Exception ex)
            {
                // The error is queued for SendListErrors and then rethrown, so the caller must
                // still handle it.
                ErrorList.Add(MensagemErro.MensagemErrorFactory.NovaMensagemError("Onde Comprar - Lista ("
                                                                     + CurrentPlatform
                                                                     + ")", "ProcessarXMLLojas",
                                                                      $"{_appVersion} - {_currentPlatform}",
                                                                      ex));
                throw ex;
            }
        }
        /// <summary>
        /// Reports one exception at once, sending only its type name and message. A reply whose
        /// status is not "OK", or any exception while sending, ends in a red toast; nothing is
        /// thrown to the caller.
        /// </summary>
        protected void SendError(string page, string method, string version, Exception exception)
        {
            try
            {
                RetornoEnvio retorno = new RetornoEnvio();
                var DocumentElement = _services.SendError(exception.GetType().Name,
                                                         exception.Message,
                                                         page,
                                                         method,
                                                         version).DocumentElement;
                ListBuilder<RetornoEnvio>.Build(DocumentElement, "erro", ref retorno);
                if (retorno.Status.Mensagem != "OK")
                {
                    Commom.RedToast("Não foi possível registrar ocorrência de erro interno.");
                }
            }
            catch (Exception)
            {
                Commom.RedToast("Erro no registro de ocorrência de erro interno.");
            }
        }
        /// <summary>
        /// Works like SendError but sends a full text report: version, page, method, platform,
        /// message, inner exception and stack trace, between separator lines.
        /// </summary>
        protected void SendErrorCompleted(string page, string method, string version, Exception exception)
        {
            try
            {
                StringBuilder stErro = new StringBuilder();
                XmlCDataSection stackTraceXml = null;
                XmlDocument doc = new XmlDocument();
                RetornoEnvio retorno = new RetornoEnvio();

                // AppendLine already adds a line break, so each appended "\r\n" leaves a blank
                // line between entries.
                stErro.AppendLine("==========================================================\r\n");
                stErro.AppendLine("- Versão............ - " + version + "\r\n");
                stErro.AppendLine("- Pagina............ - " + page + "\r\n");
                stErro.AppendLine("- Metodo............ - " + method + "\r\n");
                stErro.AppendLine("- Plataforma........ - " + _currentPlatform + "\r\n");

                stErro.AppendLine("- Mensagem de Erro.. - " + exception.Message + "\r\n");

                if (exception.InnerException != null)
                {
                    stErro.AppendLine("- InnerException - " + exception.InnerException.ToString() + "\r\n");
                }
                if (exception.StackTrace != null)
                {
                    // The stack trace is wrapped in a CDATA section, so characters such as < and &
                    // are marked as character data; OuterXml yields the text enclosed in <![CDATA[
                    // and ]]>.
                    stackTraceXml = doc.CreateCDataSection(exception.StackTrace);
                    stErro.AppendLine("- StackTrace - " + (stackTraceXml.OuterXml) + "\r\n");
                }
                stErro.AppendLine("==========================================================\r\n");
                stErro.AppendLine("");
                var DocumentElement = _services.SendError(exception.GetType().Name,
                                                         stErro.ToString(),
                                                         page,
                                                         method,
                                                         version).DocumentElement;

                ListBuilder<RetornoEnvio>.Build(DocumentElement, "erro", ref retorno);

                if (retorno.Status.Mensagem != "OK")
                {
                    Commom.RedToast("Não foi possível registrar ocorrência de erro interno.");
                }
            }
            catch (Exception)
            {
                Commom.RedToast("Erro no registro de ocorrência de erro interno.");
            }
        }
        /// <summary>
        /// Sends all queued errors as one report and then empties ErrorList. The report holds one
        /// block per error, and the type argument lists each exception type name on its own line.
        /// Page, method and version come from the last entry, e.g. errors from page A and then page
        /// B are sent under B.
        /// </summary>
        protected void SendListErrors()
        {
            try
            {
                RetornoEnvio retorno = new RetornoEnvio();
                StringBuilder stErro = new StringBuilder();
                XmlElement DocumentElement = null;
                XmlCDataSection stackTraceXml = null;
                XmlDocument doc = new XmlDocument();
                string page = string.Empty;
                string method = string.Empty;
                string version = string.Empty;
                StringBuilder stErroType = new StringBuilder();

                foreach (MensagemErro ErrorOb in ErrorList)
                {
                    stErro.AppendLine("==========================================================\r\n");
                    // The word "Versão" is removed from the stored version text in each block.
                    stErro.AppendLine("- Versão - " + ErrorOb.MyAppVersion.Replace("Versão", "") + "\r\n");
                    stErro.AppendLine("- Pagina - " + ErrorOb.MyPage + "\r\n");
                    stErro.AppendLine("- Metodo - " + ErrorOb.MyMethod + "\r\n");
                    stErro.AppendLine("- Mensagem de Erro - " + ErrorOb.MyException.Message + "\r\n");
                    if (ErrorOb.MyException.InnerException != null)
                    {
                        stErro.AppendLine("- InnerException - " + ErrorOb.MyException.InnerException.ToString() + "\r\n");
                    }
                    if (ErrorOb.MyException.StackTrace != null)
                    {
                        stackTraceXml = doc.CreateCDataSection(ErrorOb.MyException.StackTrace);
                        stErro.AppendLine("- StackTrace - " + (stackTraceXml.OuterXml) + "\r\n");
                    }
                    stErro.AppendLine("==========================================================\r\n");
                    stErro.AppendLine("");
                    stErroType.AppendLine(ErrorOb.MyException.GetType().Name + " ");
                    page = ErrorOb.MyPage;
                    method = ErrorOb.MyMethod;
                    version = ErrorOb.MyAppVersion;

                }
                // The service is called only when something is queued.
                if (ErrorList.Count > 0)
                {
                    DocumentElement = _services.SendError(stErroType.ToString(),
                                                            stErro.ToString(),
                                                            page,
                                                            method,
                                                            version).DocumentElement;
                }

                ListBuilder<RetornoEnvio>.Build(DocumentElement, "erro", ref retorno);

                if (retorno.Status.Mensagem != "OK")
                {
                    Commom.RedToast(retorno.Status.Mensagem, "Não foi possível registrar ocorrência de erro interno.", 2);
                }
                // The list is cleared only once parsing and the status check finish; if anything
                // throws first, the catch leaves the errors queued for a later call.
                ErrorList.Clear();
            }
            catch (Exception)
            {
                Commom.RedToast("Erro no registro de ocorrência de erro interno.");
            }
        }
        /// <summary>
        /// Shows the outcome of a service reply: a red toast for a missing element or a status
        /// other than "OK", otherwise an alert titled tituloAlerta.
        /// </summary>
        protected void TratarRetorno(XmlElement element, string tituloAlerta, string mensagemSucesso = "", string mensagemErro = "")
        {
            RetornoEnvio retorno = new RetornoEnvio();

            if (element != null)
            {
                ListBuilder<RetornoEnvio>.Build(element, "erro", ref retorno);

                if (retorno.Status.Mensagem != "OK")
                {
                    // A reply that is not OK shows the server's own message when it has one, and
                    // mensagemErro otherwise.
                    var mensagem = retorno.Status.Mensagem.Length > 0
                        ? retorno.Status.Mensagem
                        : mensagemErro;
                    Commom.RedToast(mensagem);
                    return;
                }
                // Here Mensagem equals "OK", whose length of 2 is not greater than 2, so the alert
                // always shows mensagemSucesso.
                var mensag = retorno.Status.Mensagem.Length > 2
                    ? retorno.Status.Mensagem
                    : mensagemSucesso;
                Commom.Alert(tituloAlerta, mensag, _dialogService);
                return;
            }
            // No reply element was received at all.
            Commom.RedToast(mensagemErro);
        }
        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }
        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }
        public virtual void OnNavigatingTo(INavigationParameters parameters)
        {
        }
        public virtual void Destroy()
        {
        }
        /// <summary>
        /// Checks the location permission and asks the user only when it is not already granted.
        /// Returns true only for Granted; a denial, any other status or an exception (which is
        /// queued in ErrorList) gives false.
        /// </summary>
        public async Task<bool> ValidarPermissao()
        {
            bool isPermited = false;
            try
            {
                Plugin.Permissions.Abstractions.PermissionStatus status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.LocationPermission>();
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    status = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.LocationPermission>();
                }
                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    isPermited = true;
                }
                else if (status != Plugin.Permissions.Abstractions.PermissionStatus.Unknown)
                {
                    isPermited = false;
                }
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErro.MensagemErrorFactory.NovaMensagemError("ViewModelBase", "ValidarPermissao", _appVersion + " - " + _currentPlatform, ex));
            }
            return isPermited;
        }
        /// <summary>
        /// Tries to read the device position into Position. Returns an empty string on success, or
        /// a Portuguese message saying why location is unavailable. SliderEnabled is turned off for
        /// an unsupported device, for a GPS that is unavailable or off, and for a failed read.
        /// </summary>
        public async Task<string> ValidateGeoLocation()
        {
            Position = new Plugin.Geolocator.Abstractions.Position(0, 0);
            string mensagem = string.Empty;

            if (!Plugin.Geolocator.CrossGeolocator.IsSupported)
            {
                mensagem = "O seu aparelho não suporta o recurso de localização (GPS). " +
                            "Sem ele, não será possível localizar os estabelecimentos perto de você.";

                SliderEnabled = false;
            }
            else
            {
                if (Plugin.Geolocator.CrossGeolocator.Current.IsGeolocationAvailable
                    && Plugin.Geolocator.CrossGeolocator.Current.IsGeolocationEnabled)
                {
                    try
                    {
                        using (Acr.UserDialogs.UserDialogs.Instance.Loading(_loadingMessage))
                        {
                            var cts = new CancellationTokenSource(10000);
                            // The read gets a 5-second timeout and a token that cancels after
                            // 10,000 ms; the loading dialog closes when the using block ends,
                            // before the result is checked.
                            Position = await Plugin.Geolocator
                                .CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(5), cts.Token, false);
                        }
                        // A position of exactly 0,0 leaves SliderEnabled unchanged and still
                        // returns an empty message.
                        if (Position != null && Position.Latitude != 0 && Position.Longitude != 0)
                        {
                            SliderEnabled = true;
                        }
                    }
                    catch (Exception)
                    {
                        // Timeouts, cancellation and any other read failure all end here.
                        mensagem = "Não foi possível obter a sua localização (GPS). " +
                                    "Sem ele, não será possível localizar os estabelecimentos perto de você.";

                        SliderEnabled = false;
                    }
                }
                else
                {
                    mensagem = "O seu serviço de localização (GPS) está desligado. " +
                                "Sem ele, não será possível localizar os estabelecimentos perto de você.";

                    SliderEnabled = false;
                }
            }
            return mensagem;
        }
        /**
         * Método genérico que serializa o objeto para um documento XML
         */
        public XmlDocument SerializeToXmlDoc<T>(List<T> list)
        {
            // DataContractSerializer writes the List<T> as XML into memory, so T must be a type
            // the data contract serializer can handle.
            var dataContractSerializer = new System.Runtime.Serialization.DataContractSerializer(typeof(List<T>));
            var memoryStream = new System.IO.MemoryStream();

            dataContractSerializer.WriteObject(memoryStream, list);
            // Rewinding is needed because WriteObject leaves the stream at its end and Load reads
            // from the current position; without it Load would find no content.
            memoryStream.Position = 0;

            var doc = new XmlDocument();

            doc.Load(memoryStream);
            return doc;
        }
    }
}
