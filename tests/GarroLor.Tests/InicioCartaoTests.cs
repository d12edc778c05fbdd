/*
 * Drives the running app through its home screen, alerts, wallet and virtual card, and asserts on
 * view models, dialogs and the server's data. Each test logs in through `Aparelho` helpers,
 * sometimes after reshaping the server's client record through `Tela.EntrarCom`, then navigates by
 * menu, toolbar or tapped text. Assertions then read the page's view model, the queued dialog
 * texts from `Avisos()` and the records left in `Servidor.Dados`. Any view access goes through
 * `NoPrincipal` so it runs on the UI thread, and waits poll until a page or loading state settles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarroLor.ViewModels;
using GarroLor.Views;
using WsInterfaceAtendimento;
using Xamarin.Forms;
using Xunit;
using static GarroLor.Tests.Aparelho;
using ClienteServidor = WsInterfaceAtendimento.Cliente;

namespace GarroLor.Tests
{
    /// <summary>The home screen, alerts, the wallet and the virtual card.</summary>
    public class InicioCartaoTests
    {
        /// <summary>
        /// Card number and password shared by most tests; the server data must hold a card under
        /// this number with this password.
        /// </summary>
        const string Maria = "6062820000000029", SenhaMaria = "246810";

        [Fact]
        public async Task Home_page_shows_greeting_best_day_invoice_limits_recharge_card_and_the_banner()
        {
            // The preparation runs on the server's client before login, so the home page loads
            // with a next recharge three days ahead worth 150.
            var inicio = await Tela.EntrarCom(Maria, SenhaMaria, c => { c.ProximaCarga = DateTime.Today.AddDays(3); c.ValorProximaCarga = 150m; });
            var vm = VM<GreetingPageViewModel>(inicio);
            // The expected due date comes from the server's own invoice whose `Seq` is "202611",
            // so the assertion follows the seeded data rather than a fixed date.
            var fatura = Servidor.Dados.BuscarCartao(Maria).cliente.Faturas.Single(f => f.Seq == "202611");

            await EsperarAviso("Informativo: Cashback nas lojas parceiras\nConfira em Onde Comprar");
            Assert.Equal("Olá, MARIA", vm.Cumprimento);
            Assert.StartsWith("* Melhor dia de compra : ", vm.MelhorDiaCompra);
            Assert.Equal("Fatura Fechada - " + fatura.Vencimento.ToString("dd/MM/yyyy"), vm.DataFatura);
            Assert.Equal("R$ 285,50", vm.SaldoFatura);
            Assert.True(vm.TemLimiteMes && vm.TemLimiteTotal);
            Assert.True(vm.TemMultSaldo);
            // The recharge line joins the date and the amount with " - ", e.g. today plus 3 days,
            // then "R$ 150,00".
            Assert.Equal(DateTime.Today.AddDays(3).ToString("dd/MM/yyyy") + " - R$ 150,00", vm.ValorRecarga);
            var cartao = Assert.Single(vm.CartaoVirtual);
            Assert.Equal("MARIA A SILVA", cartao.nomeCartao);
            Assert.Contains("8.000,00", cartao.LimiteTotal);
            Assert.Contains("5.000,00", cartao.LimiteMes);
        }

        [Fact]
        public async Task Points_only_card_shows_points_in_place_of_balance_and_limits()
        {
            // Setting `Opcoes` to "Pontos" turns the client into a points-only card before the
            // home page is built.
            var inicio = await Tela.EntrarCom(Maria, SenhaMaria, c => c.Opcoes = "Pontos");
            var vm = VM<GreetingPageViewModel>(inicio);

            Assert.True(vm.TemPontos);
            Assert.False(vm.TemSaldo);
            Assert.True(vm.TemPontoAExpirar);
            // On a points-only card the limit slot holds a text label instead of an amount.
            Assert.Equal("Cartão Crédito", vm.CartaoVirtual[0].LimiteTotal);
        }

        [Fact]
        public async Task Points_only_card_with_no_points_to_expire_shows_none_after_returning_home()
        {
            // With no points to expire the flag is off already on the first load; the loop below
            // checks it stays off after reloads.
            var inicio = await Tela.EntrarCom(Maria, SenhaMaria, c => { c.Opcoes = "Pontos"; c.PontosAExpirar = 0; });
            Assert.False(VM<GreetingPageViewModel>(inicio).TemPontoAExpirar);

            // The first return reloads the client in the background; the second shows what it loaded.
            for (int vez = 0; vez < 2; vez++)
            {
                // The page before navigating is kept so the wait can tell a freshly built
                // `GreetingPage` from the one already shown.
                var anterior = await NoPrincipal(() => PaginaAtual());
                await Menu("Principal");
                // The loading text must also be cleared, otherwise the view model could still be
                // filling in.
                await Esperar(() => PaginaAtual() is GreetingPage g && g != anterior && Dialogos.LoadingText == null, "a página inicial recarregada");
            }
            Assert.False(VM<GreetingPageViewModel>(await NoPrincipal(() => PaginaAtual())).TemPontoAExpirar);
        }

        [Fact]
        public async Task Login_with_blocked_copies_asks_to_unlock_them_and_opens_the_unlock_page()
        {
            // Login is done by hand rather than through `Entrar`, because the confirm answer has
            // to be queued before the login command runs.
            Iniciar();
            var login = await Esperar<LoginPage>();
            await Digitar(login, "Numero", "6062820000000045");
            await Digitar(login, "Senha", "4321");
            // Answers yes to the question about blocked cards, which is what leads to the unlock
            // page.
            Dialogos.ConfirmAnswers.Enqueue(true);
            await Executar(VM<LoginPageViewModel>(login).LoginCommand);

            await Esperar<OtherServicesUnlockCardPage>();
            Assert.Contains(Avisos(), a => a.Contains("Você possui cartões bloqueados. Deseja desbloqueá-los agora ?"));
            // On this path no "Informativo" banner is shown.
            Assert.DoesNotContain(Avisos(), a => a.StartsWith("Informativo"));
        }

        [Fact]
        public async Task A_reload_the_server_refuses_returns_to_login_with_the_message()
        {
            await Entrar(Maria, SenhaMaria);
            // Changing the password on the server after login makes the next reload fail
            // authentication.
            Servidor.Dados.BuscarCartao(Maria).cartao.Senha = "999999";

            // Returning to "Principal" triggers the reload that the server now refuses.
            await Menu("Principal");

            await Esperar<LoginPage>();
            await EsperarAviso("Não foi possível fazer o reload do app.");
            await EsperarAviso("Atenção: Senha inválida.\n\nÉ necessário refazer o seu acesso ao aplicativo.");
        }

        [Fact]
        public async Task Information_tells_which_card_is_in_use()
        {
            var inicio = await Entrar(Maria, SenhaMaria);

            await Tela.Barra(inicio, "Informação");

            await EsperarAviso("Informação: Você está utilizando o cartão ");
            // The message ends with the last four digits of the card in use.
            Assert.Contains(Avisos(), a => a.StartsWith("Informação: ") && a.EndsWith(", de final 0029"));
        }

        [Fact]
        public async Task Card_details_opens_the_tabs_of_the_clients_options_with_invoices_selected()
        {
            // This card's client has its own set of options, which decide which tabs the details
            // page gets.
            var inicio = await Tela.EntrarCom("6062820000000011", "1234");

            await TocarTexto(inicio, "Ver Detalhes do Cartão");

            await Esperar<InvoicesPage>();
            // The current page's parent is the tabbed details page; only the types of its children
            // are collected, in order.
            var abas = await NoPrincipal(() => ((Page)PaginaAtual().Parent as TabbedDetailsPage).Children.Select(p => p.GetType()).ToList());
            Assert.Equal(new[] { typeof(InvoicesPage), typeof(LastEntriesPage) }, abas);
        }

        [Fact]
        public async Task Alerts_lists_the_messages_since_the_configured_days()
        {
            var inicio = await Entrar(Maria, SenhaMaria);

            await Tela.Barra(inicio, "Alertas");

            var pagina = await Esperar<AlertsPage>();
            var vm = VM<AlertsPageViewModel>(pagina);
            // The title reports the start of the period as today minus 60 days.
            Assert.Equal("Alertas recebidos desde " + DateTime.Today.AddDays(-60).ToString("dd/MM/yyyy"), vm.TotalAlertas);
            Assert.Equal(3, vm.AlertasCollection.Count);
            await EsperarAviso("Alertas recuperados com sucesso.");
        }

        [Fact]
        public async Task Wallet_shows_the_balances_and_transfers_between_them()
        {
            var inicio = await Entrar(Maria, SenhaMaria);
            await TocarTexto(inicio, "Ver Meus Saldos");
            var pagina = await Esperar<WalletPage>();
            var vm = VM<WalletPageViewModel>(pagina);
            // Transfers need the balances loaded first, so the test waits for all three.
            await Esperar(() => vm.SaldosCollection?.Count == 3, "os saldos");

            await NoPrincipal(() =>
            {
                // The pickers are set by index on the page, as a user would, so the view model is
                // updated through its bindings.
                pagina.FindByName<Picker>("pickerSaldoOrigem").SelectedIndex = 0;
                pagina.FindByName<Picker>("pickerSaldoDestino").SelectedIndex = 2;
                // The value uses a comma as the decimal separator, in the app's Brazilian format.
                vm.ValorTransferencia = "100,00";
            });
            // Confirms the dialog that describes the debit before the transfer is sent.
            Dialogos.ConfirmAnswers.Enqueue(true);
            await Executar(vm.TransferirSaldoCommand);

            await EsperarAviso("Transferência realizada com sucesso!");
            Assert.Contains(Avisos(), a => a.Contains("Será debitado do saldo Alimentacao o valor de R$ 100,00 referente a transferência para o saldo Livre."));
            var saldos = Servidor.Dados.BuscarCartao(Maria).cliente.Saldos;
            // The origin, index 0, drops from 1500 to 1400; the destination, index 2, rises by 100
            // to 2100; the middle balance is untouched.
            Assert.Equal(new[] { 1400m, 959.15m, 2100m }, saldos.Select(s => s.Valor));
        }

        [Fact]
        public async Task Wallet_transfer_with_a_field_missing_asks_to_fill_every_field()
        {
            var inicio = await Entrar(Maria, SenhaMaria);
            await TocarTexto(inicio, "Ver Meus Saldos");
            var vm = VM<WalletPageViewModel>(await Esperar<WalletPage>());
            await Esperar(() => vm.SaldosCollection?.Count == 3, "os saldos");

            // Both indexes are set but no value is typed, so one field is still empty.
            await NoPrincipal(() => { vm.SelectedSaldoOrigemIndex = 0; vm.SelectedSaldoDestinoIndex = 1; });
            await Executar(vm.TransferirSaldoCommand);

            await EsperarAviso("Por favor, preencha todos os campos.");
            // The first balance keeps its 1500, so nothing reached the server.
            Assert.Equal(1500m, Servidor.Dados.BuscarCartao(Maria).cliente.Saldos[0].Valor);
        }

        [Fact]
        public async Task Virtual_card_with_the_password_shows_the_card_the_number_QR_and_the_Elo_card()
        {
            await Entrar(Maria, SenhaMaria);
            await Menu("Cartão Virtual Elo");
            var pagina = await Esperar<CardPage>();
            var vm = VM<CardPageViewModel>(pagina);
            // The card page must set the window's secure flag while it is shown.
            Assert.True(Seguro(), "a tela do cartão não pode ser capturada");
            // The code-built page names no view: the password entry and its eye icon are found in the tree.
            var senha = await NoPrincipal(() => Descendentes(pagina).OfType<Entry>().Single());
            // The eye icon is taken as the last `Image` among the entry's siblings.
            var olho = await NoPrincipal(() => ((Layout<View>)senha.Parent).Children.OfType<Image>().Last());
            Assert.True(vm.isEloEnabled);

            await NoPrincipal(() => Assert.True(senha.IsPassword));
            // A tap on the eye switches the entry out of password mode.
            await NoPrincipal(() => olho.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(olho));
            await NoPrincipal(() => Assert.False(senha.IsPassword));

            await NoPrincipal(() => senha.Text = "000000");
            await Executar(vm.ShowCardCommand);
            // A wrong password shows a message and keeps the card hidden.
            await EsperarAviso("Senha inválida.");
            Assert.False(vm.ShowCard);

            await NoPrincipal(() => senha.Text = SenhaMaria);
            await Executar(vm.ShowCardCommand);
            Assert.True(vm.ShowCard);
            // The card number is shown in groups of four digits separated by dots.
            Assert.Equal("6062.8200.0000.0029", Assert.Single(vm.CartaoVirtual).numeroCartao);

            await Executar(vm.ShowQRCodeCommand);
            Assert.True(vm.ShowQRCode);
            // The QR view exposes the card number without separators.
            Assert.Equal(Maria, vm.NumeroCartao);

            await Executar(vm.ShowEloCommand);
            Assert.True(vm.ShowElo);
            // After `ShowEloCommand`, `NumeroCartao` holds the Elo card's number instead of the
            // app card's.
            Assert.Equal("6504.8500.0000.1236", vm.NumeroCartao);
            Assert.Equal("08/31", vm.DataValidade);
            await Executar(vm.CopyCardEloCommand);
            await EsperarAviso("Número do cartão copiado com sucesso.");
            // The clipboard receives the Elo number without the dots.
            Assert.Equal("6504850000001236", await Xamarin.Essentials.Clipboard.GetTextAsync());

            await Menu("Principal");
            await Esperar<GreetingPage>();
            // Leaving the card page must clear the secure flag again.
            Assert.False(Seguro(), "fora do cartão a tela volta a poder ser capturada");
        }

        /// <summary>
        /// Reads the secure flag straight from the Android main activity's window attributes.
        /// </summary>
        static bool Seguro() => GarroLor.Droid.MainActivity.Instance.Window.Attributes.Flags.HasFlag(Android.Views.WindowManagerFlags.Secure);

        [Fact]
        public async Task First_visit_to_the_virtual_card_requests_the_Elo_card_and_goes_back()
        {
            // With no virtual card on the client, opening the menu item makes the app request one.
            await Tela.EntrarCom(Maria, SenhaMaria, c => c.CartaoVirtual = null);

            await Menu("Cartão Virtual Elo");

            await EsperarAviso("Cartão virtual solicitado com sucesso.");
            await EsperarAviso("AVISO: Solicitação registrada.");
            await Esperar<GreetingPage>();
            // After the request, the server's client holds a virtual card whose `Status` is 2.
            Assert.Equal(2, Servidor.Dados.BuscarCartao(Maria).cliente.CartaoVirtual.Status);
        }
    }

    /// <summary>What the user does on the screens of the card jobs (login with a prepared back end, buttons by text,
    /// toolbar items, tabs).</summary>
    static class Tela
    {
        /// <summary>Starts the app with the back end prepared for the card's client, then logs in.</summary>
        public static Task<GreetingPage> EntrarCom(string numero, string senha, Action<ClienteServidor> preparar = null) =>
            Entrar(numero, senha, manterConectado: false, () => preparar?.Invoke(Servidor.Dados.BuscarCartao(numero).cliente));

        /// <summary>Taps the toolbar item of the page that shows <paramref name="texto"/>.</summary>
        public static Task Barra(Page pagina, string texto) =>
            NoPrincipal(() => ((IMenuItemController)pagina.ToolbarItems.First(t => t.Text == texto)).Activate());

        /// <summary>Selects the tab of the details page, as a tap on it does.</summary>
        public static Task Aba<T>() where T : Page =>
            NoPrincipal(() => { var abas = (TabbedPage)PaginaAtual().Parent; abas.CurrentPage = abas.Children.OfType<T>().First(); });

        /// <summary>Taps the item of the page's list (SfListView "listView").</summary>
        public static Task TocarItem(Page pagina, object item) =>
            NoPrincipal(() => pagina.FindByName<Syncfusion.ListView.XForms.SfListView>("listView").TapItem(item));
    }
}
