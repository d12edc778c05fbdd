/*
 * Runs the app's access and session flows end to end against the WsInterfaceAtendimento server. It
 * checks the page reached, view model flags, dialog texts, stored preferences and, for the terms,
 * the server's own Dados. Tests open the app with Iniciar or Entrar, and Reabrir starts it again
 * on the previous run's data folder; this is how kept logins, saved cards, removals and the
 * biometrics flag are shown to outlast a restart. UI reads and changes are wrapped in NoPrincipal,
 * and waits go through Esperar and EsperarAviso, so a test moves on only once the expected page,
 * message or condition appears. Fingerprint results and confirm answers are queued before the step
 * that uses them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarroLor.ViewModels;
using GarroLor.Views;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using WsInterfaceAtendimento;
using Xamarin.Forms;
using Xunit;
using static GarroLor.Tests.Aparelho;

namespace GarroLor.Tests
{
    /// <summary>Access and session from MainActivity, against the back-end stand-in: start routing, login and its checks,
    /// the login page modes, the saved-card chooser, biometric login and the biometrics switch, the terms PDF, log out,
    /// switch card and privacy policy, the saved cards list; and the tab activation and GoBack through the card details
    /// tabs.</summary>
    public class AcessoTests
    {
        /// <summary>
        /// Both card numbers have 16 digits. Their last four, 0029 and 0011, are what
        /// NumeroReduzido shows and what EscolherCartao is given.
        /// </summary>
        const string Maria = "6062820000000029", SenhaMaria = "246810", Jose = "6062820000000011", SenhaJose = "1234";

        #region Ajudantes

        /// <summary>Restarts the app on the data folder of the last run, as the user opening it again.</summary>
        static void Reabrir(System.Action preparar = null) => Iniciar(preparar, mesmosDados: true);

        static Task EscolherCartao(Page pagina, string final) => NoPrincipal(() =>
        {
            // The grid adds a new list on top of the old ones each time its items change: the user taps the top one.
            var lista = Descendentes(pagina).OfType<Custom.CustomSavedCardsGrid>().Single().Children.Last();
            // Radio buttons are collected in visual order from the top list only, so a row index
            // here must line up with the card's index in SavedCardsCollection.
            var linhas = Descendentes(lista).OfType<Plugin.InputKit.Shared.Controls.RadioButton>().ToList();
            // The view model is read through dynamic so that any page whose view model has
            // SavedCardsCollection can be passed; both SavedCardsLoginPage and SavedCardsListPage
            // are passed below.
            var cartoes = ((dynamic)pagina.BindingContext).SavedCardsCollection as IList<Models.Cartao>;
            // If no card ends in final, FindIndex gives -1 and the list indexer throws
            // ArgumentOutOfRangeException, which fails the test rather than tapping a wrong row.
            linhas[cartoes.ToList().FindIndex(c => c.NumeroReduzido == final)].Click();
        });

        /// <summary>Logs in on the LoginPage shown now.</summary>
        static async Task Acessar(string numero, string senha, bool manter)
        {
            var login = await Esperar<LoginPage>();
            await Digitar(login, "Numero", numero);
            await Digitar(login, "Senha", senha);
            var vm = VM<LoginPageViewModel>(login);
            // The keep-connected flag is set on the view model, not through a control, before
            // LoginCommand runs; Reabrir later shows whether it took effect.
            await NoPrincipal(() => vm.RememberLoginStatus = manter);
            await Executar(vm.LoginCommand);
        }

        /// <summary>Opens the saved cards list from the menu and adds a card on AddEditCardsPage.</summary>
        static async Task AdicionarCartao(string nome, string numero, string senha, bool manter = true)
        {
            await Menu("Adicionar Cartão");
            var lista = await Esperar<SavedCardsListPage>();
            await TocarTexto(lista, "Adicionar Novo Cartão");
            var pagina = await Esperar<AddEditCardsPage>();
            await Digitar(pagina, "NomeCartao", nome);
            await Digitar(pagina, "NumeroCartao", numero);
            await Digitar(pagina, "SenhaCartao", senha);
            var vm = VM<AddEditCardsPageViewModel>(pagina);
            // manter defaults to true, so added cards are kept unless DoisCartoesSalvos is called
            // with joseMantido: false.
            await NoPrincipal(() => vm.RememberLoginStatus = manter);
            await Executar(vm.SaveCommand);
        }

        /// <summary>Maria logged in and kept, Jose added to the saved cards; the app opened again.</summary>
        static async Task<SavedCardsLoginPage> DoisCartoesSalvos(bool joseMantido = true)
        {
            await Entrar(Maria, SenhaMaria);
            await AdicionarCartao("José", Jose, SenhaJose, joseMantido);
            // Waiting for the success text makes sure the second card was stored before the app
            // restarts.
            await EsperarAviso("Cartão adicionado com sucesso.");
            Reabrir();
            // With two saved cards, the restart is expected to open the chooser; the one-card
            // tests expect LoginPage or the home page instead.
            return await Esperar<SavedCardsLoginPage>();
        }

        static async Task<string> Cumprimento()
        {
            var inicio = await Esperar<GreetingPage>(30);
            // The greeting is read only after Dialogos.LoadingText goes back to null, so callers
            // match the text shown once loading has ended, such as "MARIA".
            await Esperar(() => Dialogos.LoadingText == null, "o fim do carregamento");
            return VM<GreetingPageViewModel>(inicio).Cumprimento;
        }

        #endregion

        #region início e login

        [Fact]
        public async Task Start_with_no_saved_card_shows_the_login_page()
        {
            // Unlike Reabrir, Iniciar is called here without mesmosDados: true, and the test
            // expects no saved card, so the plain LoginPage comes first.
            Iniciar();

            var login = await Esperar<LoginPage>();

            Assert.IsType<LoginPageViewModel>(login.BindingContext);
        }

        [Fact]
        public async Task Login_with_card_and_password_reaches_the_home_page_with_the_client()
        {
            var inicio = await Entrar(Maria, SenhaMaria);

            // Cumprimento carries the client's name in capitals, and a Contains check leaves the
            // rest of the greeting free to change.
            Assert.Contains("MARIA", VM<GreetingPageViewModel>(inicio).Cumprimento);
        }

        [Fact]
        public async Task Opening_the_app_again_after_a_kept_login_goes_straight_to_the_home_page()
        {
            await Entrar(Maria, SenhaMaria);

            Reabrir();

            // No login step runs between Reabrir and Cumprimento, so reaching GreetingPage shows
            // the kept login was used.
            Assert.Contains("MARIA", await Cumprimento());
        }

        [Fact]
        public async Task Opening_the_app_again_after_a_login_not_kept_asks_for_the_card_again()
        {
            await Entrar(Maria, SenhaMaria, manterConectado: false);

            Reabrir();

            var login = await Esperar<LoginPage>();
            var vm = VM<LoginPageViewModel>(login);
            // An enabled card field and the keep switch off mean nothing of this login was kept
            // for the new start.
            Assert.True(vm.CartaoEnabled);
            Assert.False(vm.RememberLoginStatus);
        }

        /// <summary>
        /// Rows: a 15-digit number, a 3-digit password, a wrong 6-digit password for the Maria
        /// card, and an unlisted 16-digit number. The first two expect the same "Cartão inválido"
        /// text.
        /// </summary>
        [Theory]
        [InlineData("606282000000002", SenhaMaria, "Cartão inválido")]
        [InlineData(Maria, "123", "Cartão inválido")]
        [InlineData(Maria, "999999", "Senha inválida")]
        [InlineData("6062820000000099", "1234", "Erro na recuperação das configurações")]
        public async Task Login_with_a_bad_card_or_password_stays_on_the_login_page_with_the_message(string numero, string senha, string mensagem)
        {
            Iniciar();

            await Acessar(numero, senha, manter: true);

            await EsperarAviso(mensagem);
            await Esperar<LoginPage>();
            // Requiring that no text containing "sucesso" was shown rules out a login that
            // succeeded and then returned to the login page.
            Assert.DoesNotContain(Avisos(), a => a.Contains("sucesso"));
        }

        #endregion

        #region escolha de cartão salvo

        [Fact]
        public async Task Opening_the_app_with_several_saved_cards_shows_the_card_chooser()
        {
            var escolha = await DoisCartoesSalvos();

            var cartoes = VM<SavedCardsLoginPageViewModel>(escolha).SavedCardsCollection;
            // The cards appear in the order they were saved, the Maria card first, each shown by
            // its last four digits.
            Assert.Equal(new[] { "0029", "0011" }, cartoes.Select(c => c.NumeroReduzido));
            // NomeInterno holds the name typed as "José" in capitals with its accent kept, while
            // the greeting for the same card is matched as "JOSE".
            Assert.Contains(cartoes, c => c.NomeInterno == "JOSÉ");
        }

        [Fact]
        public async Task Choosing_a_kept_card_on_the_chooser_opens_its_home_page()
        {
            var escolha = await DoisCartoesSalvos();

            await EscolherCartao(escolha, "0011");

            // The Jose card was kept, so picking its row reaches the home page with no password
            // step.
            Assert.Contains("JOSE", await Cumprimento());
        }

        [Fact]
        public async Task Choosing_a_card_not_kept_opens_the_login_locked_to_that_card()
        {
            var escolha = await DoisCartoesSalvos(joseMantido: false);

            await EscolherCartao(escolha, "0011");

            var login = await Esperar<LoginPage>();
            var vm = VM<LoginPageViewModel>(login);
            // A disabled card field holding the Jose number means the login is locked to the
            // chosen card. The dots are removed because Numero may hold them.
            Assert.False(vm.CartaoEnabled);
            Assert.Equal(Jose, vm.Cartao.Numero.Replace(".", ""));
            // LoginCommand runs with no password typed, and the test still expects the Jose
            // greeting.
            await Executar(vm.LoginCommand);
            Assert.Contains("JOSE", await Cumprimento());
        }

        [Fact]
        public async Task Adding_another_card_from_the_chooser_opens_the_login_with_keep_connected_forced_on()
        {
            var escolha = await DoisCartoesSalvos();

            await TocarTexto(escolha, "Informar Novo Cartão");

            await EsperarAviso("Você pode informar um novo cartão");
            var vm = VM<LoginPageViewModel>(await Esperar<LoginPage>());
            // RememberLoginStatus on with RememberLoginStatusEnabled off means the user cannot
            // turn keep connected off on this path.
            Assert.True(vm.RememberLoginStatus);
            Assert.False(vm.RememberLoginStatusEnabled);
        }

        [Fact]
        public async Task Removing_all_saved_cards_forgets_them_and_opens_the_login()
        {
            var escolha = await DoisCartoesSalvos();

            await Executar(VM<SavedCardsLoginPageViewModel>(escolha).DeleteAllCardCommand);

            await EsperarAviso("Todos os cartões salvos anteriormente, foram removidos");
            await Esperar<LoginPage>();
            // Reopening shows an empty, editable login, so the removal was stored and not only
            // applied to the open page.
            Reabrir();
            Assert.True(VM<LoginPageViewModel>(await Esperar<LoginPage>()).CartaoEnabled);
        }

        #endregion

        #region biometria

        static async Task LigarBiometria()
        {
            await Menu("Outros Serviços");
            await TocarTexto(await Esperar<OtherServicesPage>(), "Biometria");
            var pagina = await Esperar<OtherServicesFingerPrintAuthentication>();
            // The success result is queued before the switch turns on, because turning it on asks
            // for a fingerprint. Both callers first set Availability to Available.
            CrossFingerprint.Current.Results.Enqueue(new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Succeeded });
            await NoPrincipal(() => Descendentes(pagina).OfType<Switch>().Single().IsToggled = true);
            // Waiting for the confirmation keeps the next step from running before the flag is
            // stored.
            await EsperarAviso("A partir de agora, o seu aplicativo será autenticado");
        }

        [Fact]
        public async Task Biometrics_are_turned_on_with_a_fingerprint_and_off_on_their_page()
        {
            await Entrar(Maria, SenhaMaria);
            CrossFingerprint.Current.Availability = FingerprintAvailability.Available;

            await LigarBiometria();

            var pagina = await Esperar<OtherServicesFingerPrintAuthentication>();
            var vm = VM<OtherServicesFingerPrintAuthenticationViewModel>(pagina);
            // "Biometria" is read straight from Preferences, which keeps values in preferences.xml
            // in the data folder, so this is the flag a reopened app sees.
            Assert.True(Xamarin.Essentials.Preferences.Get("Biometria", false));
            Assert.StartsWith("Habilitada", vm.TextoSwitch);
            // No fingerprint result is queued for turning the switch off, and the asserts that
            // follow run without a wait.
            await NoPrincipal(() => Descendentes(pagina).OfType<Switch>().Single().IsToggled = false);
            Assert.False(Xamarin.Essentials.Preferences.Get("Biometria", false));
            Assert.StartsWith("Não Habilitada", vm.TextoSwitch);
        }

        [Fact]
        public async Task Biometrics_page_on_a_phone_without_sensor_says_it_is_not_supported_and_goes_back()
        {
            await Entrar(Maria, SenhaMaria);

            // Availability is left unset in this test, unlike the other biometrics tests, and the
            // page is expected to refuse and go back.
            await Menu("Outros Serviços");
            await TocarTexto(await Esperar<OtherServicesPage>(), "Biometria");

            await EsperarAviso("O seu aparelho ou não suporta o uso de Biometria");
            // The wait needs both conditions: Outros Serviços is the current page and the
            // master-detail shell is again the main page.
            await Esperar(() => PaginaAtual() is OtherServicesPage && Application.Current.MainPage is PrismMasterDetailPage, "a volta a Outros Serviços");
            Assert.False(Xamarin.Essentials.Preferences.Get("Biometria", false));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task Opening_the_app_with_biometrics_on_asks_the_fingerprint_before_the_home_page(bool digitalConfere)
        {
            await Entrar(Maria, SenhaMaria);
            CrossFingerprint.Current.Availability = FingerprintAvailability.Available;
            await LigarBiometria();

            // The prepare action sets Availability and queues a success only when the fingerprint
            // should match; with nothing queued, the prompt is expected to fail.
            Reabrir(() =>
            {
                CrossFingerprint.Current.Availability = FingerprintAvailability.Available;
                if (digitalConfere)
                    CrossFingerprint.Current.Results.Enqueue(new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Succeeded });
            });

            if (digitalConfere)
                Assert.Contains("MARIA", await Cumprimento());
            else
            {
                // On failure, the login opens locked to the Maria card with only the password
                // field enabled.
                await EsperarAviso("Não foi possível realizar a sua Autenticação Biométrica, por erro ou cancelamento. Informe a senha");
                var vm = VM<LoginPageViewModel>(await Esperar<LoginPage>());
                Assert.False(vm.CartaoEnabled);
                Assert.True(vm.SenhaEnabled);
            }
            // In both cases exactly one fingerprint request must be recorded when the test ends.
            Assert.Single(CrossFingerprint.Current.Requests);
        }

        #endregion

        #region termos

        static async Task<PdfAcceptPage> TermosAposLogin()
        {
            Iniciar();
            // This card and password belong to a client whose terms are pending, so the terms page
            // comes before the home page.
            await Acessar("6062820000000060", "5678", manter: true);
            var termos = await Esperar<PdfAcceptPage>(30);
            // The page is returned only once its view model holds the PDF stream, so callers can
            // read it or accept at once.
            await Esperar(() => VM<PdfAcceptPageViewModel>(termos).PdfDocumentStream != null, "o PDF dos termos");
            return termos;
        }

        [Fact]
        public async Task Pending_terms_show_the_servers_pdf_after_login_and_accepting_registers_them()
        {
            var termos = await TermosAposLogin();
            var visor = Descendentes(termos).OfType<Syncfusion.SfPdfViewer.XForms.SfPdfViewer>().Single();
            // The server builds its PDF as ASCII text, so a StreamReader can read it whole and
            // search it.
            var pdf = new System.IO.StreamReader(visor.InputFileStream).ReadToEnd();
            Assert.StartsWith("%PDF", pdf);
            // FazerPdf strips accents, so only an unaccented phrase such as "Ao aceitar" can be
            // found exactly as typed.
            Assert.Contains("Ao aceitar", pdf);

            await Executar(VM<PdfAcceptPageViewModel>(termos).AcceptCommand);

            Assert.Contains("BEATRIZ", await Cumprimento());
            // The server's Dados is read directly: an empty PdfAceite after accepting means the
            // pending terms were cleared.
            var (cliente, _) = Servidor.Dados.BuscarCartao("6062820000000060");
            Assert.Equal("", cliente.PdfAceite);
        }

        [Fact]
        public async Task Rejecting_the_terms_returns_to_the_login_with_the_apps_message()
        {
            var termos = await TermosAposLogin();

            await Executar(VM<PdfAcceptPageViewModel>(termos).RejectCommand);

            await EsperarAviso("Para continuar o uso do APP é preciso aceitar os termos de serviço");
            await Esperar<LoginPage>();
            var (cliente, _) = Servidor.Dados.BuscarCartao("6062820000000060");
            // After rejecting, PdfAceite is still not empty, so the terms stay pending for the
            // next login.
            Assert.NotEqual("", cliente.PdfAceite);
        }

        #endregion

        #region menu

        [Fact]
        public async Task The_menu_of_a_plain_card_shows_only_the_entries_its_options_allow()
        {
            // The Jose card is the plain card here, and it is not kept.
            await Entrar(Jose, SenhaJose, manterConectado: false);

            // Only buttons with IsVisible are gathered, so entries hidden by the card's options
            // drop out of the list.
            var entradas = await NoPrincipal(() => Descendentes(((MasterDetailPage)Application.Current.MainPage).Master)
                .OfType<Button>().Where(b => b.IsVisible).Select(b => b.Text).ToList());

            // The eleven entries are compared in this exact order.
            Assert.Equal(new[] { "Principal", "Faturas", "Últimos Lançamentos", "Onde Comprar", "Outros Serviços", "Fale Conosco",
                "Adicionar Cartão", "Trocar Cartão", "Conexão Automática", "Política de Privacidade", "Sair" }, entradas);
        }

        [Fact]
        public async Task Logging_out_returns_to_the_login_with_the_kept_card_ready_to_enter_again()
        {
            await Entrar(Maria, SenhaMaria);

            await Menu("Sair");

            var vm = VM<LoginPageViewModel>(await Esperar<LoginPage>());
            // After Sair, the login holds the Maria number with the card field disabled, and
            // LoginCommand with no password typed reaches her greeting again.
            Assert.Equal(Maria, vm.Cartao.Numero.Replace(".", ""));
            Assert.False(vm.CartaoEnabled);
            await Executar(vm.LoginCommand);
            Assert.Contains("MARIA", await Cumprimento());
        }

        [Fact]
        public async Task Switching_card_with_one_saved_login_forgets_it_and_opens_an_empty_login()
        {
            await Entrar(Maria, SenhaMaria);

            await Menu("Trocar Cartão");

            // With one saved login, Trocar Cartão forgets it: the login is empty now and again
            // after Reabrir.
            Assert.True(VM<LoginPageViewModel>(await Esperar<LoginPage>()).CartaoEnabled);
            Reabrir();
            Assert.True(VM<LoginPageViewModel>(await Esperar<LoginPage>()).CartaoEnabled);
        }

        [Fact]
        public async Task Switching_card_with_several_saved_logins_shows_the_card_chooser()
        {
            await Entrar(Maria, SenhaMaria);
            await AdicionarCartao("José", Jose, SenhaJose);
            await EsperarAviso("Cartão adicionado com sucesso.");

            await Menu("Trocar Cartão");

            // With two saved logins, the same menu entry opens the chooser holding both cards.
            Assert.Equal(2, VM<SavedCardsLoginPageViewModel>(await Esperar<SavedCardsLoginPage>()).SavedCardsCollection.Count);
        }

        [Fact]
        public async Task Privacy_policy_opens_the_clients_address_in_the_browser()
        {
            await Entrar(Maria, SenhaMaria);

            await Menu("Política de Privacidade");

            // Browser records each address it is asked to open in Opened, so the test waits for an
            // entry and then requires exactly one.
            await Esperar(() => Xamarin.Essentials.Browser.Opened.Any(), "o navegador");
            Assert.Equal("https://www.example.com/privacidade", Xamarin.Essentials.Browser.Opened.Single().ToString());
        }

        #endregion

        #region cartões salvos

        [Fact]
        public async Task Adding_a_saved_card_validates_it_on_the_server_and_lists_it()
        {
            await Entrar(Maria, SenhaMaria);

            await AdicionarCartao("José", Jose, SenhaJose);

            await EsperarAviso("Cartão adicionado com sucesso.");
            await EsperarAviso("Cadastro realizado com sucesso.");
            var lista = await Esperar<SavedCardsListPage>();
            // Here Numero is compared with the number as typed, with no dots removed.
            await Esperar(() => VM<SavedCardsListPageViewModel>(lista).SavedCardsCollection.Any(c => c.Numero == Jose), "o novo cartão na lista");
            // The list is shown once, not the old one with the new one below it.
            Assert.Single(await NoPrincipal(() => Descendentes(lista).OfType<Custom.CustomSavedCardsGrid>().Single().Children));
        }

        /// <summary>
        /// Rows: an empty name, a card already saved (the Maria card itself), and a wrong password
        /// for the Jose card.
        /// </summary>
        [Theory]
        [InlineData("", Jose, SenhaJose, "Informe corretamente os dados do cartão.")]
        [InlineData("Outro", Maria, SenhaMaria, "Este cartão já está cadastrado.")]
        [InlineData("José", Jose, "9999", "Senha inválida")]
        public async Task Adding_a_saved_card_refuses_bad_data_with_the_message(string nome, string numero, string senha, string mensagem)
        {
            await Entrar(Maria, SenhaMaria);

            await AdicionarCartao(nome, numero, senha);

            await EsperarAviso(mensagem);
            // A refused save must leave AddEditCardsPage as the current page.
            Assert.IsType<AddEditCardsPage>(await NoPrincipal(() => PaginaAtual()));
            Assert.DoesNotContain(Avisos(), a => a.Contains("sucesso"));
        }

        static async Task<AddEditCardsPage> EditarJose()
        {
            await Entrar(Maria, SenhaMaria);
            await AdicionarCartao("José", Jose, SenhaJose);
            // No message is awaited after adding; waiting for two cards in the list makes sure the
            // save finished before a row is picked.
            var lista = await Esperar<SavedCardsListPage>();
            await Esperar(() => VM<SavedCardsListPageViewModel>(lista).SavedCardsCollection.Count == 2, "os dois cartões");
            // On SavedCardsListPage, picking a row opens that card for editing.
            await EscolherCartao(lista, "0011");
            return await Esperar<AddEditCardsPage>();
        }

        [Fact]
        public async Task Editing_a_saved_card_renames_it()
        {
            var pagina = await EditarJose();
            var vm = VM<AddEditCardsPageViewModel>(pagina);
            // In edit mode the number is locked and the delete button shows.
            Assert.False(vm.NumeroIsEnabled);
            Assert.True(vm.DeleteButtonVisible);

            await Digitar(pagina, "NomeCartao", "Cartão do José");
            await Executar(vm.SaveCommand);

            await EsperarAviso("Cartão atualizado com sucesso.");
            var lista = await Esperar<SavedCardsListPage>();
            // The list is opened again from the menu and polled until the new name appears, in
            // capitals.
            await Menu("Adicionar Cartão");
            await Esperar(() => VM<SavedCardsListPageViewModel>(PaginaAtual()).SavedCardsCollection.Any(c => c.NomeInterno == "CARTÃO DO JOSÉ"), "o novo nome");
        }

        [Fact]
        public async Task Removing_a_saved_card_asks_first_and_deletes_it()
        {
            var pagina = await EditarJose();

            // The true answer is queued before DeleteCommand because the command asks for
            // confirmation first.
            Dialogos.ConfirmAnswers.Enqueue(true);
            await Executar(VM<AddEditCardsPageViewModel>(pagina).DeleteCommand);

            // The confirmation names the card in capitals together with its last four digits.
            await EsperarAviso("Confirma exclusão do cartão JOSÉ, final 0011 ?");
            await EsperarAviso("Cartão removido com sucesso.");
            // The wait ends only when the list page is current and holds one card; the ?. treats a
            // collection not yet loaded as not done.
            await Esperar(() => PaginaAtual() is SavedCardsListPage l && l.BindingContext is SavedCardsListPageViewModel v
                && v.SavedCardsCollection?.Count == 1, "a lista só com o cartão da Maria");
        }

        #endregion

        #region abas

        [Fact]
        public async Task Card_details_tabs_become_active_as_the_user_changes_tab_and_back_returns_home()
        {
            var inicio = await Entrar(Maria, SenhaMaria);

            // The tabs are located as the parent of the current page after btnDetalhes is tapped.
            await Tocar(inicio, "btnDetalhes");

            await Esperar(() => PaginaAtual()?.Parent is TabbedDetailsPage, "as abas");
            var abas = await NoPrincipal(() => (TabbedDetailsPage)PaginaAtual().Parent);
            var primeira = await NoPrincipal(() => abas.CurrentPage);
            var outra = await NoPrincipal(() => abas.Children.First(c => c != primeira));
            // Prism's IActiveAware marks the active tab's view model: the first tab starts active
            // and loses it when another tab becomes current.
            Assert.True(((Prism.IActiveAware)primeira.BindingContext).IsActive);
            await NoPrincipal(() => abas.CurrentPage = outra);
            Assert.False(((Prism.IActiveAware)primeira.BindingContext).IsActive);
            Assert.True(((Prism.IActiveAware)outra.BindingContext).IsActive);

            // The back button sent to the main page leaves the tabs and shows GreetingPage again.
            await NoPrincipal(() => Application.Current.MainPage.SendBackButtonPressed());
            await Esperar<GreetingPage>();
        }

        #endregion
    }
}
