using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.OS;
using GarroLor.Droid;
using GarroLor.Views;
using Prism.Common;
using WsInterfaceAtendimento;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarroLor.Tests
{
    /// <summary>
    /// The phone of the job tests: the launcher's part (one main thread, MainActivity on a fresh data folder)
    /// and the user's (fields, buttons, commands), with the back-end stand-in running in this process.
    /// </summary>
    public static class Aparelho
    {
        static Thread _principal;

        /// <summary>Exceptions that reached the main loop (on a phone they would end the app).</summary>
        public static List<Exception> Falhas { get; } = new List<Exception>();

        public static UserDialogsStandIn Dialogos => (UserDialogsStandIn)UserDialogs.Instance;

        /// <summary>Starts the app through MainActivity on a fresh data folder, after the back end is reset.
        /// <paramref name="preparar"/> runs before the start, on the new data folder (saved preferences...).
        /// <paramref name="mesmosDados"/> restarts on the data folder of the last run (saved logins kept).</summary>
        public static void Iniciar(Action preparar = null, bool mesmosDados = false)
        {
            Parar();
            Servidor.Start();
            Servidor.Reset();
            if (!mesmosDados)
                LimparDados();
            UserDialogs.Instance = new UserDialogsStandIn();
            Forms.AlertAnswers.Clear();
            Forms.Alerts.Clear();
            Plugin.Fingerprint.CrossFingerprint.Current = new Plugin.Fingerprint.FingerprintImplementation();
            Plugin.Geolocator.CrossGeolocator.Current = new Plugin.Geolocator.GeolocatorImplementation();
            Xamarin.Essentials.Browser.Opened.Clear();
            Xamarin.Essentials.Launcher.Opened.Clear();
            Xamarin.Essentials.Share.Requests.Clear();
            Xamarin.Essentials.Clipboard.SetTextAsync(null).Wait();
            QrBarcodeScanning.InFrontOfCamera = null;
            Falhas.Clear();
            preparar?.Invoke();

            Exception erro = null;
            using (var pronto = new ManualResetEventSlim())
            {
                _principal = new Thread(() =>
                {
                    Looper.Prepare();
                    try { new MainActivity().PerformCreate(null); }
                    catch (Exception ex) { erro = ex; }
                    pronto.Set();
                    for (bool fim = erro != null; !fim;)
                    {
                        try { Looper.Loop(); fim = true; }
                        catch (Exception ex) { lock (Falhas) Falhas.Add(ex); Console.Error.WriteLine(ex); }
                    }
                }) { IsBackground = true, Name = "main" };
                _principal.Start();
                pronto.Wait();
            }
            if (erro != null)
                throw new InvalidOperationException("O app não iniciou.", erro);
        }

        static readonly string _pastaDados = Path.Combine(Path.GetTempPath(), "garrolor-testes", Guid.NewGuid().ToString("N"));

        /// <summary>A fresh install: one data folder for the whole run, emptied (files and SQLite tables), since the app's
        /// static parts (Commom) keep the connection they opened first, as in one process on a phone.</summary>
        static void LimparDados()
        {
            Environment.SetEnvironmentVariable("GARROLOR_DATA", _pastaDados);
            Directory.CreateDirectory(_pastaDados);
            var conexao = new SQLiteConnectionDroid().GetConnection();
            foreach (var tabela in conexao.QueryScalars<string>("select name from sqlite_master where type = 'table' and name not like 'sqlite_%'").ToList())
                conexao.Execute($"drop table \"{tabela}\"");
            foreach (var arquivo in Directory.GetFiles(_pastaDados).Where(a => !Path.GetFileName(a).StartsWith("garrolor.db3")))
                File.Delete(arquivo);
            foreach (var pasta in Directory.GetDirectories(_pastaDados))
                Directory.Delete(pasta, true);
        }

        /// <summary>Ends the running app (its main loop), as the system does when the app is closed.</summary>
        public static void Parar()
        {
            if (_principal == null)
                return;
            Looper.MainLooper?.Quit();
            _principal.Join(10000);
            _principal = null;
        }

        /// <summary>Runs <paramref name="acao"/> on the main thread and returns its result.</summary>
        public static Task<T> NoPrincipal<T>(Func<T> acao)
        {
            var fim = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            new Handler(Looper.MainLooper).Post(() =>
            {
                try { fim.SetResult(acao()); }
                catch (Exception ex) { fim.SetException(ex); }
            });
            return fim.Task;
        }

        public static Task NoPrincipal(Action acao) => NoPrincipal(() => { acao(); return true; });

        /// <summary>The page the user sees now (top modal, flyout detail, navigation top, selected tab).</summary>
        public static Page PaginaAtual()
        {
            var pagina = PageUtilities.GetCurrentPage();
            return pagina is TabbedPage abas ? abas.CurrentPage : pagina;
        }

        /// <summary>Waits until <paramref name="condicao"/>, checked on the main thread, holds.</summary>
        public static async Task Esperar(Func<bool> condicao, string oQue, int segundos = 20)
        {
            var limite = DateTime.UtcNow.AddSeconds(segundos);
            while (!await NoPrincipal(condicao))
            {
                if (DateTime.UtcNow > limite)
                    throw new TimeoutException($"Esperava: {oQue}. Página: {await NoPrincipal(() => PaginaAtual()?.GetType().Name)}. " +
                        $"Avisos: {string.Join(" / ", Avisos())}. Falhas: {string.Join(" / ", Falhas.Select(f => f.Message))}");
                await Task.Delay(50);
            }
        }

        /// <summary>Waits until the page the user sees is a <typeparamref name="T"/> with its view model bound.</summary>
        public static async Task<T> Esperar<T>(int segundos = 20) where T : Page
        {
            T pagina = null;
            await Esperar(() => (pagina = PaginaAtual() as T) != null && pagina.BindingContext != null, typeof(T).Name, segundos);
            return pagina;
        }

        /// <summary>Waits until the app shows an alert or toast that contains <paramref name="texto"/>.</summary>
        public static Task EsperarAviso(string texto, int segundos = 20) =>
            Esperar(() => Avisos().Any(a => a.Contains(texto)), "o aviso \"" + texto + "\"", segundos);

        /// <summary>Every alert, confirm and toast shown so far, as "title: message".</summary>
        public static List<string> Avisos()
        {
            var d = Dialogos;
            return d.Alerts.Select(a => a.Title + ": " + a.Message)
                .Concat(d.Confirms.Select(c => c.Title + ": " + c.Message))
                .Concat(d.Toasts.Select(t => t.Message))
                .Concat(Forms.Alerts.ToList()).ToList();
        }

        public static T VM<T>(Page pagina) => (T)pagina.BindingContext;

        /// <summary>Types <paramref name="texto"/> into the named Entry of the page, as the keyboard does.</summary>
        public static Task Digitar(Page pagina, string nome, string texto) =>
            NoPrincipal(() => pagina.FindByName<InputView>(nome).Text = texto);

        /// <summary>Taps the named button of the page.</summary>
        public static Task Tocar(Page pagina, string nome) =>
            NoPrincipal(() => ((IButtonController)pagina.FindByName<Button>(nome)).SendClicked());

        /// <summary>Runs a bound command as the view that binds it does.</summary>
        public static Task Executar(System.Windows.Input.ICommand comando, object parametro = null) =>
            NoPrincipal(() => comando.Execute(parametro));

        /// <summary>Types <paramref name="texto"/> one key at a time, as the keyboard does (the masks react to each).</summary>
        public static async Task Teclar(InputView entrada, string texto)
        {
            foreach (char c in texto)
                await NoPrincipal(() => entrada.Text = (entrada.Text ?? "") + c);
        }

        public static async Task Teclar(Page pagina, string nome, string texto) =>
            await Teclar(await NoPrincipal(() => pagina.FindByName<InputView>(nome)), texto);

        /// <summary>Every element below <paramref name="elemento"/>, parents before their children.</summary>
        public static IEnumerable<Element> Descendentes(Element elemento) =>
            ((IElementController)elemento).LogicalChildren.SelectMany(f => new[] { f }.Concat(Descendentes(f)));

        /// <summary>Clicks the button of the page that shows <paramref name="texto"/> (a hidden one cannot be clicked).</summary>
        public static Task TocarTexto(Page pagina, string texto) =>
            NoPrincipal(() => ((IButtonController)Descendentes(pagina).OfType<Button>().First(b => b.Text == texto && b.IsVisible)).SendClicked());

        /// <summary>Clicks the entry of the side menu (the flyout's Master, at the root once logged in) that shows
        /// <paramref name="texto"/>, as the user does.</summary>
        public static Task Menu(string texto) =>
            TocarTexto(((MasterDetailPage)Application.Current.MainPage).Master, texto);

        /// <summary>Opens OtherServicesPage through the side menu, as the user does.</summary>
        public static async Task<OtherServicesPage> AbrirOutrosServicos()
        {
            await Menu("Outros Serviços");
            return await Esperar<OtherServicesPage>();
        }

        /// <summary>Opens OtherServicesPage (unless given) and taps the tile with <paramref name="titulo"/>.</summary>
        public static async Task<T> AbrirServico<T>(string titulo, OtherServicesPage servicos = null) where T : Page
        {
            await TocarTexto(servicos ?? await AbrirOutrosServicos(), titulo);
            return await Esperar<T>();
        }

        /// <summary>Starts the app and logs in on LoginPage with the card and password; returns the home page.
        /// <paramref name="preparar"/> runs before the start, as in Iniciar.</summary>
        public static async Task<GreetingPage> Entrar(string numero, string senha, bool manterConectado = true, Action preparar = null)
        {
            Iniciar(preparar);
            var login = await Esperar<LoginPage>();
            await Digitar(login, "Numero", numero);
            await Digitar(login, "Senha", senha);
            var vm = VM<ViewModels.LoginPageViewModel>(login);
            await NoPrincipal(() => vm.RememberLoginStatus = manterConectado);
            await Executar(vm.LoginCommand);
            var inicio = await Esperar<GreetingPage>(30);
            await Esperar(() => Dialogos.LoadingText == null, "o fim do carregamento");
            return inicio;
        }
    }
}
