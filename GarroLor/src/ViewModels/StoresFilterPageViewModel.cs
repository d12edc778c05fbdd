/*
 * Backs a store search filter screen with cascading pickers for state, city, neighbourhood and
 * activity, plus a radius slider and cashback and delivery switches. Picking a state reloads the
 * cities and activities and clears everything below it. Picking a city reloads its neighbourhoods
 * and activities, and picking a neighbourhood reloads the activities again. Each list is built on
 * a background thread by parsing an XML document from _services into a private List field, headed
 * by an "all" entry, and is then copied into the ObservableCollection the picker binds to. On
 * navigation the filter is rebuilt unless the recorded current page is the store list, and the
 * search command fills unset selections with blank placeholders before navigating to StoresPage
 * with every criterion as a parameter.
 */
using GarroLor.Classes;
using GarroLor.Models;
using static GarroLor.Models.Acesso;
using static GarroLor.Models.MensagemErro;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using static GarroLor.Custom.Util.ListBuilder<GarroLor.Models.RamoAtividade>;
using static GarroLor.Custom.Util.ListBuilder<GarroLor.Models.Estado>;
using static GarroLor.Custom.Util.ListBuilder<GarroLor.Models.Bairro>;
using static GarroLor.Custom.Util.ListBuilder<GarroLor.Models.Cidade>;

namespace GarroLor.ViewModels
{
    public class StoresFilterPageViewModel : ViewModelBase
    {
        #region -->> Attributes <<--
        /// <summary>
        /// Working lists that the ProcessarXML methods refill on a background thread. Each load
        /// replaces the list and then copies it into the matching bound collection.
        /// </summary>
        private List<Estado> _estados;
        private List<Cidade> _cidades;
        private List<Bairro> _bairros;
        private List<RamoAtividade> _atividades;
        /// <summary>
        /// Radius chosen on the slider; Pesquisar sends it unchanged as the "raio" parameter.
        /// </summary>
        private double _sliderValue;
        private bool _sliderValueOverZero;
        /// <summary>
        /// Starts true so the search command is enabled from the start. Pesquisar clears it while
        /// navigating.
        /// </summary>
        private bool _canSearch = true;
        private bool _isSwitchToggled;
        private bool _IsSwitchDeliveryToggled;
        private ObservableCollection<Cidade> _cidadesCollection = new ObservableCollection<Cidade>();
        private ObservableCollection<Bairro> _bairrosCollection = new ObservableCollection<Bairro>();
        private ObservableCollection<RamoAtividade> _atividadesCollection = new ObservableCollection<RamoAtividade>();
        private ObservableCollection<Estado> _estadosCollection = new ObservableCollection<Estado>();
        private bool _showCachBackFilter;
        private bool _showDeliveryFilter;
        /// <summary>
        /// A value of -1 means nothing is selected. The Tratar methods and InicializarFiltro write
        /// these backing fields directly, which bypasses the setters and so does not start another
        /// cascade.
        /// </summary>
        private int _estadoSelectedIndex = -1;
        private int _cidadeSelectedIndex = -1;
        private int _bairroSelectedIndex = -1;
        private int _atividadeSelectedIndex = -1;
        /// <summary>
        /// Read once when the view model is built. double.Parse uses the current culture, so a
        /// configured value that is not a number in that culture makes construction throw.
        /// </summary>
        private double _sliderMaximumValue = double.Parse(Acesso.Configuracao.RaioMaximo);
        #endregion
        #region -->> Properties <<--
        /// <summary>
        /// Created in the constructor with ObservesCanExecute, so its enabled state follows
        /// CanSearch.
        /// </summary>
        public ICommand SearchCommand { get; set; }

        /// <summary>
        /// Plain auto-properties that raise no change notification. They are set from the chosen
        /// index by the Tratar methods, and Pesquisar replaces any null with a placeholder.
        /// </summary>
        public Estado EstadoSelected { get; set; }
        public Cidade CidadeSelected { get; set; }
        public Bairro BairroSelected { get; set; }
        public RamoAtividade AtividadeSelected { get; set; }

        /// <summary>
        /// Acts only when the index really changes: it stores the value through SetProperty, then
        /// starts the cascade. TratarSelecaoEstado is async void and catches its own errors, so
        /// this catch only sees failures from SetProperty or from its change handlers.
        /// </summary>
        public int EstadoSelectedIndex
        {
            get => _estadoSelectedIndex;
            set
            {
                try
                {
                    if (_estadoSelectedIndex != value)
                    {
                        SetProperty(ref _estadoSelectedIndex, value);
                        TratarSelecaoEstado(value);
                    }
                }
                catch (Exception ex)
                {
                    Commom.RedToast("Não foi possível carregar os estados.");
                }
            }
        }
        /// <summary>
        /// Same pattern as EstadoSelectedIndex: a changed index starts the city cascade, which
        /// reloads neighbourhoods and activities.
        /// </summary>
        public int CidadeSelectedIndex
        {
            get => _cidadeSelectedIndex;
            set
            {
                try
                {
                    if (_cidadeSelectedIndex != value)
                    {
                        SetProperty(ref _cidadeSelectedIndex, value);
                        TratarSelecaoCidade(value);
                    }
                }
                catch (Exception ex)
                {
                    Commom.RedToast("Não foi possível carregar as cidades.");
                }
            }
        }
        /// <summary>
        /// Same pattern: a changed index records the neighbourhood and reloads the activities.
        /// </summary>
        public int BairroSelectedIndex
        {
            get => _bairroSelectedIndex;
            set
            {
                try
                {
                    if (_bairroSelectedIndex != value)
                    {
                        SetProperty(ref _bairroSelectedIndex, value);
                        TratarSelecaoBairro(value);
                    }
                }
                catch (Exception ex)
                {
                    Commom.RedToast("Não foi possível carregar os bairros.");
                }
            }
        }
        /// <summary>
        /// Same pattern, but TratarSelecaoAtividade is synchronous and only picks the item. No
        /// further list is loaded.
        /// </summary>
        public int AtividadeSelectedIndex
        {
            get => _atividadeSelectedIndex;
            set
            {
                try
                {
                    if (_atividadeSelectedIndex != value)
                    {
                        SetProperty(ref _atividadeSelectedIndex, value);
                        TratarSelecaoAtividade(value);
                    }
                }
                catch (Exception ex)
                {
                    Commom.RedToast("Não foi possível carregar as atividades.");
                }
            }
        }
        /// <summary>
        /// Each picker collection is replaced as a whole, never edited item by item. The load
        /// methods set it to null first and then assign a new collection, so the bound picker sees
        /// a full reset.
        /// </summary>
        public ObservableCollection<Estado> EstadosCollection
        {
            get => _estadosCollection;
            set
            {
                SetProperty(ref _estadosCollection, value);
            }
        }
        public ObservableCollection<Cidade> CidadesCollection
        {
            get => _cidadesCollection;
            set
            {
                SetProperty(ref _cidadesCollection, value);
            }
        }
        public ObservableCollection<Bairro> BairrosCollection
        {
            get => _bairrosCollection;
            set
            {
                SetProperty(ref _bairrosCollection, value);
            }
        }
        public ObservableCollection<RamoAtividade> AtividadesCollection
        {
            get => _atividadesCollection;
            set
            {
                SetProperty(ref _atividadesCollection, value);
            }
        }

        /// <summary>
        /// Every set also recomputes SliderValueOverZero, even when SetProperty finds the value
        /// unchanged.
        /// </summary>
        public double SliderValue
        {
            get => _sliderValue;
            set
            {
                SetProperty(ref _sliderValue, value);
                OnSliderValueChanged();
            }
        }
        public double SliderMaximumValue
        {
            get => _sliderMaximumValue;
            set
            {
                SetProperty(ref _sliderMaximumValue, value);
            }
        }
        /// <summary>
        /// True whenever the radius is above zero. It is kept in step by OnSliderValueChanged.
        /// </summary>
        public bool SliderValueOverZero
        {
            get => _sliderValueOverZero;
            set
            {
                SetProperty(ref _sliderValueOverZero, value);
            }
        }
        public bool CanSearch
        {
            get => _canSearch;
            set
            {
                SetProperty(ref _canSearch, value);
            }
        }
        /// <summary>
        /// Cashback-only switch. Pesquisar turns it into "S" or "N".
        /// </summary>
        public bool IsSwitchedToggled
        {
            get => _isSwitchToggled;
            set => SetProperty(ref _isSwitchToggled, value);
        }
        /// <summary>
        /// Set in InicializarFiltro from the client's available options ("Cbk").
        /// </summary>
        public bool ShowCachBackFilter
        {
            get => _showCachBackFilter;
            set => SetProperty(ref _showCachBackFilter, value);
        }
        /// <summary>
        /// Delivery-only switch. Pesquisar sends it as "apenasdelivery" with the value "S" or "N".
        /// </summary>
        public bool IsSwitchDeliveryToggled
        {
            get => _IsSwitchDeliveryToggled;
            set => SetProperty(ref _IsSwitchDeliveryToggled, value);
        }
        /// <summary>
        /// Set in InicializarFiltro from the client's available options ("Dly").
        /// </summary>
        public bool ShowDeliveryFilter
        {
            get => _showDeliveryFilter;
            set => SetProperty(ref _showDeliveryFilter, value);
        }
        #endregion
        #region -->> Page Events <<--
        public StoresFilterPageViewModel(
            INavigationService navigationService,
            IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            this.Titulo = "Onde Comprar";
            // When CanSearch raises PropertyChanged, the command re-evaluates whether it can run.
            // So while Pesquisar holds CanSearch false, repeated taps are ignored.
            SearchCommand = new DelegateCommand(Pesquisar).ObservesCanExecute(() => CanSearch);
        }
        #endregion
        #region -->> NavigatedTo <<--
        /// <summary>
        /// Runs on every arrival at the page. It reloads the filter only when the recorded page is
        /// not "stores_list", so coming back from the results keeps the earlier selections and
        /// lists.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Cliente has to be set before InicializarFiltro reads its OpcoesDisponiveis.
            Cliente = Acesso.Cliente;
            if (_dataAccess.GetCurrentPage() != "stores_list")
                InicializarFiltro();

            // Written after the check above, so the next arrival compares against this page,
            // unless another page has recorded itself in between.
            _dataAccess.SetCurrentPage("stores_filter");

            // Fire and forget: navigation goes on while the check runs, and any message is shown
            // later.
            ValidateUserGeoLocation();
        }
        /// <summary>
        /// ValidateGeoLocation returns a message string. An empty string means there is nothing to
        /// report, and anything longer is shown as an alert.
        /// </summary>
        private async void ValidateUserGeoLocation()
        {
            var validate = await ValidateGeoLocation();
            if (validate.Length > 0)
            {
                Commom.Alert("Atenção", validate, _dialogService);
            }
        }
        #endregion

        #region -->> Events <<--
        private void OnSliderValueChanged()
        {
            SliderValueOverZero = SliderValue > 0;
        }
        /// <summary>
        /// Ignores -1. For a real index it takes the state, clears the city, neighbourhood and
        /// activity selections and collections, then loads that state's cities and the activity
        /// list. It sets the indexes through their backing fields, so their setters and cascades do
        /// not run. An index past the end of EstadosCollection throws, and the catch below handles
        /// it.
        /// </summary>
        private async void TratarSelecaoEstado(int index)
        {
            try
            {
                if (index != -1)
                {
                    _estadoSelectedIndex = index;
                    EstadoSelected = EstadosCollection[_estadoSelectedIndex];
                    // CidadeSelected must be null before CarregarAtividades runs. Otherwise that
                    // method would swap the 0 passed below for the previously selected city's
                    // code.
                    CidadeSelected = null;
                    CidadesCollection = null;
                    BairroSelected = null;
                    BairrosCollection = null;
                    AtividadeSelected = null;
                    AtividadesCollection = null;

                    _cidades = new List<Cidade>();
                    _bairros = new List<Bairro>();
                    _atividades = new List<RamoAtividade>();

                    _cidadeSelectedIndex = -1;
                    _bairroSelectedIndex = -1;
                    _atividadeSelectedIndex = -1;

                    // CarregarCidades opens its own loading dialog too, so two are open at once.
                    // Both are disposed when their using blocks end.
                    using (UserDialogs.Instance.Loading(_loadingMessage))
                    { CidadesCollection = await CarregarCidades(EstadoSelected.Sigla); }

                    using (UserDialogs.Instance.Loading(_loadingMessage))
                    { AtividadesCollection = await CarregarAtividades(0, string.Empty); }
                }
            }
            catch (Exception ex)
            {
                // The error is added to ErrorList and the list is sent at once. The user then sees
                // a toast, and the exception is not rethrown.
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Onde Comprar - Filtro",
                                                                      "TratarSelecaoCidade",
                                                                      _appVersion + " - " + _currentPlatform,
                                                                      ex));

                SendListErrors();
                Commom.RedToast("Não foi possível carregar bairros.");
            }
        }
        /// <summary>
        /// Ignores -1. Otherwise it takes the city, clears the neighbourhood and activity
        /// selections, then loads that city's neighbourhoods and activities. Index 0 is the "Todas
        /// as Cidades" entry with code 0, so picking it loads neighbourhoods and activities for
        /// code 0.
        /// </summary>
        private async void TratarSelecaoCidade(int index)
        {
            try
            {
                if (index != -1)
                {
                    _cidadeSelectedIndex = index;
                    CidadeSelected = CidadesCollection[_cidadeSelectedIndex];
                    BairroSelected = null;
                    BairrosCollection = null;
                    AtividadeSelected = null;
                    AtividadesCollection = null;

                    _bairros = new List<Bairro>();
                    _atividades = new List<RamoAtividade>();

                    // These indexes are reset through their backing fields, so the neighbourhood
                    // and activity setters do not start a cascade while the lists are being
                    // replaced.
                    _bairroSelectedIndex = -1;
                    _atividadeSelectedIndex = -1;

                    // CarregarBairros shows no dialog of its own, so this using block is the only
                    // loading indicator for the neighbourhood load.
                    using (UserDialogs.Instance.Loading(_loadingMessage))
                    { BairrosCollection = await CarregarBairros(CidadeSelected.Codigo); }

                    using (UserDialogs.Instance.Loading(_loadingMessage))
                    { AtividadesCollection = await CarregarAtividades(CidadeSelected.Codigo, string.Empty); }
                }
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Onde Comprar - Filtro",
                                                                      "TratarSelecaoCidade",
                                                                      _appVersion + " - " + _currentPlatform,
                                                                      ex));

                SendListErrors();
                Commom.RedToast("Não foi possível carregar bairros.");
            }
        }
        /// <summary>
        /// Unlike the state and city handlers, this one stores the index and reloads activities
        /// even for -1. In that case BairroSelected keeps its earlier value. The neighbourhood
        /// argument passed is always empty, so the chosen neighbourhood does not narrow the
        /// activities. If no city is selected, CidadeSelected.Codigo throws and the catch below
        /// reports it.
        /// </summary>
        private async void TratarSelecaoBairro(int index)
        {
            try
            {
                _bairroSelectedIndex = index;
                if (_bairroSelectedIndex != -1)
                {
                    BairroSelected = BairrosCollection[_bairroSelectedIndex];
                }

                AtividadeSelected = null;
                AtividadesCollection = null;

                _atividades = new List<RamoAtividade>();

                using (UserDialogs.Instance.Loading(_loadingMessage))
                { AtividadesCollection = await CarregarAtividades(CidadeSelected.Codigo, string.Empty); }
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Onde Comprar - Filtro",
                                                                      "TratarSelecaoBairro",
                                                                      _appVersion + " - " + _currentPlatform,
                                                                      ex));

                SendListErrors();
                Commom.RedToast("Não foi possível carregar atividades.");
            }
        }
        /// <summary>
        /// Synchronous: it only maps the index to an activity. For -1 the earlier AtividadeSelected
        /// is kept. An index past the end of AtividadesCollection is caught and reported.
        /// </summary>
        private void TratarSelecaoAtividade(int index)
        {
            try
            {
                _atividadeSelectedIndex = index;
                if (_atividadeSelectedIndex != -1)
                {
                    AtividadeSelected = AtividadesCollection[_atividadeSelectedIndex];
                }
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Onde Comprar - Filtro",
                                                                      "TratarSelecaoAtividade",
                                                                      _appVersion + " - " + _currentPlatform,
                                                                      ex));

                SendListErrors();
                Commom.RedToast("Não foi possível selecionar atividades.");
            }
        }
        #endregion
        #region -->>Methods<<--
        /// <summary>
        /// With no connection it empties _estados, shows no alert and returns EstadosCollection
        /// unchanged. Otherwise ProcessarXMLEstados parses the XML on a thread-pool thread. The
        /// continuation rethrows the task's AggregateException, so awaiting the continuation
        /// surfaces that AggregateException to the catch blocks. Either catch logs the error to
        /// ErrorList and rethrows, leaving any toast to the caller.
        /// </summary>
        private async Task<ObservableCollection<Estado>> CarregarEstados()
        {
            try
            {
                _estados = new List<Estado>();
                if (Commom.DoIHaveConnection())
                {
                    // Set to null first, so the bound picker empties while the XML is read.
                    EstadosCollection = null;
                    using (UserDialogs.Instance.Loading(_loadingMessage))
                    {
                        try
                        {
                            await Task.Run(() =>
                            {
                                ProcessarXMLEstados();

                            }).ContinueWith(t =>
                            {
                                if (t.IsFaulted)
                                    throw t.Exception;
                            }); ;
                        }
                        catch (AggregateException ex)
                        {
                            throw ex;
                        }
                    }

                    // Copies the list built in the background into a new collection, which is
                    // assigned on the calling context after the await.
                    EstadosCollection = new ObservableCollection<Estado>(_estados.ToList());
                }

                return EstadosCollection;
            }
            catch (AggregateException ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Onde Comprar - Filtro",
                                                                      "CarregarEstados",
                                                                      _appVersion + " - " + _currentPlatform,
                                                                      ex));

                throw ex;
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Onde Comprar - Filtro",
                                                                      "CarregarEstados",
                                                                      _appVersion + " - " + _currentPlatform,
                                                                      ex));

                throw ex;
            }
        }
        /// <summary>
        /// Same flow as CarregarEstados: a background parse, a rethrow of any fault, then a fresh
        /// collection. With no connection the collection is returned unchanged, without an alert.
        /// InicializarFiltro passes an empty state acronym, and TratarSelecaoEstado passes the
        /// chosen state's acronym.
        /// </summary>
        private async Task<ObservableCollection<Cidade>> CarregarCidades(string estado = "")
        {
            try
            {
                _cidades = new List<Cidade>();
                if (Commom.DoIHaveConnection())
                {
                    CidadesCollection = null;
                    using (UserDialogs.Instance.Loading(_loadingMessage))
                    {
                        try
                        {
                            await Task.Run(() =>
                            {
                                ProcessarXMLCidades(estado);

                            }).ContinueWith(t =>
                            {
                                if (t.IsFaulted)
                                    throw t.Exception;

                            }); ;
                        }
                        catch (AggregateException ex)
                        {
                            throw ex;
                        }
                    }

                    CidadesCollection = new ObservableCollection<Cidade>(_cidades.ToList());
                }

                return CidadesCollection;
            }
            catch (AggregateException ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Onde Comprar - Filtro",
                                                                      "CarregarCidades",
                                                                      _appVersion + " - " + _currentPlatform,
                                                                      ex));

                throw ex;
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Onde Comprar - Filtro",
                                                                      "CarregarCidades",
                                                                      _appVersion + " - " + _currentPlatform,
                                                                      ex));

                throw ex;
            }
        }
        /// <summary>
        /// Same flow, except it opens no loading dialog itself, since TratarSelecaoCidade wraps the
        /// call in one, and it shows the no-internet alert when offline.
        /// </summary>
        private async Task<ObservableCollection<Bairro>> CarregarBairros(int cidade)
        {
            try
            {
                _bairros = new List<Bairro>();
                if (Commom.DoIHaveConnection())
                {
                    BairrosCollection = null;
                    try
                    {
                        await Task.Run(() =>
                        {
                            ProcessarXMLBairros(cidade);

                        }).ContinueWith(t =>
                        {
                            if (t.IsFaulted)
                                throw t.Exception;
                        }); ;
                    }
                    catch (AggregateException ex)
                    {
                        throw ex;
                    }

                    BairrosCollection = new ObservableCollection<Bairro>(_bairros.ToList());
                }
                else
                {
                    Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
                }

                // When offline, BairrosCollection is returned unchanged. _bairros has still been
                // emptied above.
                return BairrosCollection;
            }
            catch (AggregateException ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Onde Comprar - Filtro",
                                                                      "CarregarBairros",
                                                                      _appVersion + " - " + _currentPlatform,
                                                                      ex));

                throw ex;
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Onde Comprar - Filtro",
                                                                      "CarregarBairros",
                                                                      _appVersion + " - " + _currentPlatform,
                                                                      ex));

                throw ex;
            }
        }
        /// <summary>
        /// When CidadeSelected is set, its code overrides the cidade argument. For example, after a
        /// city with code 5 is picked, a call with 0 still loads activities for 5. Only when no
        /// city is selected is the passed value used, as with the 0 from TratarSelecaoEstado and
        /// InicializarFiltro. Offline it alerts and returns the collection unchanged.
        /// </summary>
        private async Task<ObservableCollection<RamoAtividade>> CarregarAtividades(int cidade, string bairro)
        {
            try
            {
                _atividades = new List<RamoAtividade>();
                if (Commom.DoIHaveConnection())
                {
                    AtividadesCollection = null;
                    if (CidadeSelected != null)
                    {
                        cidade = CidadeSelected.Codigo;
                    }

                    try
                    {
                        await Task.Run(() =>
                        {
                            ProcessarXMLAtividades(cidade, bairro);

                        }).ContinueWith(t =>
                        {
                            if (t.IsFaulted)
                                throw t.Exception;
                        });
                    }
                    catch (AggregateException ex)
                    {
                        throw ex;
                    }

                    AtividadesCollection = new ObservableCollection<RamoAtividade>(_atividades.ToList());
                }
                else
                {
                    Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
                }

                return AtividadesCollection;
            }
            catch (AggregateException ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Onde Comprar - Filtro",
                                                                      "CarregarAtividades",
                                                                      _appVersion + " - " + _currentPlatform,
                                                                      ex));

                throw ex;
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Onde Comprar - Filtro",
                                                                      "CarregarAtividades",
                                                                      _appVersion + " - " + _currentPlatform,
                                                                      ex));

                throw ex;
            }
        }
        #endregion

        #region -->> Pesquisar <<--
        /// <summary>
        /// Does nothing but show an alert when offline. Otherwise it disables the command, replaces
        /// each unset selection with a blank placeholder, packs all the criteria and navigates to
        /// StoresPage. The placeholders stay in the properties afterwards, and since returning from
        /// the store list skips InicializarFiltro, they are still there on the next search.
        /// </summary>
        private async void Pesquisar()
        {
            NavigationParameters parameters = null;

            if (Commom.DoIHaveConnection())
            {
                try
                {
                    CanSearch = false;
                    // An empty state, a city with code 0, a neighbourhood with an empty name and
                    // an activity with id -1 stand for "no filter". The city and activity
                    // placeholders match the codes of the "Todas as Cidades" (0) and "Todas as
                    // Atividades" (-1) entries.
                    if (EstadoSelected == null)
                        EstadoSelected = Estado.EstadoFactory.NovoEstado("", "");

                    if (CidadeSelected == null)
                        CidadeSelected = Cidade.CidadeFactory.NovaCidade(0, "");

                    if (BairroSelected == null || BairroSelected.Nome == "Todos os Bairros")
                        BairroSelected = Bairro.BairroFactory.NovoBairro("");

                    if (AtividadeSelected == null)
                        AtividadeSelected = RamoAtividade.RamoAtividadeFactory.NovoRamoAtividade(-1, "");

                    string apenasCashBack = IsSwitchedToggled ? "S" : "N";
                    string apenasDelivery = IsSwitchDeliveryToggled ? "S" : "N";

                    // Position comes from the base class. "ValidateGeoLocation" is passed as the
                    // string "false", not as a bool.
                    parameters = new NavigationParameters
                    {
                        { "estado", EstadoSelected},
                        { "cidade", CidadeSelected },
                        { "bairro", BairroSelected },
                        { "atividade", AtividadeSelected },
                        { "raio", SliderValue},
                        { "geolocalizacao", Position},
                        { "ValidateGeoLocation", "false"},
                        { "apenascashback", apenasCashBack},
                        { "apenasdelivery", apenasDelivery}
                    };

                    await _navigationService.NavigateAsync("StoresPage", parameters);
                }
                catch (Exception ex)
                {
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Onde Comprar - Filtro",
                                                                            "Pesquisar",
                                                                            _appVersion + " - " + _currentPlatform,
                                                                            ex));

                    SendListErrors();
                    Commom.RedToast("Não foi possível realizar a pesquisa.");
                }

                // Runs after navigation completes or fails, so the command is disabled only while
                // the navigation is awaited.
                CanSearch = true;
            }
            else
                Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
        }
        #endregion

        #region -->> Tratar XML <<--
        private void ProcessarXMLEstados()
        {
            _estados = new List<Estado>();

            var estado = Estado.EstadoFactory.NovoEstado("", "Todos os Estados");
            _estados.Add(estado);
            try
            {
                Build(_services.GetEstados().DocumentElement, "uf", ref _estados);
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Onde Comprar - Filtro",
                                                                       "ProcessarXMLEstados",
                                                                       _appVersion + " - " + _currentPlatform,
                                                                       ex));

                throw ex;
            }
        }
        /// <summary>
        /// Puts "Todas as Cidades" with code 0 at index 0, then appends one item per "municipio"
        /// element for the given state acronym. Errors are logged and rethrown.
        /// </summary>
        private void ProcessarXMLCidades(string estado)
        {
            _cidades = new List<Cidade>();

            var cidade = Cidade.CidadeFactory.NovaCidade(0, "Todas as Cidades");
            _cidades.Add(cidade);
            try
            {
                Build(_services.GetCidades(estado).DocumentElement, "municipio", ref _cidades);
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Onde Comprar - Filtro",
                                                                       "ProcessarXMLCidades",
                                                                       _appVersion + " - " + _currentPlatform,
                                                                       ex));

                throw ex;
            }
        }
        private void ProcessarXMLBairros(int cidade)
        {
            _bairros = new List<Bairro>();

            var bairro = Bairro.BairroFactory.NovoBairro("Todos os Bairros");
            _bairros.Add(bairro);
            try
            {
                Build(_services.GetBairros(cidade).DocumentElement, "bairro_loja", ref _bairros);
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Onde Comprar - Filtro",
                                                                       "ProcessarXMLBairros",
                                                                       _appVersion + " - " + _currentPlatform,
                                                                       ex));

                throw ex;
            }
        }
        /// <summary>
        /// Puts "Todas as Atividades" with id -1 first, then appends one item per "ramo_atividade"
        /// element for the city and neighbourhood. Errors are logged and rethrown.
        /// </summary>
        private void ProcessarXMLAtividades(int cidade, string bairro)
        {
            _atividades = new List<RamoAtividade>();

            var atividade = RamoAtividade.RamoAtividadeFactory.NovoRamoAtividade(-1, "Todas as Atividades");
            _atividades.Add(atividade);

            try
            {
                Custom.Util.ListBuilder<RamoAtividade>.Build(_services.GetRamosAtividades(cidade,bairro).DocumentElement, "ramo_atividade", ref _atividades);
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Onde Comprar - Filtro",
                                                                       "ProcessarXMLAtividades",
                                                                       _appVersion + " - " + _currentPlatform,
                                                                       ex));

                throw ex;
            }
        }
        /// <summary>
        /// Clears all lists, indexes and selections through their backing fields, so no setter
        /// cascade runs. It then loads, one after another, the states, the cities for an empty
        /// acronym and the activities for city 0. Neighbourhoods stay null until a city is picked.
        /// The cashback and delivery switches are shown only if the client's options contain "Cbk"
        /// or "Dly".
        /// </summary>
        private async void InicializarFiltro()
        {
            try
            {
                _estados = new List<Estado>();
                _cidades = new List<Cidade>();
                _bairros = new List<Bairro>();
                _atividades = new List<RamoAtividade>();

                _estadoSelectedIndex = -1;
                _cidadeSelectedIndex = -1;
                _bairroSelectedIndex = -1;
                _atividadeSelectedIndex = -1;

                EstadoSelected = null;
                CidadeSelected = null;
                BairroSelected = null;
                AtividadeSelected = null;

                // The loads run in order, so a failure in any of them skips the rest and the
                // switch-visibility flags, and the catch below shows a single toast.
                EstadosCollection = await CarregarEstados();
                CidadesCollection = await CarregarCidades("");
                BairrosCollection = null;
                AtividadesCollection = await CarregarAtividades(0, string.Empty);

                ShowCachBackFilter = Cliente.OpcoesDisponiveis.Contains("Cbk");
                ShowDeliveryFilter = Cliente.OpcoesDisponiveis.Contains("Dly");
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Onde Comprar - Filtro",
                                                                       "InicializarFiltro",
                                                                       _appVersion + " - " + _currentPlatform,
                                                                       ex));

                // The load methods only log and rethrow, so this is where the collected errors are
                // sent and the user is told.
                SendListErrors();
                Commom.RedToast("Erro ao montar filtro de lojas.");
            }
        }
        #endregion
    }
}
