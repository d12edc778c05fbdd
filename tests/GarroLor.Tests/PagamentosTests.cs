/*
 * Runs the payment flows end to end: a purchase authorised from a store list, a payment from a
 * store QR code read by the camera, a boleto paid from a pasted or scanned code, a Pix to a typed
 * key, and the saved receipts list. Each test logs in as Maria, moves through pages from the menu
 * or tiles, answers confirmations from Dialogos.ConfirmAnswers, and checks Servidor.Dados
 * alongside the view models. What the camera reads is set beforehand through
 * QrBarcodeScanning.InFrontOfCamera. Sharing and the clipboard go through the Xamarin.Essentials
 * classes the tests inspect. Maria's available amount starts at 4459.15, so each debit is checked
 * as that figure minus the value and any fee.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GarroLor.Custom;
using GarroLor.ViewModels;
using GarroLor.Views;
using WsInterfaceAtendimento;
using Xamarin.Forms;
using Xunit;
using static GarroLor.Tests.Aparelho;

namespace GarroLor.Tests
{
    /// <summary>Payments: purchase authorisation without a QR code, with a store QR code, the receipt page, boleto, Pix
    /// and the saved receipts, from the menu and the
    /// OtherServicesPage tiles, against the back-end stand-in.</summary>
    public class PagamentosTests
    {
        /// <summary>
        /// Password of the Maria card; PagarComQrCode logs in with it too.
        /// </summary>
        const string Maria = "6062820000000029", SenhaMaria = "246810";

        /// <summary>
        /// Looks the client up again on every read, so each assertion sees the server's current
        /// values rather than an earlier snapshot.
        /// </summary>
        static Cliente ClienteMaria => Servidor.Dados.BuscarCartao(Maria).cliente;

        [Fact]
        public async Task Purchase_without_QR_lists_the_stores_pays_the_searched_store_and_shows_the_receipt()
        {
            await Entrar(Maria, SenhaMaria);
            var pagina = await AbrirServico<OtherServicesPurchaseAuthorizationPage>("Pagto Sem QRCode");
            var vm = VM<OtherServicesPurchaseAuthorizationPageViewModel>(pagina);
            // The store list loads asynchronously, and all five stores must be present before
            // searching.
            await Esperar(() => vm.FilteredLojasCollection?.Count == 5, "as 5 lojas que aceitam o app");

            // Searching for moda filters the list so that index 0 is that store. Choosing it loads
            // its six installment plans, and index 2 is three installments.
            await NoPrincipal(() => vm.SearchText = "moda");
            await Executar(vm.SearchCommand);
            await NoPrincipal(() => pagina.FindByName<Picker>("pckLoja1").SelectedIndex = 0);
            await Esperar(() => vm.ParcelamentosCollection?.Count == 6, "os 6 parcelamentos da loja");
            await NoPrincipal(() => pagina.FindByName<Picker>("pckParcelamento1").SelectedIndex = 2);
            // 15000 is typed as cents and becomes R$ 150,00.
            await Teclar(pagina.FindByName<Entry>("Numero"), "15000");
            await Digitar(pagina, "SenhaCartao", SenhaMaria);
            Dialogos.ConfirmAnswers.Enqueue(true);
            await Executar(vm.InstallCommand);

            var recibo = VM<OtherServicesPayQrCodeConfirmationPageViewModel>(await Esperar<OtherServicesPayQrCodeConfirmationPage>());
            Assert.Contains(Avisos(), a => a.Contains("valor de R$ 150,00, referente a transação no estabelecimento LOJA MODA VIVA, em 3 vez(es)"));
            var autorizacao = Assert.Single(Servidor.Dados.Autorizacoes);
            // The server stores the store code as Descricao, three installments, qrcode N for a
            // payment made without a code, and the amount. The available amount drops from 4459.15
            // to 4309.15.
            Assert.Equal(("105", "3", "N", 150m), (autorizacao.Descricao, autorizacao.Campos["parcelas"], autorizacao.Campos["qrcode"], autorizacao.Valor));
            Assert.Equal(4459.15m - 150m, ClienteMaria.Disponivel);
            // This flow uses the same receipt page, which still flags a QR receipt; its
            // authorisation and receipt fields must carry the server's code and id.
            Assert.Equal((true, "LOJA MODA VIVA (90.817.263/0002-60)", "R$ 150,00", "3", autorizacao.Codigo, autorizacao.Id),
                (recibo.IsComprovanteQrCode, recibo.LojaFormatada, recibo.Valor, recibo.Parcelas, recibo.Autorizacao, recibo.Comprovante));
        }

        /// <summary>
        /// Rows: an empty password, a two-digit amount, and a wrong password the server refuses.
        /// Nothing is authorised and the page stays. Store index 1 has a single plan, which the
        /// wait on ParcelamentoSelected relies on.
        /// </summary>
        [Theory]
        [InlineData("15000", "", "Preencha todos os campos.")]
        [InlineData("12", SenhaMaria, "Campo de valor deve ter mínimo de 3 dígitos.")]
        [InlineData("15000", "999999", "Transação de Pagamento Não Autorizada: Senha inválida")]
        public async Task Purchase_without_QR_is_not_sent_or_is_refused_with_the_apps_message(string valor, string senha, string aviso)
        {
            await Entrar(Maria, SenhaMaria);
            var pagina = await AbrirServico<OtherServicesPurchaseAuthorizationPage>("Pagto Sem QRCode");
            var vm = VM<OtherServicesPurchaseAuthorizationPageViewModel>(pagina);
            await Esperar(() => vm.FilteredLojasCollection?.Count == 5, "as lojas");
            await NoPrincipal(() => pagina.FindByName<Picker>("pckLoja1").SelectedIndex = 1);
            await Esperar(() => vm.ParcelamentoSelected != null, "o parcelamento único da farmácia");
            await Teclar(pagina.FindByName<Entry>("Numero"), valor);
            await Digitar(pagina, "SenhaCartao", senha);
            Dialogos.ConfirmAnswers.Enqueue(true);

            await Executar(vm.InstallCommand);

            await EsperarAviso(aviso);
            Assert.Empty(Servidor.Dados.Autorizacoes);
            Assert.Equal(4459.15m, ClienteMaria.Disponivel);
            Assert.IsType<OtherServicesPurchaseAuthorizationPage>(await NoPrincipal(PaginaAtual));
        }

        [Fact]
        public async Task Pay_with_a_complete_store_QR_code_fixes_amount_and_installments_and_debits_the_limit()
        {
            // The code's fields are store 104, amount 2590 cents and two installments. Because the
            // code fixes both values, their inputs end disabled. The debit is 25.90, it appears as
            // a purchase line in the open invoice, and the server records qrcode S.
            var (pagar, pagina) = await PagarComQrCode("loja=104;valor=2590;parc=2");
            var recibo = VM<OtherServicesPayQrCodeConfirmationPageViewModel>(pagina);

            Assert.Contains(Avisos(), a => a.StartsWith("Confirmação da Loja:") && a.Contains("RESTAURANTE SABOR CARIOCA") && a.Contains("25,90"));
            var autorizacao = Assert.Single(Servidor.Dados.Autorizacoes);
            Assert.Equal(("104", "2", "S", 25.90m), (autorizacao.Descricao, autorizacao.Campos["parcelas"], autorizacao.Campos["qrcode"], autorizacao.Valor));
            Assert.Equal(4459.15m - 25.90m, ClienteMaria.Disponivel);
            Assert.Contains(ClienteMaria.FaturaAberta.Lancamentos, l => l.Descricao.StartsWith("Compra RESTAURANTE SABOR CARIOCA") && l.Valor == 25.90m);
            Assert.Equal(("25,90", false, false), (pagar.ValorFormatado, pagar.ValorEnabled, pagar.ParcelamentoEnabled));
            Assert.Equal(("R$ 25,90", "2", autorizacao.Codigo), (recibo.Valor, recibo.Parcelas, recibo.Autorizacao));
        }

        /// <summary>
        /// A null read means the camera returned nothing, and store 103 is refused by the server.
        /// Both cases return to OtherServicesPage without an authorisation.
        /// </summary>
        [Theory]
        [InlineData(null, null)]
        [InlineData("loja=103;valor=1000;parc=1", "Transação de Pagamento Não Autorizada: QR Code inválido")]
        public async Task Pay_with_QR_returns_to_other_services_when_nothing_or_a_refused_code_is_read(string qrCode, string aviso)
        {
            await Entrar(Maria, SenhaMaria);
            // Set before the menu entry, which starts the read.
            GarroLor.Droid.QrBarcodeScanning.InFrontOfCamera = qrCode;

            await Menu("Pagto Com QRCode");

            // Waits both for the page and for the loading dialog to close, so that any refusal
            // message has already been shown.
            await Esperar(() => PaginaAtual() is OtherServicesPage && Dialogos.LoadingText == null, "a volta a Outros Serviços");
            if (aviso != null)
                await EsperarAviso(aviso);
            Assert.Empty(Servidor.Dados.Autorizacoes);
        }

        [Fact]
        public async Task Receipt_is_saved_in_the_data_folder_and_shared_then_back_goes_home_without_asking()
        {
            // Sharing writes the receipt image into AppDataDirectory and asks to share that file.
            // It also stores a row for this card in the local database, titled with today's date.
            var (_, pagina) = await PagarComQrCode("loja=107;valor=1250;parc=1");

            await TocarTexto(pagina, "Salvar e Compartilhar Comprovante");

            await Esperar(() => Xamarin.Essentials.Share.Requests.Count == 1, "o pedido de compartilhamento");
            var arquivo = Xamarin.Essentials.Share.Requests[0].File.FullPath;
            Assert.Equal(Xamarin.Essentials.FileSystem.AppDataDirectory, Path.GetDirectoryName(arquivo));
            Assert.True(File.Exists(arquivo));
            var salvo = Assert.Single(await NoPrincipal(() => new Database.DataAccess().GetComprovantes(Maria)));
            Assert.Equal(("Comprovante Pagto - " + DateTime.Today.ToString("dd/MM/yyyy"), arquivo), (salvo.Titulo, salvo.FullFilePath));

            // Counted before Back: once the receipt is shared, Back goes home without any new
            // confirmation.
            int confirmacoes = Dialogos.Confirms.Count;
            await Executar(VM<OtherServicesPayQrCodeConfirmationPageViewModel>(pagina).BackCommand);
            await Esperar<GreetingPage>();
            Assert.Equal(confirmacoes, Dialogos.Confirms.Count);
        }

        [Fact]
        public async Task Receipt_back_without_sharing_asks_first_and_stays_when_the_user_cancels()
        {
            var (_, pagina) = await PagarComQrCode("loja=107;valor=1250;parc=1");
            var vm = VM<OtherServicesPayQrCodeConfirmationPageViewModel>(pagina);

            // The first Back finds no queued answer, so it shows the warning and stays on the
            // page; the second is answered yes and goes home with nothing saved.
            await Executar(vm.BackCommand);
            await EsperarAviso("Ao voltar sem compartilhar, você NÃO irá salvar esse comprovante de pagamento. Confirma ?");
            Assert.Same(pagina, await NoPrincipal(PaginaAtual));

            Dialogos.ConfirmAnswers.Enqueue(true);
            await Executar(vm.BackCommand);
            await Esperar<GreetingPage>();
            Assert.Empty(await NoPrincipal(() => new Database.DataAccess().GetComprovantes(Maria)));
        }

        [Fact]
        public async Task Boleto_pasted_is_read_from_the_server_paid_with_the_password_and_debited_with_the_fee()
        {
            // Builds a barcode from a bank, a due date ten days ahead, an amount and a last
            // argument. CodigoBoleto.Linha turns it into the typed line and Formatar lays that
            // out; the result goes on the clipboard for PasteTextCommand.
            string barras = CodigoBoleto.CodigoBarras("341", DateTime.Today.AddDays(10), 180.75m, "55501");
            await Entrar(Maria, SenhaMaria);
            await Xamarin.Essentials.Clipboard.SetTextAsync(CodigoBoleto.Formatar(CodigoBoleto.Linha(barras)));
            await Menu("Pagamento de Contas");
            var inicio = await Esperar<OtherServicesBillPaymentStartPage>();
            var colar = VM<OtherServicesBillPaymentStartPageViewModel>(inicio);

            await Executar(colar.PasteTextCommand);
            await Esperar(() => colar.LinhaDigitavel != null, "a linha colada");
            await TocarTexto(inicio, "Continuar");
            var pagina = await Esperar<OtherServicesPayBarCodePage>();
            var vm = VM<OtherServicesPayBarCodePageViewModel>(pagina);
            // Continuing asks the server for the boleto. Its values are read only after the
            // loading dialog closes.
            await EsperarAviso("Boleto recuperado com sucesso.");
            await Esperar(() => Dialogos.LoadingText == null, "os valores do boleto");
            Assert.Equal(("ENERGIA PAULISTA S.A.", "R$ 180,75", "R$ 180,75"), (vm.Boleto.Beneficiario, vm.ValorOriginalFormatado, vm.ValorBoletoFormatado));
            await Digitar(pagina, "SenhaCartao", SenhaMaria);
            Dialogos.ConfirmAnswers.Enqueue(true);
            await Executar(vm.PayCommand);

            var recibo = VM<OtherServicesPayQrCodeConfirmationPageViewModel>(await Esperar<OtherServicesPayQrCodeConfirmationPage>());
            // A fee of 2.50 is announced and debited on top: 4459.15 - 180.75 - 2.50 = 4275.90.
            // The server records the paid value without the fee.
            Assert.Contains(Avisos(), a => a.Contains("Será cobrada a tarifa de R$ 2,50"));
            var boleto = Assert.Single(Servidor.Dados.Boletos);
            Assert.Equal((barras, 180.75m), (boleto.CodigoBarras, boleto.ValorPago));
            Assert.Equal(4459.15m - 180.75m - 2.50m, ClienteMaria.Disponivel);
            Assert.True(recibo.IsComprovanteBoleto);
            Assert.Contains("ENERGIA PAULISTA S.A.", recibo.Comprovante);
        }

        [Fact]
        public async Task Boleto_scanned_with_the_camera_opens_the_pay_page_with_the_boleto_data()
        {
            string barras = CodigoBoleto.CodigoBarras("237", DateTime.Today.AddDays(3), 99.90m, "777");
            await Entrar(Maria, SenhaMaria);
            await Menu("Pagamento de Contas");
            var inicio = VM<OtherServicesBillPaymentStartPageViewModel>(await Esperar<OtherServicesBillPaymentStartPage>());
            // The barcode is set after the start page opens and before the scan command runs.
            GarroLor.Droid.QrBarcodeScanning.InFrontOfCamera = barras;

            await Executar(inicio.ScanBarCodeCommand);

            var vm = VM<OtherServicesPayBarCodePageViewModel>(await Esperar<OtherServicesPayBarCodePage>());
            Assert.Equal(("ESCOLA MONTEIRO LOBATO LTDA", "Bradesco"), (vm.Boleto.Beneficiario, vm.Boleto.BancoEmissor));
            // The server looks the boleto up by the scanned barcode, and that fills the
            // beneficiary and the issuing bank.
            Assert.Equal(barras, Assert.Single(Servidor.Dados.Boletos).CodigoBarras);
        }

        [Fact]
        public async Task Boleto_payment_the_server_does_not_answer_shows_the_error_and_stays_on_the_page()
        {
            await Entrar(Maria, SenhaMaria);
            await Menu("Pagamento de Contas");
            var inicio = VM<OtherServicesBillPaymentStartPageViewModel>(await Esperar<OtherServicesBillPaymentStartPage>());
            GarroLor.Droid.QrBarcodeScanning.InFrontOfCamera = CodigoBoleto.CodigoBarras("237", DateTime.Today.AddDays(3), 99.90m, "777");
            await Executar(inicio.ScanBarCodeCommand);
            var pagina = await Esperar<OtherServicesPayBarCodePage>();
            await Esperar(() => Dialogos.LoadingText == null, "os valores do boleto");
            await Digitar(pagina, "SenhaCartao", SenhaMaria);

            // The server is stopped only after the boleto values have loaded, so only the payment
            // request fails. The page must stay, with a message and nothing in Falhas.
            Servidor.Stop();
            Dialogos.ConfirmAnswers.Enqueue(true);
            await TocarTexto(pagina, "Efetuar Pagamento");

            await EsperarAviso("Não foi possível efetuar o pagamento. Tente novamente.");
            Assert.Empty(Falhas);
            Assert.IsType<OtherServicesPayBarCodePage>(await NoPrincipal(() => PaginaAtual()));
        }

        [Theory]
        [InlineData("", "É preciso fornecer a Linha digitável para prosseguir.")]
        [InlineData("34191.09008 63571.277308", "A linha digitável precisa estar em um formato correto e conter no mínimo 48 caracteres.")]
        [InlineData("34191.09008 63571.277308 71444.640008 5 94610000018075 34191", "A linha digitável fornecida é inválida. Contêm um tamanho superior a 60 caracteres.")]
        [InlineData("34191.09008 63571.277308 71444.640008 5 946100000180A", "A linha digitável está incorreta. Precisa estar em um formato de texto válido.")]
        public async Task Boleto_line_with_the_wrong_length_or_characters_is_refused_before_the_server(string linha, string aviso)
        {
            await Entrar(Maria, SenhaMaria);
            await Menu("Pagamento de Contas");
            var pagina = await Esperar<OtherServicesBillPaymentStartPage>();
            // The text is set directly on the single CustomBoletoEntry rather than typed.
            await NoPrincipal(() => Descendentes(pagina).OfType<CustomBoletoEntry>().Single().Text = linha);

            await TocarTexto(pagina, "Continuar");

            await EsperarAviso(aviso);
            Assert.Empty(Servidor.Dados.Boletos);
        }

        [Fact]
        public async Task Pix_to_a_CPF_key_confirms_the_payee_takes_the_password_debits_and_saves_the_shared_receipt()
        {
            await Entrar(Maria, SenhaMaria);
            // The key is a CPF, and 5000 cents is 50,00. The first yes confirms the payee the
            // server names; the second, queued later, confirms the payment.
            var inicio = await IniciarPix("12345678909", "5000");
            Dialogos.ConfirmAnswers.Enqueue(true);
            await TocarTexto(inicio, "Continuar");

            var efetivar = await Esperar<OtherServicesPixEffectPaymentPage>();
            var vm = VM<OtherServicesPixEffectPaymentPageViewModel>(efetivar);
            Assert.Contains(Avisos(), a => a.StartsWith("A chave pertence ao recebedor:") && a.Contains("JOAO DA SILVA SANTOS") && a.Contains("CPF: 123.456.789-09"));
            Assert.Equal("Transferir para a chave CPF", vm.TipoChaveButton);
            // The password entry on this page is found by StyleId rather than by name.
            await NoPrincipal(() => Descendentes(efetivar).OfType<Entry>().Single(e => e.StyleId == "Senha").Text = SenhaMaria);
            Dialogos.ConfirmAnswers.Enqueue(true);
            await Executar(vm.EfetuarPixCommand);

            var recibo = await Esperar<OtherServicesPixConfirmationPage>();
            var rvm = VM<OtherServicesPixConfirmationPageViewModel>(recibo);
            var pix = Assert.Single(Servidor.Dados.PixEnviados);
            Assert.Equal(("123.456.789-09", 50m), (pix.Descricao, pix.Valor));
            // A fee of 1 is charged: 4459.15 - 50 - 1 = 4408.15. The server stores the formatted
            // CPF as the description.
            Assert.Equal(4459.15m - 50m - 1m, ClienteMaria.Disponivel);
            Assert.Equal(("50,00", "123.456.789-09", "JOAO DA SILVA SANTOS", pix.Id), (rvm.ValorPixFormatado, rvm.ChavePix, rvm.Pix.NomeBeneficiario, rvm.Pix.PixId));

            await TocarTexto(recibo, "Salvar e Compartilhar Comprovante");
            await Esperar(() => Xamarin.Essentials.Share.Requests.Count == 1, "o pedido de compartilhamento");
            var salvo = Assert.Single(await NoPrincipal(() => new Database.DataAccess().GetComprovantes(Maria)));
            Assert.Equal("Comprovante Pix - " + DateTime.Today.ToString("dd/MM/yyyy"), salvo.Titulo);
            Assert.True(File.Exists(Xamarin.Essentials.Share.Requests[0].File.FullPath));
        }

        [Theory]
        [InlineData("27193548000151", "SUPERMERCADO BOM PRECO LTDA", "CNPJ: 27.193.548/0001-51")]
        [InlineData("11912345678", "CARLA MENDES", "Celular: (11) 91234-5678")]
        [InlineData("padaria@example.com", "PADARIA PAO QUENTE LTDA", "Email: padaria@example.com")]
        [InlineData("7d9f0335-8dcc-4054-9bf9-0c5b1a6f8e21", "INSTITUTO ESPERANCA", "Aleatoria: 7d9f0335")]
        public async Task Pix_key_kind_is_detected_from_the_typed_key_and_the_server_names_the_payee(string chave, string recebedor, string tipoEChave)
        {
            await Entrar(Maria, SenhaMaria);
            var inicio = await IniciarPix(chave, "1000");

            await TocarTexto(inicio, "Continuar");

            await EsperarAviso(recebedor);
            Assert.Contains(Avisos(), a => a.Contains(tipoEChave));
            await Esperar(() => Dialogos.LoadingText == null, "o fim da consulta");
            Assert.Same(inicio, await NoPrincipal(PaginaAtual));
            Assert.Empty(Servidor.Dados.PixEnviados);
        }

        [Theory]
        [InlineData("", "5000", "É preciso fornecer a Chave Pix para prosseguir.")]
        [InlineData("12345678909", "", "É preciso fornecer o campo valor para prosseguir.")]
        [InlineData("12345678909", "50", "Campo de valor deve ter mínimo de 3 dígitos.")]
        [InlineData("12345678909", "000", "Campo de valor deve ser maior que 0 (zero).")]
        [InlineData("99999999999", "5000", "ATENÇÃO: Chave Pix não encontrada")]
        public async Task Pix_start_refuses_a_missing_key_or_amount_and_an_unknown_key(string chave, string valor, string aviso)
        {
            await Entrar(Maria, SenhaMaria);
            var inicio = await IniciarPix(chave, valor);

            await TocarTexto(inicio, "Continuar");

            await EsperarAviso(aviso);
            Assert.DoesNotContain(Avisos(), a => a.StartsWith("A chave pertence ao recebedor"));
        }

        [Fact]
        public async Task Proof_of_payments_lists_this_cards_receipts_newest_first_and_shares_the_tapped_one()
        {
            await Entrar(Maria, SenhaMaria);
            await NoPrincipal(() =>
            {
                var dados = new Database.DataAccess();
                // Three receipts dated 3, 1 and 2 days back. The one on card 0037 must be left
                // out, and the other two listed newest first.
                foreach (var (titulo, cartao, dias) in new[] { ("Antigo", Maria, -3), ("Outro cartão", "6062820000000037", -1), ("Recente", Maria, -2) })
                    dados.InsertComprovante(new DatabaseModels.Comprovante { Titulo = titulo, Cartao = cartao, DataCadastro = DateTime.Now.AddDays(dias), FileName = titulo + ".png", FullFilePath = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, titulo + ".png") });
            });
            var servicos = await AbrirOutrosServicos();

            await TocarTexto(servicos, "Comprovantes Pagto");

            var pagina = await Esperar<OtherServicesProofPaymentsPage>();
            var vm = VM<OtherServicesProofPaymentsPageViewModel>(pagina);
            Assert.Equal(new[] { "Recente", "Antigo" }, vm.ComprovantesCollection.Select(c => c.Titulo));
            // Tapping row 1, the older receipt, shares its own file.
            await NoPrincipal(() => Descendentes(pagina).OfType<ListView>().Single().NotifyRowTapped(1, cell: null));
            await Esperar(() => Xamarin.Essentials.Share.Requests.Count == 1, "o compartilhamento");
            Assert.EndsWith("Antigo.png", Xamarin.Essentials.Share.Requests[0].File.FullPath);
        }

        [Fact]
        public async Task Proof_of_payments_with_no_receipt_tells_so_and_goes_back()
        {
            await Entrar(Maria, SenhaMaria);
            var servicos = await AbrirOutrosServicos();

            await TocarTexto(servicos, "Comprovantes Pagto");

            await EsperarAviso("Não existem comprovantes de pagamento até o momento.");
            // With no receipts the page warns and goes back to the services page it was opened
            // from.
            await Esperar(() => PaginaAtual() == servicos, "a volta a Outros Serviços");
        }

        #region Ajudantes

        /// <summary>Logs in as Maria, pays the store QR code in front of the camera (menu Pagto Com QRCode, store
        /// confirm, password, confirm); returns the pay page's view model and the receipt page.</summary>
        static async Task<(OtherServicesPayQrCodePageViewModel, OtherServicesPayQrCodeConfirmationPage)> PagarComQrCode(string qrCode)
        {
            // The flag is static and outlives each test; the receipt tests that check whether Back
            // asks depend on it starting false.
            OtherServicesPayQrCodeConfirmationPageViewModel.ComprovanteGerado = false;   // as in a new process
            await Entrar(Maria, SenhaMaria);
            GarroLor.Droid.QrBarcodeScanning.InFrontOfCamera = qrCode;
            // This yes answers the store confirmation shown after the code is read; the second,
            // queued before PayCommand, confirms the payment.
            Dialogos.ConfirmAnswers.Enqueue(true);
            await Menu("Pagto Com QRCode");
            var pagina = await Esperar<OtherServicesPayQrCodePage>();
            var vm = VM<OtherServicesPayQrCodePageViewModel>(pagina);
            // The page is ready once the store is shown, an installment is chosen and loading has
            // ended.
            await Esperar(() => vm.MostrarLoja && vm.ParcelamentoSelected != null && Dialogos.LoadingText == null, "a loja confirmada e o parcelamento");
            await Digitar(pagina, "SenhaCartao", SenhaMaria);
            Dialogos.ConfirmAnswers.Enqueue(true);
            await Executar(vm.PayCommand);
            return (vm, await Esperar<OtherServicesPayQrCodeConfirmationPage>());
        }

        /// <summary>Opens Pix from the menu and types the key and the amount.</summary>
        static async Task<OtherServicesPixPaymentStartPage> IniciarPix(string chave, string valor)
        {
            await Menu("Transferência Pix");
            var pagina = await Esperar<OtherServicesPixPaymentStartPage>();
            var entrada = await NoPrincipal(() => Descendentes(pagina).OfType<CustomChavePixEntry>().Single());
            await NoPrincipal(() => entrada.Text = chave);
            // the entry masks the key half a second after the last key press (a timer that posts the new text)
            await Task.Delay(600);
            // 600 ms exceeds the half-second timer, and these two empty NoPrincipal calls give the
            // main thread turns to apply the posted text before the amount is typed.
            await NoPrincipal(() => { });
            await NoPrincipal(() => { });
            await Teclar(await NoPrincipal(() => Descendentes(pagina).OfType<CustomDoubleEntry>().Single()), valor);
            return pagina;
        }


        #endregion
    }
}
