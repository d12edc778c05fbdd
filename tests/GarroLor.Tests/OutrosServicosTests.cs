/*
 * Drives the app's Other Services screens end to end. Each test logs in with Entrar, opens a tile
 * or menu entry, types into named controls and runs view model commands. It then waits for the
 * expected dialog and checks both the view model and the server records in Servidor.Dados.
 * Confirmations are answered from Dialogos.ConfirmAnswers, so a true is queued before any action
 * that asks; the declined invoice test shows that an empty queue leaves the action unconfirmed.
 * Reads of controls and view model properties go through NoPrincipal, and failures the app records
 * are checked through Falhas.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarroLor.Models;
using GarroLor.ViewModels;
using GarroLor.Views;
using WsInterfaceAtendimento;
using Xamarin.Forms;
using Xunit;
using static GarroLor.Tests.Aparelho;
using RadioButton = Plugin.InputKit.Shared.Controls.RadioButton;

namespace GarroLor.Tests
{
    /// <summary>Other services: the tiles, change password, block the account, unlock a copy, cancel a copy, due date,
    /// SMS, digital invoice, limit transfer, synchronization, external link and back home, each reached through the
    /// master menu and its tile.</summary>
    public class OutrosServicosTests
    {
        /// <summary>
        /// The two cards the tests log in with. Maria logs in with 246810 and also holds a second
        /// copy ending 0037; Antonio logs in with 4321 and holds a blocked copy ending 0052. Server
        /// records are looked up by these same numbers.
        /// </summary>
        const string Maria = "6062820000000029", Antonio = "6062820000000045";

        [Fact]
        public async Task Other_services_shows_a_tile_for_each_option_of_the_client()
        {
            await Entrar(Maria, "246810");

            var pagina = await AbrirOutrosServicos();

            // Collects every Button under the page in visual-tree order, so the expected array
            // fixes both the set of tiles and their order; adding, removing or moving a tile
            // breaks this assertion.
            var titulos = await NoPrincipal(() => Descendentes(pagina).OfType<Button>().Select(b => b.Text).ToList());
            Assert.Equal(new[] { "Adicionar Cartão", "Alertas/SMS", "Fatura Digital", "Parcelar Fatura", "Cancelar Cartão",
                "Bloqueio Conta Cartão", "Alterar Senha", "Alterar Vencimento", "Pagto Sem QRCode",
                "Pagto Com QRCode", "Pagamento de Contas", "Transferência Pix", "Cartão Virtual Elo/QRCode", "Transf.Limite",
                "Comprovantes Pagto", "Biometria", "Sincronização", "Clube de beneficios" }, titulos);
        }

        [Fact]
        public async Task Change_password_is_accepted_by_the_server_at_the_next_login()
        {
            await Entrar(Maria, "246810");
            var pagina = await AbrirServico<OtherServicesChangePWDPage>("Alterar Senha");
            var vm = VM<OtherServicesChangePWDPageViewModel>(pagina);

            // Index 0 selects the first copy in the picker; the theory below passes -1 to leave
            // the picker with nothing selected.
            await NoPrincipal(() => pagina.FindByName<Picker>("pckCartao1").SelectedIndex = 0);
            await Digitar(pagina, "SenhaAtual", "246810");
            await Digitar(pagina, "NovaSenha", "135246");
            await Digitar(pagina, "NovaSenhaConfirmada", "135246");
            // Queued before the command, so the confirmation the command shows is answered yes.
            Dialogos.ConfirmAnswers.Enqueue(true);
            await Executar(vm.AlterarSenhaCommand);

            await EsperarAviso("Senha alterada com sucesso.");
            // After success the current-password field is cleared, and the server holds the new
            // password in place of 246810.
            Assert.Equal("", await NoPrincipal(() => vm.SenhaAtual));
            Assert.Equal("135246", Servidor.Dados.BuscarCartao(Maria).cartao.Senha);

            // Switching card returns to the login page, and logging in again with 135246 only
            // reaches GreetingPage if the server accepts the changed password.
            await Menu("Trocar Cartão");
            var login = await Esperar<LoginPage>();
            await Digitar(login, "Numero", Maria);
            await Digitar(login, "Senha", "135246");
            await Executar(VM<LoginPageViewModel>(login).LoginCommand);
            await Esperar<GreetingPage>(30);
        }

        /// <summary>
        /// Each row breaks one rule: -1 leaves no copy selected, the current password is empty, the
        /// confirmation differs from the new password in its last digit, and 111111 is a wrong
        /// current password that only the server rejects. In every case the stored password must
        /// stay 246810.
        /// </summary>
        [Theory]
        [InlineData(-1, "246810", "135246", "135246", "Selecione uma via do cartão.")]
        [InlineData(0, "", "135246", "135246", "Preencha corretamente os campos de senha.")]
        [InlineData(0, "246810", "135246", "135247", "Confirme corretamente a nova senha.")]
        [InlineData(0, "111111", "135246", "135246", "Senha atual inválida")]
        public async Task Change_password_refuses_what_the_app_or_the_server_does_not_accept(int via, string atual, string nova, string confirmacao, string aviso)
        {
            await Entrar(Maria, "246810");
            var pagina = await AbrirServico<OtherServicesChangePWDPage>("Alterar Senha");

            await NoPrincipal(() => pagina.FindByName<Picker>("pckCartao1").SelectedIndex = via);
            await Digitar(pagina, "SenhaAtual", atual);
            await Digitar(pagina, "NovaSenha", nova);
            await Digitar(pagina, "NovaSenhaConfirmada", confirmacao);
            Dialogos.ConfirmAnswers.Enqueue(true);
            await Executar(VM<OtherServicesChangePWDPageViewModel>(pagina).AlterarSenhaCommand);

            await EsperarAviso(aviso);
            Assert.Equal("246810", Servidor.Dados.BuscarCartao(Maria).cartao.Senha);
        }

        [Fact]
        public async Task Block_switch_blocks_and_on_a_later_visit_unblocks_the_card_account()
        {
            await Entrar(Maria, "246810");
            var pagina = await AbrirServico<OtherServicesBlockCardPage>("Bloqueio Conta Cartão");
            // The switch is found by its x:Name, toggled. Flipping it is what sends the block
            // request, with no command and no queued confirmation.
            var chave = pagina.FindByName<Switch>("toggled");

            await NoPrincipal(() => chave.IsToggled = true);
            await EsperarAviso("Sua Conta Cartão foi bloqueada com sucesso.");
            Assert.Equal("Bloqueada", Servidor.Dados.BuscarCartao(Maria).cliente.StatusConta);

            // Leaving through the main menu and reopening the tile builds a new page and view
            // model, so what follows checks state loaded back from the server, not the earlier
            // instance.
            await Menu("Principal");
            await Esperar<GreetingPage>();
            pagina = await AbrirServico<OtherServicesBlockCardPage>("Bloqueio Conta Cartão");
            var vm = VM<OtherServicesBlockCardPageViewModel>(pagina);
            chave = pagina.FindByName<Switch>("toggled");
            // The reopened switch must start on, with its label reading blocked. Falhas must stay
            // empty, so restoring the switch while the page loads must not record a failure;
            // turning it off afterwards unblocks and sets StatusConta back to Normal.
            Assert.True(await NoPrincipal(() => chave.IsToggled));
            Assert.Equal("Conta\nCartão\nBloqueada", await NoPrincipal(() => vm.TextoSwitch));
            Assert.Empty(Falhas);

            await NoPrincipal(() => chave.IsToggled = false);
            await EsperarAviso("Sua Conta Cartão foi desbloqueada com sucesso.");
            Assert.Equal("Normal", Servidor.Dados.BuscarCartao(Maria).cliente.StatusConta);
            Assert.Equal("Conta\nCartão\nDesbloqueada", await NoPrincipal(() => vm.TextoSwitch));
        }

        [Fact]
        public async Task Unlock_a_blocked_copy_with_the_holder_CPF_and_birth_date()
        {
            // The copy ending 0052 starts blocked on the server and is unlocked from Antonio's
            // session.
            await Entrar(Antonio, "4321");
            var pagina = await AbrirServico<OtherServicesUnlockCardPage>("Desbloquear Cartão");

            await PreencherDesbloqueio(pagina, "6062820000000052", "11144477735", "12031975");
            Dialogos.ConfirmAnswers.Enqueue(true);
            await Executar(VM<OtherServicesUnlockCardPageViewModel>(pagina).DesbloquearCommand);

            await EsperarAviso("desbloqueado com sucesso.");
            // The confirmation names the copy by its last four digits.
            Assert.Contains(Dialogos.Confirms, c => c.Message.StartsWith("Confirma o desbloqueio do cartão final 0052"));
            Assert.Equal("Ativo", Servidor.Dados.BuscarCartao("6062820000000052").cartao.Status);
            // The app's local client data must also change: the copy moves from the blocked list
            // to the list of active cards, not only on the server.
            Assert.Contains(Acesso.Cliente.CartoesCliente.Cartoes, k => k.Numero == "6062820000000052");
            Assert.DoesNotContain(Acesso.Cliente.CartoesBloqueados.Cartoes, k => k.Numero == "6062820000000052");
        }

        /// <summary>
        /// Rows: a birth date of only four digits, an unknown card number, a CPF that differs only
        /// in its last digit, 31021975, which is not a calendar date, and a CPF that is not the
        /// holder's, which the server refuses. The copy must stay Bloqueado each time.
        /// </summary>
        [Theory]
        [InlineData("6062820000000052", "11144477735", "1203", "Preencha os dados corretamente.")]
        [InlineData("6062820000000099", "11144477735", "12031975", "Cartão inválido ou incorreto.")]
        [InlineData("6062820000000052", "11144477736", "12031975", "CPF inválido.")]
        [InlineData("6062820000000052", "11144477735", "31021975", "Data de Nascimento inválida.")]
        [InlineData("6062820000000052", "52998224725", "12031975", "Dados do titular não conferem")]
        public async Task Unlock_refuses_a_wrong_card_CPF_or_birth_date(string numero, string cpf, string nascimento, string aviso)
        {
            await Entrar(Antonio, "4321");
            var pagina = await AbrirServico<OtherServicesUnlockCardPage>("Desbloquear Cartão");

            await PreencherDesbloqueio(pagina, numero, cpf, nascimento);
            Dialogos.ConfirmAnswers.Enqueue(true);
            await Executar(VM<OtherServicesUnlockCardPageViewModel>(pagina).DesbloquearCommand);

            await EsperarAviso(aviso);
            Assert.Equal("Bloqueado", Servidor.Dados.BuscarCartao("6062820000000052").cartao.Status);
        }

        [Fact]
        public async Task Cancel_a_copy_with_a_reason_and_ask_for_a_new_one()
        {
            await Entrar(Maria, "246810");
            var pagina = await AbrirServico<OtherServicesCancelCardPage>("Cancelar Cartão");
            var vm = VM<OtherServicesCancelCardPageViewModel>(pagina);

            await NoPrincipal(() =>
            {
                // Index 1 is the copy ending 0037. rbdOpcao3 picks the reason the server stores as
                // 9, and ticking the check box also asks for a new copy.
                pagina.FindByName<Picker>("pckCartao1").SelectedIndex = 1;
                pagina.FindByName<RadioButton>("rbdOpcao3").Click();
                pagina.FindByName<Plugin.InputKit.Shared.Controls.CheckBox>("CheckBoxSegundaVia").Click();
            });
            Dialogos.ConfirmAnswers.Enqueue(true);
            await Executar(vm.CancelarCommand);

            await EsperarAviso("Cartão final 0037 de ");
            // With the check box ticked, the confirmation message ends with the question about a
            // new copy.
            Assert.Contains(Dialogos.Confirms, c => c.Message.Contains("final 0037") && c.Message.EndsWith("e solicitar uma nova via ?"));
            var (cliente, cartao) = Servidor.Dados.BuscarCartao("6062820000000037");
            Assert.Equal(("Cancelado", "9"), (cartao.Status, cartao.MotivoCancelamento));
            // Asking for a new copy adds a blocked card with the same printed name. Afterwards the
            // picker lists only the Maria card, because the cancelled copy is dropped.
            Assert.Contains(cliente.Cartoes, k => k.Status == "Bloqueado" && k.NomeNoCartao == cartao.NomeNoCartao);
            Assert.Equal(new[] { Maria }, await NoPrincipal(() => vm.CartoesCollection.Select(k => k.Numero).ToArray()));
        }

        [Fact]
        public async Task Cancel_a_copy_the_server_does_not_answer_says_so_and_keeps_the_copy()
        {
            await Entrar(Maria, "246810");
            var pagina = await AbrirServico<OtherServicesCancelCardPage>("Cancelar Cartão");
            await NoPrincipal(() => pagina.FindByName<Picker>("pckCartao1").SelectedIndex = 1);

            // The server is stopped only after the page has loaded its copies, so only the cancel
            // request fails. The test expects a message, nothing in Falhas, and both copies still
            // in the picker.
            Servidor.Stop();
            Dialogos.ConfirmAnswers.Enqueue(true);
            await TocarTexto(pagina, "Cancelar Cartão");

            await EsperarAviso("Não foi possível cancelar a via.");
            Assert.Empty(Falhas);
            Assert.Equal(2, await NoPrincipal(() => VM<OtherServicesCancelCardPageViewModel>(pagina).CartoesCollection.Count));
        }

        [Fact]
        public async Task Change_due_date_offers_the_server_days_with_the_current_one_checked_and_stores_the_new_day()
        {
            await Entrar(Maria, "246810");
            var pagina = await AbrirServico<OtherServicesChangeDueDatePage>("Alterar Vencimento");
            // On opening, the page announces the current day 10. The five options come from the
            // server, and the second one, day 10, starts checked.
            await EsperarAviso("O vencimento atual de sua fatura é no dia 10.");
            var dias = await NoPrincipal(() => Descendentes(pagina).OfType<RadioButton>().ToList());

            Assert.Equal(5, dias.Count);
            Assert.Equal(new[] { false, true, false, false, false }, await NoPrincipal(() => dias.Select(d => d.IsChecked).ToArray()));
            Dialogos.ConfirmAnswers.Enqueue(true);
            // Clicking index 3 asks to move to day 20. The new day is stored as a number on the
            // server and as text in Acesso.Cliente.Conta.
            await NoPrincipal(() => dias[3].Click());

            await EsperarAviso("Vencimento alterado com sucesso para o dia 20.");
            Assert.Contains(Dialogos.Confirms, c => c.Message == "Confirma a mudança do seu vencimento para o dia 20 ?");
            Assert.Equal(20, Servidor.Dados.BuscarCartao(Maria).cliente.DiaVencimento);
            Assert.Equal("20", Acesso.Cliente.Conta.DiaVencimento);
        }

        [Fact]
        public async Task SMS_alerts_turned_off_are_stored_on_the_server_and_shown_on_return()
        {
            await Entrar(Maria, "246810");
            var pagina = await AbrirServico<OtherServicesSMSPage>("Alertas/SMS");
            var grupo = pagina.FindByName<Plugin.InputKit.Shared.Controls.RadioButtonGroupView>("AlertaRadioGroup");
            // Index 0 is the stored setting on the first visit; clicking rbdOpcao2 turns alerts
            // off, which the server stores as N.
            Assert.Equal(0, await NoPrincipal(() => grupo.SelectedIndex));

            Dialogos.ConfirmAnswers.Enqueue(true);
            await NoPrincipal(() => pagina.FindByName<RadioButton>("rbdOpcao2").Click());

            await EsperarAviso("Alerta alterado com sucesso.");
            Assert.Equal("N", Servidor.Dados.BuscarCartao(Maria).cliente.EnviarSms);
            // The back button returns to OtherServicesPage, which is passed to AbrirServico so the
            // tile is tapped there. The new page must then reload index 1 from the server.
            await NoPrincipal(() => Application.Current.MainPage.SendBackButtonPressed());
            pagina = await AbrirServico<OtherServicesSMSPage>("Alertas/SMS", await Esperar<OtherServicesPage>());
            grupo = pagina.FindByName<Plugin.InputKit.Shared.Controls.RadioButtonGroupView>("AlertaRadioGroup");
            Assert.Equal(1, await NoPrincipal(() => grupo.SelectedIndex));
        }

        [Theory]
        [InlineData("rdbOpcao1", "1")]
        [InlineData("rbdOpcao3", "3")]
        [InlineData("rbdOpcao4", "9")]
        public async Task Digital_invoice_option_is_stored_on_the_server(string opcao, string tipo)
        {
            await Entrar(Maria, "246810");
            var pagina = await AbrirServico<OtherServicesInvoicePage>("Fatura Digital");
            Assert.Equal(1, await NoPrincipal(() => pagina.FindByName<Plugin.InputKit.Shared.Controls.RadioButtonGroupView>("FaturaRadioGroup").SelectedIndex));

            Dialogos.ConfirmAnswers.Enqueue(true);
            await NoPrincipal(() => pagina.FindByName<RadioButton>(opcao).Click());

            await Esperar(() => Acesso.Cliente.TipoEnvioFatura == tipo, "a opção guardada no app");
            Assert.Equal(tipo, Servidor.Dados.BuscarCartao(Maria).cliente.TipoEnvioFatura);
        }

        [Fact]
        public async Task Digital_invoice_option_declined_goes_back_to_the_stored_one()
        {
            await Entrar(Maria, "246810");
            var pagina = await AbrirServico<OtherServicesInvoicePage>("Fatura Digital");

            // No answer is queued, so the confirmation is not accepted. The group must go back to
            // index 1, and the server must keep code 2.
            await NoPrincipal(() => pagina.FindByName<RadioButton>("rbdOpcao4").Click());

            await Esperar(() => Dialogos.Confirms.Count == 1 && pagina.FindByName<Plugin.InputKit.Shared.Controls.RadioButtonGroupView>("FaturaRadioGroup").SelectedIndex == 1, "o retorno à opção e-mail");
            Assert.Equal("2", Servidor.Dados.BuscarCartao(Maria).cliente.TipoEnvioFatura);
        }

        [Fact]
        public async Task Limit_transfer_shows_the_destination_name_then_moves_the_limit_between_the_cards()
        {
            await Entrar(Maria, "246810");
            // The validation page only checks the destination. No transfer is stored until the
            // second page's TransferCommand runs.
            var validar = await AbrirServico<OtherServicesValidateTransferLimitPage>("Transf.Limite");

            await Teclar(validar, "Numero", Antonio);
            // Typed digits are cents: 15000 is shown as 150,00, and the destination number is
            // shown grouped in fours.
            await Teclar(validar, "Valor", "15000");
            await Digitar(validar, "SenhaCartao", "246810");
            await TocarTexto(validar, "Confirmar Transferência");

            var transferir = await Esperar<OtherServicesTransferLimitPage>();
            var vm = VM<OtherServicesTransferLimitPageViewModel>(transferir);
            Assert.Equal(("ANTONIO SOUZA LIMA", "6062.8200.0000.0045", "150,00 (Reais)"),
                await NoPrincipal(() => (vm.Transferencia.NomeClienteDestino, vm.Transferencia.NumeroCartaoDestino, vm.Transferencia.Valor)));
            Assert.Empty(Servidor.Dados.Transferencias);

            Dialogos.ConfirmAnswers.Enqueue(true);
            await Executar(vm.TransferCommand);

            await EsperarAviso("Transferência Realizada");
            // After success the app returns to a fresh validation page with an empty destination.
            validar = await Esperar<OtherServicesValidateTransferLimitPage>();
            Assert.Equal("", await NoPrincipal(() => VM<OtherServicesValidateTransferLimitPageViewModel>(validar).NumeroCartaoDestino));
            // 150 moves between the cards. Maria's monthly limit goes from 5000 to 4850 and her
            // available amount from 4459.15 to 4309.15, while Antonio's limit reaches 3150.
            Assert.Equal((4850m, 4309.15m), (Servidor.Dados.BuscarCartao(Maria).cliente.LimiteMes, Servidor.Dados.BuscarCartao(Maria).cliente.Disponivel));
            Assert.Equal((3150m, 3054.60m), (Servidor.Dados.BuscarCartao(Antonio).cliente.LimiteMes, Servidor.Dados.BuscarCartao(Antonio).cliente.Disponivel));
        }

        [Theory]
        [InlineData("606282", "15000", "246810", "Número de cartão inválido.")]
        [InlineData(Antonio, "10", "246810", "Valor deve ter mínimo de 3 dígitos.")]
        [InlineData(Antonio, "15000", "2468", "Senha inválida.")]
        [InlineData("6062820000000037", "15000", "246810", "O cartão de destino é da mesma conta")]
        public async Task Limit_transfer_refuses_a_wrong_card_amount_or_password(string numero, string valor, string senha, string aviso)
        {
            await Entrar(Maria, "246810");
            var validar = await AbrirServico<OtherServicesValidateTransferLimitPage>("Transf.Limite");

            await Teclar(validar, "Numero", numero);
            await Teclar(validar, "Valor", valor);
            await Digitar(validar, "SenhaCartao", senha);
            await TocarTexto(validar, "Confirmar Transferência");

            await EsperarAviso(aviso);
            Assert.IsType<OtherServicesValidateTransferLimitPage>(await NoPrincipal(() => PaginaAtual()));
            Assert.Equal(5000m, Servidor.Dados.BuscarCartao(Maria).cliente.LimiteMes);
        }

        [Fact]
        public async Task Synchronization_sends_the_new_push_token_to_the_server()
        {
            await Entrar(Maria, "246810");
            var pagina = await AbrirServico<OtherServicesSynchronizationPage>("Sincronização");

            // Sync sends the app's current notification token, and the server must end up holding
            // the same non-empty value.
            await Executar(VM<OtherServicesSynchronizationPageViewModel>(pagina).SyncCommand);

            await EsperarAviso("Sincronização realizada com sucesso !!!");
            Assert.False(string.IsNullOrEmpty(Acesso.TokenNotification));
            Assert.Equal(Acesso.TokenNotification, Servidor.Dados.BuscarCartao(Maria).cliente.Token);
        }

        [Fact]
        public async Task External_link_tile_opens_the_client_link_in_the_browser()
        {
            await Entrar(Maria, "246810");
            var pagina = await AbrirOutrosServicos();

            // Tapping the tile opens the client's link through Xamarin.Essentials.Browser, which
            // is recorded in Browser.Opened, and the app does not navigate away.
            await TocarTexto(pagina, "Clube de beneficios");

            Assert.Equal(new[] { "https://www.example.com/beneficios" }, Xamarin.Essentials.Browser.Opened.Select(u => u.OriginalString));
            Assert.IsType<OtherServicesPage>(await NoPrincipal(() => PaginaAtual()));
        }

        [Fact]
        public async Task Home_from_a_service_page_goes_back_to_the_greeting_page()
        {
            await Entrar(Maria, "246810");
            await AbrirServico<OtherServicesChangePWDPage>("Alterar Senha");

            // Home from a pushed service page must reset navigation to a GreetingPage that is the
            // only entry in its stack.
            await Menu("Principal");

            var inicio = await Esperar<GreetingPage>();
            Assert.Single(await NoPrincipal(() => inicio.Navigation.NavigationStack.ToList()));
        }

        #region Ajudantes

        /// <summary>
        /// Fills the three unlock fields in order: card number, CPF, and birth date as ddMMyyyy
        /// digits.
        /// </summary>
        static async Task PreencherDesbloqueio(Page pagina, string numero, string cpf, string nascimento)
        {
            await Teclar(pagina, "Numero", numero);
            await Teclar(pagina, "CPF", cpf);
            await Teclar(pagina, "Nascimento", nascimento);
        }

        #endregion
    }
}
