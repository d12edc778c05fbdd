/*
 * Exercises the store finder and the contact screens of the running app after a login as one card.
 * The store tests set the geolocator position and its on/off state, build a search through
 * `StoresFilterPageViewModel`, then read the listed store codes in order or the map pins. The
 * contact tests open "Fale Conosco", fill the form through named views and check what the server
 * stored in `Contatos`, or the link handed to the launcher. `AbrirFiltro`, `Pesquisar` and
 * `AbrirContato` must run in that order of login, filter, search, because each waits for the page
 * and loading state the next one relies on.
 */
using System.Linq;
using System.Threading.Tasks;
using GarroLor.Custom;
using GarroLor.Models;
using GarroLor.ViewModels;
using GarroLor.Views;
using WsInterfaceAtendimento;
using Xamarin.Forms;
using Xunit;
using static GarroLor.Tests.Aparelho;

namespace GarroLor.Tests
{
    /// <summary>
    /// Accredited stores (filter, list and copied address, map) and contact (form, WhatsApp),
    /// from the master menu after a login, against the back-end stand-in.
    /// </summary>
    public class LojasContatoTests
    {
        /// <summary>
        /// Card number and password used for every login here.
        /// </summary>
        const string Maria = "6062820000000029", SenhaMaria = "246810";
        // About 200 m from SUPERMERCADO BOM PRECO and 900 m from MERCADO CENTRAL (Pinheiros, São Paulo).
        static readonly Plugin.Geolocator.Abstractions.Position Pinheiros = new Plugin.Geolocator.Abstractions.Position(-23.5650, -46.6900);

        /// <summary>Logs in as Maria with the GPS stand-in as given, opens "Onde Comprar" and waits for the filter.</summary>
        static async Task<StoresFilterPageViewModel> AbrirFiltro(Plugin.Geolocator.Abstractions.Position gps, bool gpsLigado = true)
        {
            await Entrar(Maria, SenhaMaria);
            // The position and GPS state are set after login but before opening the menu, so the
            // filter page reads them when it is built.
            Plugin.Geolocator.CrossGeolocator.Current.CurrentPosition = gps;
            Plugin.Geolocator.CrossGeolocator.Current.IsGeolocationEnabled = gpsLigado;
            await Menu("Onde Comprar");
            var vm = VM<StoresFilterPageViewModel>(await Esperar<StoresFilterPage>());
            // More than one activity means the list holds at least one real activity beside the
            // "all" entry.
            await Esperar(() => vm.AtividadesCollection?.Count > 1 && Dialogos.LoadingText == null, "o filtro montado");
            return vm;
        }

        /// <summary>
        /// Runs the filter's search and returns only once the store list exists and loading has
        /// ended.
        /// </summary>
        static async Task<StoresPage> Pesquisar(StoresFilterPageViewModel vm)
        {
            await Executar(vm.SearchCommand);
            var lista = await Esperar<StoresPage>();
            await Esperar(() => VM<StoresPageViewModel>(lista).LojasCollection != null && Dialogos.LoadingText == null, "a lista de lojas");
            return lista;
        }

        /// <summary>
        /// Codes come back in list order, so assertions on them check the sort as well as the
        /// contents.
        /// </summary>
        static string[] Codigos(StoresPage lista) => VM<StoresPageViewModel>(lista).LojasCollection.Select(l => l.Codigo).ToArray();

        [Fact]
        public async Task Store_search_by_state_city_and_radius_lists_only_the_stores_near_the_gps_fix()
        {
            var vm = await AbrirFiltro(Pinheiros);
            Assert.Equal(new[] { "Todos os Estados", "Minas Gerais", "Rio de Janeiro", "Sao Paulo" }, vm.EstadosCollection.Select(e => e.Nome));
            Assert.True(vm.SliderEnabled);
            Assert.Equal(100, vm.SliderMaximumValue);
            Assert.True(vm.ShowCachBackFilter && vm.ShowDeliveryFilter);

            // Index 3 is "Sao Paulo" in the state list asserted above.
            await NoPrincipal(() => vm.EstadoSelectedIndex = 3);
            await Esperar(() => vm.CidadesCollection?.Count == 3 && Dialogos.LoadingText == null, "as cidades de SP");
            Assert.Equal(new[] { "Todas as Cidades", "Campinas", "Sao Paulo" }, vm.CidadesCollection.Select(c => c.Nome));
            // Index 2 is the city "Sao Paulo" in the list just asserted.
            await NoPrincipal(() => vm.CidadeSelectedIndex = 2);
            await Esperar(() => vm.BairrosCollection?.Count == 3 && vm.AtividadesCollection?.Count == 3 && Dialogos.LoadingText == null, "os bairros e atividades de São Paulo");
            Assert.Equal(new[] { "Todos os Bairros", "Centro", "Pinheiros" }, vm.BairrosCollection.Select(b => b.Nome));
            Assert.Equal(new[] { "Todas as Atividades", "Farmacia", "Supermercado" }, vm.AtividadesCollection.Select(a => a.Nome));
            // The slider value is the search radius, here 2 km.
            await NoPrincipal(() => vm.SliderValue = 2);

            var lista = await Pesquisar(vm);

            // FARMACIA SAUDE TOTAL (Centro, ~6 km) is in the city but out of the 2 km radius; nearest first.
            Assert.Equal(new[] { "101", "106" }, Codigos(lista));
        }

        [Fact]
        public async Task Stores_menu_with_no_more_stores_than_the_filter_limit_lists_every_store_at_once()
        {
            // The preparation caps the filter limit at 7 before the app starts, so the menu goes
            // straight to the list.
            Iniciar(() => Servidor.Dados.QtLojasFiltro = 7);
            var login = await Esperar<LoginPage>();
            await Digitar(login, "Numero", Maria);
            await Digitar(login, "Senha", SenhaMaria);
            await Executar(VM<LoginPageViewModel>(login).LoginCommand);
            // The wait is given a longer limit of 30 for the first home page.
            await Esperar<GreetingPage>(30);
            Plugin.Geolocator.CrossGeolocator.Current.CurrentPosition = Pinheiros;

            await Menu("Onde Comprar");

            var lista = await Esperar<StoresPage>();
            await Esperar(() => VM<StoresPageViewModel>(lista).LojasCollection?.Count == 7 && Dialogos.LoadingText == null, "todas as lojas");
            // Opening the list this way shows no GPS warning.
            Assert.Empty(Avisos().Where(a => a.Contains("GPS")));
        }

        [Theory]
        [InlineData(true, false, new[] { "101", "104", "105" })]
        [InlineData(false, true, new[] { "101", "102", "104", "107" })]
        public async Task Store_search_without_gps_warns_and_ignores_the_radius_but_keeps_the_cashback_and_delivery_switches(bool cashback, bool delivery, string[] esperadas)
        {
            // No position and GPS off, so the filter disables the radius.
            var vm = await AbrirFiltro(null, gpsLigado: false);
            await EsperarAviso("O seu serviço de localização (GPS) está desligado.");
            Assert.False(vm.SliderEnabled);
            // The radius is set anyway to show it has no effect; only the two switches narrow the
            // search.
            await NoPrincipal(() => { vm.SliderValue = 2; vm.IsSwitchedToggled = cashback; vm.IsSwitchDeliveryToggled = delivery; });

            var lista = await Pesquisar(vm);

            // The cashback-only case lists three stores and the delivery-only case four, each in
            // list order.
            Assert.Equal(esperadas, Codigos(lista));
        }

        [Fact]
        public async Task Copying_a_store_address_puts_it_on_the_clipboard()
        {
            // With GPS off the search covers every store, so the first row is a known store.
            var lista = await Pesquisar(await AbrirFiltro(null, gpsLigado: false));

            await NoPrincipal(() =>
            {
                // The first row's only `ImageButton` is the copy-address button.
                var celula = (ViewCell)lista.FindByName<ListView>("listView").TemplatedItems[0];
                var botao = celula.View.Descendants().OfType<ImageButton>().Single();
                ((IButtonController)botao).SendClicked();
            });

            await EsperarAviso("Endereço copiado com sucesso.");
            // The copied text joins street and number, district, city and state.
            Assert.Equal("Rua dos Pinheiros, 500 - Pinheiros, Sao Paulo - SP", await Xamarin.Essentials.Clipboard.GetTextAsync());
        }

        [Fact]
        public async Task Tapping_a_store_opens_the_map_with_its_red_pin_the_user_and_the_other_stores()
        {
            var vm = await AbrirFiltro(Pinheiros);
            await NoPrincipal(() => vm.SliderValue = 2);
            var lista = await Pesquisar(vm);

            // With a 2 km radius the list reads 101 then 106, so row 1 is MERCADO CENTRAL, the
            // store expected as the centred pin.
            await NoPrincipal(() => lista.FindByName<ListView>("listView").NotifyRowTapped(1, null));

            await Esperar<MapsPage>();
            // Three pins: the tapped store, the user and the other store within the radius.
            await Esperar(() => MapsPageViewModel.Mapa.Pins.Count == 3 && Dialogos.LoadingText == null, "os pinos no mapa");
            var pinos = MapsPageViewModel.Mapa.CustomPins;
            // `Centro` marks the pin of the tapped store, which gets the red icon.
            var loja = pinos.Single(p => p.Centro);
            Assert.Equal(("MERCADO CENTRAL", new Xamarin.Forms.Maps.Position(-23.5612, -46.6825), GarroLor.Droid.Resource.Drawable.custom_red_pin),
                (loja.Label, loja.Position, loja.IconResource));
            Assert.Equal(GarroLor.Droid.Resource.Drawable.custom_green_pin, pinos.Single(p => p.Label == "Você está aqui").IconResource);
            Assert.Equal(GarroLor.Droid.Resource.Drawable.custom_blue_pin, pinos.Single(p => p.Label == "SUPERMERCADO BOM PRECO").IconResource);
        }

        /// <summary>
        /// Logs in and opens the contact page from the menu.
        /// </summary>
        static async Task<ContactPage> AbrirContato(string numero, string senha)
        {
            await Entrar(numero, senha);
            await Menu("Fale Conosco");
            return await Esperar<ContactPage>();
        }

        [Fact]
        public async Task Contact_form_sends_the_message_to_the_server_and_resets_the_form()
        {
            var pagina = await AbrirContato(Maria, SenhaMaria);
            var vm = VM<ContactPageViewModel>(pagina);
            // The form starts with the client's registered e-mail.
            Assert.Equal("maria.silva@example.com", vm.Email);
            await NoPrincipal(() => pagina.FindByName<Picker>("pckCategoria1").SelectedItem = "Elogio");
            await Digitar(pagina, "Email1", "maria@outro.example.com");
            await Digitar(pagina, "Mensagem1", "Atendimento excelente.");

            await Executar(vm.SendContactCommand);

            await EsperarAviso("Fale Conosco: Mensagem enviada com sucesso.");
            var contato = Servidor.Dados.Contatos.Single();
            // The stored contact keeps the typed e-mail, not the registered one.
            Assert.Equal(("Elogio", "Atendimento excelente.", "maria@outro.example.com"), (contato.Codigo, contato.Descricao, contato.Campos["email"]));
            // After sending, the e-mail returns to the registered address, the category is cleared
            // and the message empties.
            Assert.Equal(("maria.silva@example.com", null, ""), await NoPrincipal(() => (vm.Email, vm.Categoria, vm.Mensagem)));
        }

        [Theory]
        [InlineData("maria@exemplo", "Olá", "Informe um e-mail válido.")]
        [InlineData("maria@exemplo.com", "", "Preencha todos os campos antes de enviar.")]
        public async Task Contact_form_refuses_an_invalid_email_or_an_empty_message(string email, string mensagem, string aviso)
        {
            // A category is chosen so the failure can come only from the e-mail or the message.
            var pagina = await AbrirContato(Maria, SenhaMaria);
            await NoPrincipal(() => pagina.FindByName<Picker>("pckCategoria1").SelectedItem = "Outro");
            await Digitar(pagina, "Email1", email);
            await Digitar(pagina, "Mensagem1", mensagem);

            await Executar(VM<ContactPageViewModel>(pagina).SendContactCommand);

            await EsperarAviso(aviso);
            // A refused form sends nothing to the server.
            Assert.Empty(Servidor.Dados.Contatos);
        }

        [Fact]
        public async Task WhatsApp_button_opens_a_chat_with_the_issuer_s_number_and_the_client_s_name()
        {
            var pagina = await AbrirContato(Maria, SenhaMaria);
            var vm = VM<ContactPageViewModel>(pagina);
            Assert.True(vm.TemWhatsApp);

            await Executar(vm.WhatsAppCommand);

            // Polls until exactly one link has been handed to the launcher.
            await Esperar(() => Xamarin.Essentials.Launcher.Opened.Count == 1, "o WhatsApp aberto");
            // The link is unescaped so the message text can be matched as plain words.
            var uri = System.Uri.UnescapeDataString(Xamarin.Essentials.Launcher.Opened.Single().ToString());
            Assert.StartsWith("https://wa.me/5511987654321/?text=", uri);
            Assert.Contains("Meu nome é MARIA e preciso de um atendimento para o meu cartão Elo.", uri);
        }
    }
}
