/*
 * Drives the app's card-details screens end to end, checking what the view models expose, the
 * alerts shown and the clipboard. Each test logs in from scratch through AbrirDetalhes, which
 * waits for the invoices tab and its list. From there the test either switches tab or opens the
 * closed invoice through AbrirFaturaFechada. Some tests change the server's data for the client
 * after a page has loaded but before running a command. That way the app's copy is stale while the
 * server's answer to the command differs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GarroLor.ViewModels;
using GarroLor.Views;
using WsInterfaceAtendimento;
using Xunit;
using static GarroLor.Tests.Aparelho;
using ClienteServidor = WsInterfaceAtendimento.Cliente;

namespace GarroLor.Tests
{
    /// <summary>The card details tabs: invoices, last entries, points and carnês.</summary>
    public class DetalhesCartaoTests
    {
        /// <summary>
        /// Card number and password used for every login here; the server data must hold this card
        /// with this password for the login to reach the home page.
        /// </summary>
        const string Maria = "6062820000000029", SenhaMaria = "246810";

        /// <summary>
        /// Looked up on each access, so a test that assigns through it changes the record the
        /// server answers from, not a copy held by the app.
        /// </summary>
        static ClienteServidor ClienteMaria => Servidor.Dados.BuscarCartao(Maria).cliente;

        /// <summary>Logs in as Maria and opens the card details (invoices tab) from the home page.</summary>
        static async Task<InvoicesPage> AbrirDetalhes(Action<ClienteServidor> preparar = null)
        {
            var inicio = await Tela.EntrarCom(Maria, SenhaMaria, preparar);
            await TocarTexto(inicio, "Ver Detalhes do Cartão");
            var faturas = await Esperar<InvoicesPage>();
            // Esperar<InvoicesPage> only waits for the bound view model, and the invoices arrive
            // later, so this second wait keeps tests from reading a null list.
            await Esperar(() => VM<InvoicesPageViewModel>(faturas).FaturasCollection != null, "as faturas");
            return faturas;
        }

        /// <summary>Opens the closed invoice with the boleto line and Pix (the second of the list).</summary>
        static async Task<InvoicePageViewModel> AbrirFaturaFechada()
        {
            var faturas = await AbrirDetalhes();
            // Index 1 is the closed invoice: the list is ordered 202612, 202611, 202610, so this
            // opens 202611, the sequence the tests below look up on the server.
            await Tela.TocarItem(faturas, VM<InvoicesPageViewModel>(faturas).FaturasCollection[1]);
            var vm = VM<InvoicePageViewModel>(await Esperar<InvoicePage>());
            // GridVisible is used as the sign that the entries have loaded; the assertions on
            // entries and buttons depend on it.
            await Esperar(() => vm.GridVisible, "os lançamentos");
            return vm;
        }

        [Fact]
        public async Task Invoices_tab_lists_the_invoices_with_the_open_one_first()
        {
            var vm = VM<InvoicesPageViewModel>(await AbrirDetalhes());

            // Newest first, so index 0 is the open invoice and FaturaAberta must match it.
            Assert.Equal(new[] { "202612", "202611", "202610" }, vm.FaturasCollection.Select(f => f.SequencialFatura));
            Assert.Equal("Aberta", vm.FaturaAberta.FaseFatura);
            Assert.True(vm.FrameIsVisible);
            await EsperarAviso("Faturas recuperadas com sucesso.");
        }

        [Fact]
        public async Task Tapping_a_closed_invoice_shows_its_entries_and_buttons()
        {
            var vm = await AbrirFaturaFechada();

            Assert.Equal("Fatura Fechada", vm.InvoiceTitle);
            Assert.Equal(4, vm.LancamentosCollection.Count);
            Assert.True(vm.CopyToClipboardVisible);
            Assert.True(vm.CopyPixToClipboardVisible);
            Assert.True(vm.SendInvoiceByEmailVisible);
            Assert.True(vm.ParcelarFaturaVisible);
            Assert.True(vm.PDFViewVisible);
            await EsperarAviso("Lançamentos recuperados com sucesso.");
        }

        [Fact]
        public async Task Copying_the_boleto_line_registers_it_first_and_puts_it_on_the_clipboard()
        {
            var vm = await AbrirFaturaFechada();

            await Executar(vm.ClipboardCommand);

            // The raw line from the server data is 47 characters, while the alert and the
            // clipboard both carry the CodigoBoleto.Formatar form, so the test compares the
            // formatted text.
            var linha = ClienteMaria.Faturas.Single(f => f.Seq == "202611").Linha;
            Assert.Equal(47, linha.Length);
            await EsperarAviso($"Linha Digitável: A linha digitável {CodigoBoleto.Formatar(linha)} foi copiada com sucesso.");
            Assert.Equal(CodigoBoleto.Formatar(linha), await Xamarin.Essentials.Clipboard.GetTextAsync());
        }

        [Fact]
        public async Task Copying_the_boleto_line_of_a_paid_invoice_shows_the_servers_alert()
        {
            var vm = await AbrirFaturaFechada();
            // Marked paid on the server only after the invoice page loaded, so the copy button is
            // still shown but the server's answer to the copy changes.
            ClienteMaria.Faturas.Single(f => f.Seq == "202611").Pagamentos = 10000m;

            await Executar(vm.ClipboardCommand);

            await EsperarAviso("Esta fatura já está paga");
            // Iniciar sets the clipboard to null at start, so null here means nothing was copied
            // during the test.
            Assert.Null(await Xamarin.Essentials.Clipboard.GetTextAsync());
        }

        [Fact]
        public async Task Copying_the_Pix_code_puts_it_on_the_clipboard()
        {
            var vm = await AbrirFaturaFechada();

            await Executar(vm.ClipboardPixCommand);

            await EsperarAviso($"Pix Copia e Cola: O código do Pix {vm.Fatura.QRCodePix} foi copiado com sucesso");
            Assert.Equal(vm.Fatura.QRCodePix, await Xamarin.Essentials.Clipboard.GetTextAsync());
            Assert.StartsWith("000201", vm.Fatura.QRCodePix);
        }

        [Fact]
        public async Task Emailing_the_invoice_sends_it_to_the_clients_address()
        {
            var vm = await AbrirFaturaFechada();

            await Executar(vm.MailingInvoiceCommand);

            await EsperarAviso("Atenção: Fatura enviada com sucesso para o email maria.silva@example.com.");
            // Exactly one email request must be recorded, and its Id is the invoice's sequence.
            Assert.Equal("202611", Assert.Single(Servidor.Dados.FaturasPorEmail).Id);
        }

        [Fact]
        public async Task Invoice_PDF_is_fetched_from_the_server_and_shown()
        {
            var vm = await AbrirFaturaFechada();

            await Executar(vm.VisualizarPDFCommand);

            var pdf = VM<PdfWebViewPageViewModel>(await Esperar<PdfWebViewPage>());
            await Esperar(() => pdf.PdfDocumentStream != null, "o PDF");
            // The first six bytes of the stream are compared with the ASCII PDF header, which
            // shows real PDF content reached the view model.
            var cabecalho = new byte[6];
            pdf.PdfDocumentStream.Read(cabecalho, 0, 6);
            Assert.Equal("%PDF-1", System.Text.Encoding.ASCII.GetString(cabecalho));
        }

        [Fact]
        public async Task Invoice_PDF_the_server_does_not_serve_shows_the_alert_and_goes_back()
        {
            var vm = await AbrirFaturaFechada();
            // Marking the invoice open on the server after the page loaded keeps the app showing
            // it as closed, while the server no longer serves its PDF.
            ClienteMaria.Faturas.Single(f => f.Seq == "202611").Fase = "Aberta";

            await Executar(vm.VisualizarPDFCommand);

            await EsperarAviso("Não foi possível abrir o PDF. Tente novamente. Se o problema persistir, informe o suporte.");
            // After the alert, the app must be back on the invoice page rather than left on the
            // PDF view.
            await Esperar<InvoicePage>();
        }

        [Fact]
        public async Task Installment_simulation_lists_the_options_for_the_invoice()
        {
            var vm = await AbrirFaturaFechada();

            await Executar(vm.ParcelarFaturaCommand);

            var parc = VM<OtherServicesInvoiceInstallmentPageViewModel>(await Esperar<OtherServicesInvoiceInstallmentPage>());
            await Esperar(() => parc.ParcelamentosCollection != null, "os parcelamentos");
            Assert.Equal(11, parc.ParcelamentosCollection.Count);
            // The due date is computed from today, so the text matches on any run day; on the 10th
            // of a month it must name the 15th.
            Assert.StartsWith("Simulação do parcelamento da fatura com vencimento em " + DateTime.Today.AddDays(5).ToString("dd/MM/yyyy"), parc.Aviso);
            await EsperarAviso("Atenção: O parcelamento é apenas da fatura atual, não inclui lançamentos futuros, não muda a data do seu vencimento e só será contratado se o pagamento for realizado até o dia " + DateTime.Today.AddDays(5).ToString("dd/MM/yyyy"));
        }

        [Fact]
        public async Task Last_entries_tab_shows_the_entries_and_the_daily_average()
        {
            await AbrirDetalhes();

            // Switches the details tab to the last-entries page, which loads its own data and is
            // then awaited with its view model bound.
            await Tela.Aba<LastEntriesPage>();

            var vm = VM<LastEntriesPageViewModel>(await Esperar<LastEntriesPage>());
            await Esperar(() => vm.UltimosLancamentosCollection != null, "os lançamentos");
            Assert.Equal(6, vm.UltimosLancamentosCollection.Count);
            // Purchases of the last 30 days: 120,50 + 150,00 + 210,35 + 45,00 = 525,85 / 30
            Assert.Equal("Últimos 30 dias - Média Consumo Diário: R$ 17,53", vm.TotalLancamentos);
            await EsperarAviso("Lançamentos recuperados com sucesso.");
        }

        [Fact]
        public async Task Points_tab_shows_the_points_with_totals()
        {
            await AbrirDetalhes();

            await Tela.Aba<PointsPage>();

            var vm = VM<PointsPageViewModel>(await Esperar<PointsPage>());
            await Esperar(() => vm.PontosCollection != null, "os pontos");
            Assert.Equal(3, vm.PontosCollection.Count);
            Assert.Equal("Pontos dos últimos 90 dias", vm.TotalPontos);
            Assert.Equal("840", vm.PontosDisponiveis);
            await EsperarAviso("Pontos recuperados com sucesso.");
        }

        [Fact]
        public async Task Carnes_tab_lists_the_carnes_and_a_tap_shows_the_installments()
        {
            await AbrirDetalhes();
            await Tela.Aba<PaymentCardsPage>();
            var carnes = await Esperar<PaymentCardsPage>();
            var vm = VM<PaymentCardsPageViewModel>(carnes);
            await Esperar(() => vm.CarnesCollection != null, "os carnês");
            Assert.Equal(2, vm.CarnesCollection.Count);
            await EsperarAviso("Carnês recuperados com sucesso.");

            // Taps the first carnê as a list item, which opens its installments page.
            await Tela.TocarItem(carnes, vm.CarnesCollection[0]);

            var parcelas = VM<PaymentCardPageViewModel>(await Esperar<PaymentCardPage>());
            await Esperar(() => parcelas.ParcelasCollection != null, "as parcelas");
            Assert.Equal(5, parcelas.ParcelasCollection.Count);
            await EsperarAviso("Parcelas recuperadas com sucesso.");
        }

        [Fact]
        public async Task Carne_installments_show_the_payment_detail_and_copy_the_line_or_the_Pix_code()
        {
            await AbrirDetalhes();
            await Tela.Aba<PaymentCardsPage>();
            var carnes = await Esperar<PaymentCardsPage>();
            var vm = VM<PaymentCardsPageViewModel>(carnes);
            await Esperar(() => vm.CarnesCollection != null, "os carnês");
            await Tela.TocarItem(carnes, vm.CarnesCollection[0]);
            var pagina = await Esperar<PaymentCardPage>();
            var parcelas = VM<PaymentCardPageViewModel>(pagina);
            await Esperar(() => parcelas.ParcelasCollection != null, "as parcelas");

            await Tela.TocarItem(pagina, parcelas.ParcelasCollection[1]);
            await EsperarAviso("Detalhes Pagamento");
            Assert.Contains(Avisos(), a => a.StartsWith("Detalhes Pagamento") && a.Contains("Banco Santander"));

            // The fourth installment is taken as the open one. Unlike the invoice, its line is
            // expected on the clipboard exactly as the view model holds it, with no formatting
            // step.
            var aberta = parcelas.ParcelasCollection[3];
            await Executar(parcelas.ClipboardCommand, aberta);
            await EsperarAviso($"Linha Digitável: A linha digitável {aberta.LinhaDigitavel} foi copiada com sucesso");
            Assert.Equal(aberta.LinhaDigitavel, await Xamarin.Essentials.Clipboard.GetTextAsync());

            await Executar(parcelas.ClipboardPixCommand, aberta);
            await EsperarAviso($"Pix Copia e Cola: O código do Pix {aberta.QRCodePix} foi copiado com sucesso");
            Assert.Equal(aberta.QRCodePix, await Xamarin.Essentials.Clipboard.GetTextAsync());
        }

        [Fact]
        public async Task Points_tab_with_no_points_says_none_was_found()
        {
            // The points are cleared before login, so the server returns none and the view model's
            // collection stays null instead of becoming empty.
            await AbrirDetalhes(c => c.Pontos.Clear());

            await Tela.Aba<PointsPage>();

            await EsperarAviso("Não foram encontrados pontos.");
            Assert.Null(VM<PointsPageViewModel>(await Esperar<PointsPage>()).PontosCollection);
        }
    }
}
