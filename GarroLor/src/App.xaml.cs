/*
 * Startup for the Prism application. Its first part registers every navigable page, with its view
 * model, in the Unity container. On start it resolves the dialog service, records the platform and
 * reads the embedded XML settings into a shared Parametros object. It then makes sure the local
 * SQLite tables exist and stamps the app version. Last, it chooses the first screen from the saved
 * logins. GetParameters must run before the table setup and the login routing, because both read
 * the parsed settings.
 */
using System;
using GarroLor.Database;
using GarroLor.Services;
using Prism;
using Prism.Ioc;
using Xamarin.Forms.Xaml;
using GarroLor.Resources;
using System.Xml.Linq;
using System.Linq;
using GarroLor.Interfaces;
using GarroLor.DatabaseModels;
using SQLite;
using Xamarin.Forms;
using GarroLor.Classes;
using System.Collections.Generic;
using Syncfusion.Licensing;
using Xamarin.Essentials;
using Prism.Navigation;
using GarroLor.Views;
using Prism.Services;
using GarroLor.ViewModels;

namespace GarroLor
{
    public partial class App : Prism.Unity.PrismApplication, IDisposable
    {
        /// <summary>
        /// Built with the App instance, before OnInitialized runs. TratarLogin uses it to read
        /// saved logins and record the current page, and Dispose releases it.
        /// </summary>
        private readonly DataAccess _dataAccess = new DataAccess();

        /// <summary>
        /// Filled by GetParameters and also copied into the static Resources.Parametros, which is
        /// where the rest of the code, including TratarLogin, reads the settings.
        /// </summary>
        private Parametros _parametros;

        private AppServices _services = new AppServices();

        /// <summary>
        /// Assigned in CreateSQLiteTables from the platform's ISQLiteConnection service, then used
        /// for all table creation and version stamping.
        /// </summary>
        private SQLiteConnection _sqliteConnection;

        /// <summary>
        /// Stays empty on any platform other than iOS or Android, because OnInitialized only sets
        /// it for those two values of Device.RuntimePlatform.
        /// </summary>
        private string _currentPlatform = string.Empty;

        /// <summary>
        /// The biometric helper that carries the dialog service. TratarLogin hands it the
        /// one-saved-card biometric login flow.
        /// </summary>
        private DigitalPrint _digitalPrint;

        /// <summary>
        /// Resolved from the container in OnInitialized so that DigitalPrint can show alerts
        /// through Prism rather than through a page.
        /// </summary>
        private Prism.Services.IPageDialogService _dialogService;

        /// <summary>
        /// Passes a null initializer, so no platform-specific types are added to the container.
        /// </summary>
        public App() : base(null) { }

        /// <summary>
        /// The platform projects pass their initializer here so that their own services are
        /// registered in the container alongside RegisterTypes.
        /// </summary>
        public App(IPlatformInitializer initializer)
            : base(initializer) { }

        /// <summary>
        /// Prism calls this after RegisterTypes, so the container can already resolve services
        /// here. The order of the last three calls matters. GetParameters fills
        /// Resources.Parametros. CreateSQLiteTables writes _parametros.Versao into the Versao
        /// table, and TratarLogin reads a colour from Resources.Parametros. Moving either of those
        /// calls above GetParameters would make it read a null Parametros.
        /// </summary>
        protected override void OnInitialized()
        {
            // Must come before the DigitalPrint construction on the next line, which takes this
            // service.
            _dialogService = Container.Resolve<IPageDialogService>();

            _digitalPrint = new DigitalPrint(_dialogService);

            // Only the two literal platform names are matched. Any other runtime leaves
            // _currentPlatform at its empty default.
            if (Device.RuntimePlatform == "iOS")
            {
                _currentPlatform = "iOS";
            }
            else if (Device.RuntimePlatform == "Android")
            {
                _currentPlatform = "Android";
            }

            // Carrega a licença do componente Syncfusion
            SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
            
            // Loads the XAML part of App, its application-level resources, before any page is
            // navigated to.
            InitializeComponent();

            // Throws out of OnInitialized if the embedded XML is missing or lacks an expected
            // element, so startup stops here.
            GetParameters();

            // Needs the connection service from DependencyService and the already-parsed Versao
            // value.
            CreateSQLiteTables();

            // Picks the first page, so it runs last, once settings and tables are ready.
            TratarLogin();
        }

        #region Registro das páginas

        /// <summary>
        /// Each pair ties a page to its view model, so navigating by the page name also creates and
        /// binds the matching view model. NavigationPage and TabbedDetailsPage are registered
        /// without one, so they get no view model from this call.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Lets navigation paths wrap pages in a NavigationPage by name.
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<NavigationMenuPage, NavigationMenuPageViewModel>();
            // The master-detail shell page, registered like any other navigable page.
            containerRegistry.RegisterForNavigation<PrismMasterDetailPage, PrismMasterDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<LoginPage, LoginPageViewModel>();
            containerRegistry.RegisterForNavigation<SavedCardsLoginPage, SavedCardsLoginPageViewModel>();
            containerRegistry.RegisterForNavigation<GreetingPage, GreetingPageViewModel>();
            containerRegistry.RegisterForNavigation<PdfAcceptPage, PdfAcceptPageViewModel>();
            containerRegistry.RegisterForNavigation<PdfWebViewPage, PdfWebViewPageViewModel>();
            containerRegistry.RegisterForNavigation<TabbedDetailsPage>();
            containerRegistry.RegisterForNavigation<PaymentCardsPage, PaymentCardsPageViewModel>();
            containerRegistry.RegisterForNavigation<PaymentCardPage, PaymentCardPageViewModel>();
            containerRegistry.RegisterForNavigation<InvoicesPage, InvoicesPageViewModel>();
            containerRegistry.RegisterForNavigation<InvoicePage, InvoicePageViewModel>();
            containerRegistry.RegisterForNavigation<LastEntriesPage, LastEntriesPageViewModel>();
            containerRegistry.RegisterForNavigation<PointsPage, PointsPageViewModel>();
            containerRegistry.RegisterForNavigation<StoresFilterPage, StoresFilterPageViewModel>();
            containerRegistry.RegisterForNavigation<StoresPage, StoresPageViewModel>();
            containerRegistry.RegisterForNavigation<MapsPage, MapsPageViewModel>();
            // Maps has a separate iOS page with its own view model, next to the general MapsPage
            // above. Both must stay registered for whichever one navigation asks for.
            containerRegistry.RegisterForNavigation<MapsiOSPage, MapsiOSPageViewModel>();
            containerRegistry.RegisterForNavigation<AlertsPage, AlertsPageViewModel>();
            containerRegistry.RegisterForNavigation<ContactPage, ContactPageViewModel>();
            containerRegistry.RegisterForNavigation<CardPage, CardPageViewModel>();
            containerRegistry.RegisterForNavigation<WalletPage, WalletPageViewModel>();
            containerRegistry.RegisterForNavigation<SavedCardsListPage, SavedCardsListPageViewModel>();
            containerRegistry.RegisterForNavigation<AddEditCardsPage, AddEditCardsPageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesPage, OtherServicesPageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesInvoicePage, OtherServicesInvoicePageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesInvoiceInstallmentPage, OtherServicesInvoiceInstallmentPageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesSMSPage, OtherServicesSMSPageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesCancelCardPage, OtherServicesCancelCardPageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesBlockCardPage, OtherServicesBlockCardPageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesUnlockCardPage, OtherServicesUnlockCardPageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesChangePWDPage, OtherServicesChangePWDPageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesChangeDueDatePage, OtherServicesChangeDueDatePageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesValidateTransferLimitPage, OtherServicesValidateTransferLimitPageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesTransferLimitPage, OtherServicesTransferLimitPageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesPurchaseAuthorizationPage, OtherServicesPurchaseAuthorizationPageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesPayQrCodePage, OtherServicesPayQrCodePageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesPayQrCodeConfirmationPage, OtherServicesPayQrCodeConfirmationPageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesBillPaymentStartPage, OtherServicesBillPaymentStartPageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesPayBarCodePage, OtherServicesPayBarCodePageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesPixPaymentStartPage, OtherServicesPixPaymentStartPageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesPixEffectPaymentPage, OtherServicesPixEffectPaymentPageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesPixConfirmationPage, OtherServicesPixConfirmationPageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesProofPaymentsPage, OtherServicesProofPaymentsPageViewModel>();
            // The fingerprint authentication page is named without the Page suffix. Navigation
            // must use this exact type name.
            containerRegistry.RegisterForNavigation<OtherServicesFingerPrintAuthentication, OtherServicesFingerPrintAuthenticationViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesSynchronizationPage, OtherServicesSynchronizationPageViewModel>();
            containerRegistry.RegisterForNavigation<OtherServicesWebPage, OtherServicesWebPageViewModel>();
            // A plain container registration, not a navigation one. The custom Pix key entry
            // control can be resolved from the container, but it cannot be a navigation target.
            containerRegistry.Register<GarroLor.Custom.CustomChavePixEntry>();
        }

        #endregion

        /// <summary>
        /// Reads the embedded Resources.xml and maps each child element of its root to a string
        /// property of a new Parametros. The result is stored both in the field and in the static
        /// Resources.Parametros.
        /// </summary>
        private void GetParameters()
        {
            try
            {
                // The resource is looked up in the assembly that defines App, so the XML must be
                // embedded in this project.
                var assembly = GetType().Assembly;

                // The manifest name is the default namespace plus folder plus file name. If the
                // resource is not found, GetManifestResourceStream returns null and XDocument.Load
                // throws.
                XDocument xmlDocument = XDocument.Load(assembly.GetManifestResourceStream("GarroLor.Resources.Resources.xml"));

                // Android reads the three custom map pin images from the platform IAppResources
                // service. Every other platform takes the else branch, which reads the two iOS
                // header colours from the XML instead and leaves the pins unset.
                if (Device.RuntimePlatform == "Android")
                {
                    // A document's Elements() yields only its single root element, so this Select
                    // maps exactly one item and FirstOrDefault returns it. XElement.Element
                    // returns null when a child is missing, so a missing tag makes .Value throw.
                    // The catch below then rethrows. Colours stay as hex strings and are parsed
                    // where they are used, for example Color.FromHex in TratarLogin.
                    _parametros = xmlDocument.Elements().Select(o => new Parametros
                    {
                        Titulo = o.Element("titulo").Value,
                        Versao = o.Element("versao").Value,
                        Usuario = o.Element("usuario").Value,
                        Senha = o.Element("senha").Value,
                        Welcome = o.Element("welcome").Value,
                        Logomarca = o.Element("logomarca").Value,
                        Loading = o.Element("loading").Value,
                        NoInternetTitle = o.Element("nointernettitle").Value,
                        NoInternetMessage = o.Element("nointernetmessage").Value,
                        Rede = o.Element("rede").Value,
                        Grupo = o.Element("grupo").Value,
                        Personalizado = o.Element("personalizado").Value,
                        UrlConfiguracao = o.Element("urlconfiguracao").Value,
                        GrupoConfiguracao = o.Element("grupoconfiguracao").Value,
                        UrlRedundante1 = o.Element("urlredundante1").Value,
                        GrupoRedundante1 = o.Element("gruporedundante1").Value,
                        UrlRedundante2 = o.Element("urlredundante2").Value,
                        GrupoRedundante2 = o.Element("gruporedundante2").Value,
                        ContentPageBackgroundColor = o.Element("contentpagebackgroundcolor").Value,
                        LabelColorDefault = o.Element("labelcolordefault").Value,
                        EntryTextColor = o.Element("entrytextcolor").Value,
                        ButtonTextColor = o.Element("buttontextcolor").Value,
                        ButtonBackgroundColor = o.Element("buttonbackgroundcolor").Value,
                        GreetingTextColor = o.Element("greetingtextcolor").Value,
                        GreetingBackgroundColorLight = o.Element("greetingbackgroundcolorlight").Value,
                        GreetingBackgroundColorDark = o.Element("greetingbackgroundcolordark").Value,
                        GreetingTextColorLimitesDisabled = o.Element("greetingtextcolorlimitesdisabled").Value,
                        GreetingLimiteTotalColor = o.Element("greetinglimitetotalcolor").Value,
                        GreetingLimiteMesColor = o.Element("greetinglimitemescolor").Value,
                        MenuBackgroundColor = o.Element("menubackgroundcolor").Value,
                        MenuIconColor = o.Element("menuiconcolor").Value,
                        MenuTextColor = o.Element("menutextcolor").Value,
                        MessageLineBackgroundColor = o.Element("messagelinebackgroundcolor").Value,
                        MessageLineTextColor = o.Element("messagelinetextcolor").Value,
                        ListViewBackgroundColor = o.Element("listviewbackgroundcolor").Value,
                        ListViewSeparatorColor = o.Element("listviewseparatorcolor").Value,
                        HeaderIncomePointsBackgroundColor = o.Element("headerincomepointsbackgroundcolor").Value,
                        ButtonCopyClipboardBackgroundColor = o.Element("buttoncopyclipboardbackgroundcolor").Value,
                        OtherServicesIconColor = o.Element("otherservicesiconcolor").Value,
                        OtherServicesTextColor = o.Element("otherservicestextcolor").Value,
                        OtherServicesBackgroundColor = o.Element("otherservicesbackgroundcolor").Value,
                        OtherServicesUrlExternalBackgroundColor = o.Element("otherservicesurlexternalbackgroundcolor").Value,
                        RaioEmMetros = o.Element("raioemmetros").Value,
                        SliderColor = o.Element("slidercolor").Value,
                        CustomBluePin = DependencyService.Get<IAppResources>().GetCustomBluePin(),
                        CustomGreenPin = DependencyService.Get<IAppResources>().GetCustomGreenPin(),
                        CustomRedPin = DependencyService.Get<IAppResources>().GetCustomRedPin(),
                        Teste = o.Element("teste").Value,
                        CartaoVirtualPadrao = o.Element("cartaovirtualpadrao").Value,
                        CartaoTeste = o.Element("cartaoteste").Value,
                        SenhaTeste = o.Element("senhateste").Value,
                        IconColor = o.Element("iconcolor").Value,
                        TabbedPageBackgroundColor = o.Element("tabbedpagebackgroundcolor").Value,
                        TabbedPageTextColor = o.Element("tabbedpagetextcolor").Value,
                        TabbedIconColor = o.Element("tabbediconcolor").Value,
                        TabbedIconColorIOS = o.Element("tabbediconcolorios").Value,
                        GridHeaderBackgroundColor = o.Element("gridheaderbackgroundcolor").Value,
                            GridHeaderTextColor = o.Element("gridheadertextcolor").Value
                    }).FirstOrDefault();
                }
                else
                {
                    // Same mapping as the Android branch except for the two iOS header colours at
                    // the start and the absence of the pins. A new setting has to be added to both
                    // branches, or it stays null on one platform.
                    _parametros = xmlDocument.Elements().Select(o => new Parametros
                    {
                        IosHeaderTextColor = o.Element("iosheadertextcolor").Value,
                        IosHeaderBackgroundColor = o.Element("iosheaderbackgroundcolor").Value,
                        Titulo = o.Element("titulo").Value,
                        Versao = o.Element("versao").Value,
                        Usuario = o.Element("usuario").Value,
                        Senha = o.Element("senha").Value,
                        Welcome = o.Element("welcome").Value,
                        Logomarca = o.Element("logomarca").Value,
                        Loading = o.Element("loading").Value,
                        NoInternetTitle = o.Element("nointernettitle").Value,
                        NoInternetMessage = o.Element("nointernetmessage").Value,
                        Rede = o.Element("rede").Value,
                        Grupo = o.Element("grupo").Value,
                        Personalizado = o.Element("personalizado").Value,
                        UrlConfiguracao = o.Element("urlconfiguracao").Value,
                        GrupoConfiguracao = o.Element("grupoconfiguracao").Value,
                        UrlRedundante1 = o.Element("urlredundante1").Value,
                        GrupoRedundante1 = o.Element("gruporedundante1").Value,
                        UrlRedundante2 = o.Element("urlredundante2").Value,
                        GrupoRedundante2 = o.Element("gruporedundante2").Value,
                        ContentPageBackgroundColor = o.Element("contentpagebackgroundcolor").Value,
                        LabelColorDefault = o.Element("labelcolordefault").Value,
                        EntryTextColor = o.Element("entrytextcolor").Value,
                        ButtonTextColor = o.Element("buttontextcolor").Value,
                        ButtonBackgroundColor = o.Element("buttonbackgroundcolor").Value,
                        GreetingTextColor = o.Element("greetingtextcolor").Value,
                        GreetingBackgroundColorLight = o.Element("greetingbackgroundcolorlight").Value,
                        GreetingBackgroundColorDark = o.Element("greetingbackgroundcolordark").Value,
                        GreetingTextColorLimitesDisabled = o.Element("greetingtextcolorlimitesdisabled").Value,
                        GreetingLimiteTotalColor = o.Element("greetinglimitetotalcolor").Value,
                        GreetingLimiteMesColor = o.Element("greetinglimitemescolor").Value,
                        MenuBackgroundColor = o.Element("menubackgroundcolor").Value,
                        MenuIconColor = o.Element("menuiconcolor").Value,
                        MenuTextColor = o.Element("menutextcolor").Value,
                        MessageLineBackgroundColor = o.Element("messagelinebackgroundcolor").Value,
                        MessageLineTextColor = o.Element("messagelinetextcolor").Value,
                        ListViewBackgroundColor = o.Element("listviewbackgroundcolor").Value,
                        ListViewSeparatorColor = o.Element("listviewseparatorcolor").Value,
                        HeaderIncomePointsBackgroundColor = o.Element("headerincomepointsbackgroundcolor").Value,
                        ButtonCopyClipboardBackgroundColor = o.Element("buttoncopyclipboardbackgroundcolor").Value,
                        OtherServicesIconColor = o.Element("otherservicesiconcolor").Value,
                        OtherServicesTextColor = o.Element("otherservicestextcolor").Value,
                        OtherServicesBackgroundColor = o.Element("otherservicesbackgroundcolor").Value,
                        OtherServicesUrlExternalBackgroundColor = o.Element("otherservicesurlexternalbackgroundcolor").Value,
                        RaioEmMetros = o.Element("raioemmetros").Value,
                        SliderColor = o.Element("slidercolor").Value,
                        Teste = o.Element("teste").Value,
                        CartaoVirtualPadrao = o.Element("cartaovirtualpadrao").Value,
                        CartaoTeste = o.Element("cartaoteste").Value,
                        SenhaTeste = o.Element("senhateste").Value,
                        IconColor = o.Element("iconcolor").Value,
                        TabbedPageBackgroundColor = o.Element("tabbedpagebackgroundcolor").Value,
                        TabbedPageTextColor = o.Element("tabbedpagetextcolor").Value,
                        TabbedIconColor = o.Element("tabbediconcolor").Value,
                        TabbedIconColorIOS = o.Element("tabbediconcolorios").Value,
                        GridHeaderBackgroundColor = o.Element("gridheaderbackgroundcolor").Value,
                        GridHeaderTextColor = o.Element("gridheadertextcolor").Value
                    }).FirstOrDefault();
                }

                // Publishing to the static property is what lets view models and TratarLogin read
                // settings without a reference to App.
                GarroLor.Resources.Resources.Parametros = _parametros;
            }
            catch (Exception ex)
            {
                // Any parse or load failure goes back out to OnInitialized, so the app does not go
                // on with a null Parametros.
                throw ex;
            }
        }

        /// <summary>
        /// Rebuilds the tables only on a launch that is the first for both the current version and
        /// the current build, as reported by Xamarin.Essentials VersionTracking. Any exception
        /// during that check or rebuild leads to a second, unconditional drop and recreate in the
        /// catch block.
        /// </summary>
        private void CreateSQLiteTablesOld()
        {
            try
            {
                _sqliteConnection = DependencyService.Get<GarroLor.Interfaces.ISQLiteConnection>().GetConnection();

                // Both flags must be true. An update that changes only the build number, with the
                // version unchanged, has isFirst false, so the tables are kept.
                bool isFirst = VersionTracking.IsFirstLaunchForCurrentVersion;
                bool isFirstBuild = VersionTracking.IsFirstLaunchForCurrentBuild;

                if (isFirst && isFirstBuild)
                {
                    // Dropping first means saved logins, alerts and page state from the earlier
                    // install are discarded and not migrated.
                    _sqliteConnection.DropTable<Login>();
                    _sqliteConnection.DropTable<Alert>();
                    _sqliteConnection.DropTable<Versao>();
                    _sqliteConnection.DropTable<CurrentPage>();

                    // Login rows get an auto-increment key. The other tables use AllImplicit,
                    // which makes a property named Id the primary key and indexes properties whose
                    // names end in Id.
                    _sqliteConnection.CreateTable<Login>(CreateFlags.AutoIncPK);
                    _sqliteConnection.CreateTable<Alert>(CreateFlags.AllImplicit);
                    _sqliteConnection.CreateTable<Versao>(CreateFlags.AllImplicit);
                    _sqliteConnection.CreateTable<CurrentPage>(CreateFlags.AllImplicit);

                    Versao versao = new Versao
                    {
                        Id = 1,
                        VersaoApp = _parametros.Versao
                    };
                    // The Versao table holds one row with Id 1 and the version string from the
                    // XML.
                    _sqliteConnection.Insert(versao);
                }
            }
            catch (Exception)
            {
                // Recovery path. It repeats the rebuild whatever failed, so it relies on
                // _sqliteConnection having been assigned before the exception.
                _sqliteConnection.DropTable<Login>();
                _sqliteConnection.DropTable<Alert>();
                _sqliteConnection.DropTable<CurrentPage>();
                _sqliteConnection.DropTable<Versao>();

                _sqliteConnection.CreateTable<Login>(CreateFlags.AutoIncPK);
                _sqliteConnection.CreateTable<Alert>(CreateFlags.AllImplicit);
                _sqliteConnection.CreateTable<CurrentPage>(CreateFlags.AllImplicit);
                _sqliteConnection.CreateTable<Versao>(CreateFlags.AllImplicit);

                Versao versao = new Versao
                {
                    Id = 1,
                    VersaoApp = _parametros.Versao
                };
                _sqliteConnection.Insert(versao);
            }
        }

        /// <summary>
        /// Checks that the five tables exist. If any one is missing, all five are dropped and
        /// recreated. Otherwise the data is kept and only the Versao row is replaced. Either way
        /// the table ends up holding a single row with Id 1 and the version from the XML.
        /// </summary>
        private void CreateSQLiteTables()
        {
            // The connection comes from the platform's ISQLiteConnection implementation, so the
            // database file location is decided there.
            _sqliteConnection = DependencyService.Get<GarroLor.Interfaces.ISQLiteConnection>().GetConnection();

            // Each call returns the table's column list. A table that does not exist has no
            // columns, so Count == 0 is used as "table missing".
            var existsLogin = dbExists("Login");
            var existsAlert = dbExists("Alert");
            var existsCurrentPage = dbExists("CurrentPage");
            var existsVersao = dbExists("Versao");
            var existsComprovante = dbExists("Comprovante");

            // One missing table is enough to reset all five. For example, if an install has Login,
            // Alert, CurrentPage and Versao but no Comprovante, the saved logins are dropped too.
            if (existsLogin.Count == 0 ||
                existsAlert.Count == 0 ||
                existsCurrentPage.Count == 0 ||
                existsVersao.Count == 0 ||
                existsComprovante.Count == 0)
            {
                // Dropping the tables deletes their stored rows, so saved logins, alerts and
                // receipts are lost on this path.
                _sqliteConnection.DropTable<Login>();
                _sqliteConnection.DropTable<Alert>();
                _sqliteConnection.DropTable<CurrentPage>();
                _sqliteConnection.DropTable<Versao>();
                _sqliteConnection.DropTable<Comprovante>();

                // Login keeps an auto-increment key. The others get Id as an implicit primary key
                // through AllImplicit.
                _sqliteConnection.CreateTable<Login>(CreateFlags.AutoIncPK);
                _sqliteConnection.CreateTable<Alert>(CreateFlags.AllImplicit);
                _sqliteConnection.CreateTable<CurrentPage>(CreateFlags.AllImplicit);
                _sqliteConnection.CreateTable<Versao>(CreateFlags.AllImplicit);
                _sqliteConnection.CreateTable<Comprovante>(CreateFlags.AllImplicit);

                Versao versao = new Versao
                {
                    Id = 1,
                    VersaoApp = _parametros.Versao
                };
                // Creates the single version row in the newly created table.
                _sqliteConnection.Insert(versao);
            }
            else
            {
                // The old row must be removed first. Versao has Id as its implicit primary key, so
                // inserting another row with Id 1 next to an existing one would fail on the key
                // constraint.
                _sqliteConnection.DeleteAll<Versao>();

                Versao versao = new Versao
                {
                    Id = 1,
                    VersaoApp = _parametros.Versao
                };
                // Updates the stored version to the one in the current XML on every launch where
                // the tables already exist.
                _sqliteConnection.Insert(versao);
            }
        }

        /// <summary>
        /// Wraps sqlite-net GetTableInfo. The list is empty when the table is absent, and
        /// CreateSQLiteTables relies on that.
        /// </summary>
        private List<SQLiteConnection.ColumnInfo> dbExists(string tableName)
        {
            return _sqliteConnection.GetTableInfo(tableName);
        }

        /// <summary>
        /// Routes to the first page from the number of saved logins. With none, it opens the login
        /// page. With one, what it opens depends on whether that login is marked saved and whether
        /// biometrics are both available and enabled. With two or more, it opens the saved-cards
        /// list.
        /// </summary>
        private void TratarLogin()
        {
            // The colour comes from the static settings, so GetParameters must have run first. The
            // NavigationPage built here is a local object that none of the navigation calls below
            // is given.
            var theColor = Color.FromHex(GarroLor.Resources.Resources.Parametros.GreetingLimiteTotalColor);
            NavigationPage navPage = new NavigationPage();
            navPage.BarTextColor = theColor;

            var lista = _dataAccess.GetSavedLoginsList();
            
            bool exibirBiometria = false;

            // Records "app" as the current page before navigating, through the same data access
            // object used for the logins.
            _dataAccess.SetCurrentPage("app");

            // For example, a fresh install with an empty Login table opens a blank login page.
            if (lista.Count == 0)
                Commom.GoToLoginPage(NavigationService);
            else if (lista.Count == 1)
            {
                // Exactly one stored login, so its Saved flag decides between the saved-card path
                // and a prefilled login page.
                var login = lista[0];

                if (login.Saved)
                {
                    // A local instance built without the dialog service, used only for the
                    // availability check. The biometric flow itself goes through the _digitalPrint
                    // field.
                    DigitalPrint digitalPrint = new DigitalPrint();

                    // Blocks on the async availability check with .Result. The user preference is
                    // only read when the device reports biometrics available, so exibirBiometria
                    // stays false otherwise.
                    if (digitalPrint.VerificarDisponibilidadeBiometriaStatus().Result)
                    {
                        // The "Biometria" preference defaults to false, so biometric login stays
                        // off until something stores true under that key.
                        exibirBiometria = Preferences.Get("Biometria", false);
                    }

                    if (!exibirBiometria)
                    {
                        // Saved card without biometrics goes straight to the greeting page.
                        Commom.GoToGreetingPage(NavigationService, false, null);
                    }
                    else
                    {
                        // Tells that Biometric was Cancel on Login
                        Preferences.Set("BiometriaCanceladaPorLogin", true);

                        // The stored password is cleared from this in-memory copy before the login
                        // is passed into the biometric flow.
                        login.Senha = string.Empty;

                        // Delegates the rest of this one-card biometric login, including the
                        // navigation that follows, to DigitalPrint with the shared
                        // NavigationService.
                        _digitalPrint.TratarLoginBiometrico1Cartao(NavigationService, login, null, null);
                    }
                }
                else
                    Commom.GoToLoginPage(NavigationService, login);
            }
            else
            {
                // Two or more stored logins, for example two saved cards, open the card list with
                // all of them.
                Commom.GoToListCards(NavigationService, lista, false);
            }
        }

        /// <summary>
        /// Releases the data access object. SuppressFinalize tells the runtime that no finalizer
        /// needs to run for this instance.
        /// </summary>
        public void Dispose()
        {
            _dataAccess.Dispose();

            GC.SuppressFinalize(this);
        }
    }
}
