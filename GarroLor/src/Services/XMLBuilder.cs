/*
 * Builds the request bodies for the card-account service as XML strings, one static method per
 * operation, and each method returns a complete <atend> document. Every method starts with an
 * identificacao_origem block from BuildOriginIdentity, which carries the group code plus the login
 * and password copied from Resources.Parametros. It then adds an identificacao_cliente or
 * identificacao_filtro block holding that operation's fields. Many builders read the logged-in
 * client from Acesso.Cliente, and they throw a NullReferenceException if it is still null. Text
 * arguments mostly go through Escape, while the contact message is wrapped in CDATA instead.
 */
using GarroLor.DatabaseModels;
using GarroLor.Models;
using System;
using System.Security;
using System.Xml;
using Xamarin.Forms;
using static GarroLor.Resources.Resources;

namespace GarroLor.Services
{
    public static class XMLBuilder
    {
        /// <summary>
        /// These are static readonly copies, taken once from Resources.Parametros when this class's
        /// static fields initialize. Assigning new values to Parametros afterwards does not change
        /// what these builders send.
        /// </summary>
        private static readonly string _usuario = Parametros.Usuario;
        private static readonly string _senha = Parametros.Senha;
        private static readonly string _rede = Parametros.Rede;
        private static readonly string _personalizado = Parametros.Personalizado;

        /// <summary>
        /// SecurityElement.Escape replaces &lt;, &gt;, &amp;, " and ' with XML entities, so those
        /// characters appear as text rather than markup. For a null argument it returns null, and
        /// string concatenation then leaves the surrounding element empty.
        /// </summary>
        private static string Escape(string value)
        { return SecurityElement.Escape(value); }

        /// <summary>
        /// This origin header is placed first in every request: the caller's group code, followed
        /// by the copied service login and password. For grupo "G" the result starts with
        /// &lt;identificacao_origem&gt;&lt;cd_grupo&gt;G&lt;/cd_grupo&gt;.
        /// </summary>
        private static string BuildOriginIdentity(string grupo)
        { return "<identificacao_origem>" + "<cd_grupo>" + Escape(grupo) + "</cd_grupo>" + "<de_login_usu>" + Escape(_usuario) + "</de_login_usu>" + "<de_senha_usu>" + Escape(_senha) + "</de_senha_usu>" + "</identificacao_origem>"; }

        /// <summary>
        /// Builds the same header with an extra fl_transferir element after the password;
        /// BuildTransferRequest is its only caller in this class.
        /// </summary>
        private static string BuildOriginIdentity(string grupo, string flag)
        { return "<identificacao_origem>" + "<cd_grupo>" + Escape(grupo) + "</cd_grupo>" + "<de_login_usu>" + Escape(_usuario) + "</de_login_usu>" + "<de_senha_usu>" + Escape(_senha) + "</de_senha_usu>" + "<fl_transferir>" + Escape(flag) + "</fl_transferir>" + "</identificacao_origem>"; }
        /// <summary>
        /// Configuration request keyed by card number. The network and the personalization flag
        /// come from the Parametros copies rather than from Acesso, so this request needs no loaded
        /// client.
        /// </summary>
        public static string BuildConfigurationRequest(string numeroCartao, string grupo)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<nu_cartao>" + Escape(numeroCartao) + "</nu_cartao>" + "<cd_rede>" + Escape(_rede) + "</cd_rede>" + "<fl_personalizado>" + Escape(_personalizado) + "</fl_personalizado>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// Login request with the card, the escaped password, the push token and the app version.
        /// de_campos_nr is a fixed literal, and refresh defaults to N.
        /// </summary>
        public static string BuildLoginRequest(Login login, string token, string grupo, string refresh = "N")
        {
            string versao;
            // Only Android is tested: with Versao "X" the text becomes "X - Android" there and "X
            // - iOS" on every other platform.
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
            {
                versao = login.Versao + " - Android";
            }
            else
            {
                versao = login.Versao + " - iOS";
            }
            // Cartao is converted with ToString and Senha with Convert.ToString before escaping,
            // so neither of them has to be a string.
            return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<nu_cartao>" + Escape(login.Cartao.ToString()) + "</nu_cartao>" + "<de_senha>" + Escape(Convert.ToString(login.Senha)) + "</de_senha>" + "<de_token>" + Escape(token) + "</de_token>" + "<de_versao_app>" + Escape(versao) + "</de_versao_app>" + "<de_campos_nr>rg|eres|ecom</de_campos_nr>" + "<fl_refresh>" + Escape(refresh) + "</fl_refresh>" + "</identificacao_cliente>" + "</atend>";
        }
        /// <summary>
        /// Produces the same body as BuildInvoicesRequest: an empty nu_cpf, plus the network and
        /// card number from Acesso.Cliente.
        /// </summary>
        public static string BuildPaymentCardsRequest(string grupo)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + Acesso.Cliente.Rede + "</cd_rede>" + "<nu_cpf>" + "" + "</nu_cpf>" + "<nu_cartao>" + Acesso.Cliente.Cartao.Numero + "</nu_cartao>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// Uses the client stored inside parcelasCarne, not Acesso.Cliente, and needs
        /// CarneVisualizado to be set so it can supply SequencialCarne.
        /// </summary>
        public static string BuildPaymentCardEntriesRequest(ParcelasCarne parcelasCarne, string grupo)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + parcelasCarne.Cliente.Rede + "</cd_rede>" + "<cd_cliente>" + parcelasCarne.Cliente.Codigo + "</cd_cliente>" + "<nu_seq_carne>" + parcelasCarne.CarneVisualizado.SequencialCarne + "</nu_seq_carne>" + "</identificacao_cliente>" + "</atend>"; }
        public static string BuildInvoicesRequest(string grupo)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + Acesso.Cliente.Rede + "</cd_rede>" + "<nu_cpf>" + "" + "</nu_cpf>" + "<nu_cartao>" + Acesso.Cliente.Cartao.Numero + "</nu_cartao>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// Works like the payment card entries request, but reads
        /// FaturaVisualizada.SequencialFatura from lancamentosFatura.
        /// </summary>
        public static string BuildInvoicesEntriesRequest(LancamentosFatura lancamentosFatura, string grupo)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + lancamentosFatura.Cliente.Rede + "</cd_rede>" + "<cd_cliente>" + lancamentosFatura.Cliente.Codigo + "</cd_cliente>" + "<nu_seq_fatura>" + lancamentosFatura.FaturaVisualizada.SequencialFatura + "</nu_seq_fatura>" + "</identificacao_cliente>" + "</atend>"; }

        /// <summary>
        /// The date window ends today and starts qtdeDiasLancamentos days earlier, both written as
        /// dd/MM/yyyy. With 30 the start is 30 days before today, and with 0 both dates are today.
        /// The two type filters are always sent empty.
        /// </summary>
        public static string BuildLastEntriesRequest(string grupo, int qtdeDiasLancamentos)
        {
            return "<atend>" + BuildOriginIdentity(grupo) +
                "<identificacao_cliente>" + "<nu_cartao>" + Acesso.Cliente.Cartao.Numero + "</nu_cartao>" + "<data_inicial>" + DateTime.Now.AddDays(-qtdeDiasLancamentos).ToString("dd/MM/yyyy") + "</data_inicial>" + "<data_final>" + DateTime.Now.ToString("dd/MM/yyyy") + "</data_final>" + "<tp_lancto></tp_lancto>" + "<tp_extra></tp_extra>" +
                "</identificacao_cliente>" + "</atend>";
        }

        /// <summary>
        /// Uses the same window calculation with qtdeDiasPontos, without the type filters.
        /// </summary>
        public static string BuildPointsRequest(string grupo, int qtdeDiasPontos)
        {
            return "<atend>" + BuildOriginIdentity(grupo) +
                "<identificacao_cliente>" + "<nu_cartao>" + Acesso.Cliente.Cartao.Numero + "</nu_cartao>" + "<data_inicial>" + DateTime.Now.AddDays(-qtdeDiasPontos).ToString("dd/MM/yyyy") + "</data_inicial>" + "<data_final>" + DateTime.Now.ToString("dd/MM/yyyy") + "</data_final>" +
                "</identificacao_cliente>" + "</atend>";
        }

        /// <summary>
        /// Location lookups use an identificacao_filtro block holding the network and client code
        /// from Acesso.Cliente. The city, neighborhood and industry requests each narrow that
        /// filter one step further.
        /// </summary>
        public static string BuildStateRequest(string grupo)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_filtro>" + "<cd_rede>" + Acesso.Cliente.Rede + "</cd_rede>" + "<cd_cliente>" + Acesso.Cliente.Codigo + "</cd_cliente>" + "</identificacao_filtro>" + "</atend>"; }
        /// <summary>
        /// Adds the state abbreviation sg_uf to the filter.
        /// </summary>
        public static string BuildCityRequest(string grupo, string estado)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_filtro>" + "<cd_rede>" + Acesso.Cliente.Rede + "</cd_rede>" + "<cd_cliente>" + Acesso.Cliente.Codigo + "</cd_cliente>" + "<sg_uf>" + Escape(estado) + "</sg_uf>" + "</identificacao_filtro>" + "</atend>"; }
        /// <summary>
        /// The city code is an int, so it is written with ToString and needs no escaping.
        /// </summary>
        public static string BuildNneighborhoodRequest(int cidade, string grupo)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_filtro>" + "<cd_rede>" + Acesso.Cliente.Rede + "</cd_rede>" + "<cd_cliente>" + Acesso.Cliente.Codigo + "</cd_cliente>" + "<cd_munic>" + cidade.ToString() + "</cd_munic>" + "</identificacao_filtro>" + "</atend>"; }
        /// <summary>
        /// Adds the neighborhood name and a fixed fl_apenas_loja value of S.
        /// </summary>
        public static string BuildIndustryRequest(int cidade, string bairro, string grupo)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_filtro>" + "<cd_rede>" + Acesso.Cliente.Rede + "</cd_rede>" + "<cd_cliente>" + Acesso.Cliente.Codigo + "</cd_cliente>" + "<cd_munic>" + cidade.ToString() + "</cd_munic>" + "<nm_bairro>" + Escape(bairro) + "</nm_bairro>" + "<fl_apenas_loja>S</fl_apenas_loja>" + "</identificacao_filtro>" + "</atend>"; }
        /// <summary>
        /// Sends both a client block and a filter block. nm_loja is always empty, posicao and
        /// distancia go out as strings formatted by the caller, and the three flags default to N
        /// unless the caller passes another value.
        /// </summary>
        public static string BuildStoresRequest(string estado, int cidade, string bairro, int ramo, string posicao, string distancia, string grupo, string apenasAutorizadoApp = "N", string apenasCashBack = "N", string apenasDelivery = "N")
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + Acesso.Cliente.Rede + "</cd_rede>" + "<cd_cliente>" + Acesso.Cliente.Codigo + "</cd_cliente>" + "</identificacao_cliente>" + "<identificacao_filtro>" + "<cd_rede>" + Acesso.Cliente.Rede.ToString() + "</cd_rede>" + "<sg_uf>" + Escape(estado) + "</sg_uf>" + "<cd_munic>" + cidade.ToString() + "</cd_munic>" + "<nm_bairro>" + Escape(bairro) + "</nm_bairro>" + "<cd_ramo_atividade>" + ramo.ToString() + "</cd_ramo_atividade>" + "<nm_loja>" + "" + "</nm_loja>" + "<de_posicao >" + Escape(posicao) + "</de_posicao>" + "<nu_distancia>" + Escape(distancia) + "</nu_distancia>" + "<fl_autoriz_app>" + Escape(apenasAutorizadoApp) + "</fl_autoriz_app>" + "<fl_cashback>" + Escape(apenasCashBack) + "</fl_cashback>" + "<fl_delivery>" + Escape(apenasDelivery) + "</fl_delivery>" + "</identificacao_filtro>" + "</atend>"; }
        /// <summary>
        /// Error report carrying the client's identity, app version, page, method, exception type
        /// and message, each of them escaped.
        /// </summary>
        public static string BuildErrorRequest(string grupo, string tipo, string error, string page, string method, string version)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + Acesso.Cliente.Rede + "</cd_rede>" + "<cd_cliente>" + Acesso.Cliente.Codigo + "</cd_cliente>" + "<de_versao>" + Escape(version) + "</de_versao>" + "<de_form>" + Escape(page) + "</de_form>" + "<de_funcao>" + Escape(method) + "</de_funcao>" + "<de_tipo_excecao>" + Escape(tipo) + "</de_tipo_excecao>" + "<de_msg_erro>" + Escape(error) + "</de_msg_erro>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// The message is not escaped but wrapped in a CDATA section. The XmlDocument only serves
        /// to create that section, and OuterXml yields &lt;![CDATA[...]]&gt;, so markup characters
        /// in the message stay literal.
        /// </summary>
        public static string BuildContactRequest(string grupo, string email, string categoria, string mensagem)
        {
            var doc = new XmlDocument();
            XmlCDataSection data = null;
            data = doc.CreateCDataSection(mensagem);
            return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + Acesso.Cliente.Rede + "</cd_rede>" + "<cd_cliente>" + Acesso.Cliente.Codigo + "</cd_cliente>" + "<de_end_mail>" + Escape(email) + "</de_end_mail>" + "<de_categoria>" + Escape(categoria) + "</de_categoria>" + "<de_msg>" + data.OuterXml + "</de_msg>" + "</identificacao_cliente>" + "</atend>";
        }
        /// <summary>
        /// These settings requests identify the account by the card in Acesso.Cliente and carry one
        /// option value as given. This one puts it in fl_ativar, and the next two use nu_dia_venc
        /// and tp_envio_fatura.
        /// </summary>
        public static string BuildNotificationSMSOptionRequest(string grupo, string opcao)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<nu_cartao>" + Acesso.Cliente.Cartao.Numero + "</nu_cartao>" + "<fl_ativar>" + Escape(opcao) + "</fl_ativar>" + "</identificacao_cliente>" + "</atend>"; }
        public static string BuildDueDateOptionRequest(string grupo, string opcao)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<nu_cartao>" + Acesso.Cliente.Cartao.Numero + "</nu_cartao>" + "<nu_dia_venc>" + Escape(opcao) + "</nu_dia_venc>" + "</identificacao_cliente>" + "</atend>"; }
        public static string BuildDigitalInvoiceOptionRequest(string grupo, string opcao)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<nu_cartao>" + Acesso.Cliente.Cartao.Numero + "</nu_cartao>" + "<tp_envio_fatura>" + Escape(opcao) + "</tp_envio_fatura>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// The card number comes from the caller, not from Acesso, along with the cancel reason and
        /// the second-copy flag.
        /// </summary>
        public static string BuildCardCancelRequest(string grupo, string cartao, string opcao, string segundaVia)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<nu_cartao>" + Escape(cartao) + "</nu_cartao>" + "<tp_motivo_cancel>" + Escape(opcao) + "</tp_motivo_cancel>" + "<fl_segunda_via>" + Escape(segundaVia) + "</fl_segunda_via>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// Same body as BuildUnlockAccountRequest, carrying only the card number.
        /// </summary>
        public static string BuildBlockCardAccountRequest(string grupo, string cartao)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<nu_cartao>" + Escape(cartao) + "</nu_cartao>" + "</identificacao_cliente>" + "</atend>"; }
        public static string BuildUnlockAccountRequest(string grupo, string cartao)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<nu_cartao>" + Escape(cartao) + "</nu_cartao>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// tp_identificacao is the numeric value of the client's TipoIdentificacao enum, and
        /// nu_senha is always the literal NOPWD rather than a password.
        /// </summary>
        public static string BuildCardUnlockRequest(string grupo, string cartao, string cpf, string nascimento)
        {
            var identificacao = (int)Acesso.Cliente.TipoIdentificacao;
            return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<nu_cartao>" + Escape(cartao) + "</nu_cartao>" + "<tp_identificacao>" + identificacao + "</tp_identificacao>" + "<nu_cpf>" + Escape(cpf) + "</nu_cpf>" + "<dt_nasc>" + Escape(nascimento) + "</dt_nasc>" + "<nu_senha>NOPWD</nu_senha>" + "</identificacao_cliente>" + "</atend>";
        }
        /// <summary>
        /// The current and new passwords are each escaped and sent in nu_senha_atual and
        /// nu_senha_nova.
        /// </summary>
        public static string BuildSendChangePWDRequest(string grupo, string cartao, string senhaAtual, string senhaNova)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<nu_cartao>" + Escape(cartao) + "</nu_cartao>" + "<nu_senha_atual>" + Escape(senhaAtual) + "</nu_senha_atual>" + "<nu_senha_nova>" + Escape(senhaNova) + "</nu_senha_nova>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// Same body as BuildRegistrationRequest: network, client and invoice sequence, all passed
        /// in as strings.
        /// </summary>
        public static string BuildSendInvoiceByEmailRequest(string grupo, string codigoRede, string codigoCliente, string sequencialFatura)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + Escape(codigoRede) + "</cd_rede>" + "<cd_cliente>" + Escape(codigoCliente) + "</cd_cliente>" + "<nu_seq_fatura>" + Escape(sequencialFatura) + "</nu_seq_fatura>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// Same body as BuildChangeDueDateRequest.
        /// </summary>
        public static string BuildParcelListRequest(string grupo, string codigoRede, string codigoCliente)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + Escape(codigoRede) + "</cd_rede>" + "<cd_cliente>" + Escape(codigoCliente) + "</cd_cliente>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// cd_loja is added only when codigoLoja differs from the empty string. A null store code
        /// is not "", so it takes the first branch and yields an empty cd_loja element.
        /// </summary>
        public static string BuildInstallmentListRequest(string grupo, string codigoRede, string codigoCliente, string codigoLoja = "")
        {
            if (codigoLoja != "")
            {
                return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + Escape(codigoRede) + "</cd_rede>" + "<cd_cliente>" + Escape(codigoCliente) + "</cd_cliente>" + "<cd_loja>" + Escape(codigoLoja) + "</cd_loja>" + "</identificacao_cliente>" + "</atend>";
            }
            else
            {
                return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + Escape(codigoRede) + "</cd_rede>" + "<cd_cliente>" + Escape(codigoCliente) + "</cd_cliente>" + "</identificacao_cliente>" + "</atend>";
            }
        }
        public static string BuildChangeDueDateRequest(string grupo, string codigoRede, string codigoCliente)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + Escape(codigoRede) + "</cd_rede>" + "<cd_cliente>" + Escape(codigoCliente) + "</cd_cliente>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// Installment count and amount are passed through exactly as the caller formatted them,
        /// with the QR code flag last.
        /// </summary>
        public static string BuildPurchaseAuthorizationRequest(string grupo, string codigoLoja, string numeroCartao, string qtdeParcelas, string valorAutorizacao, string senha, string flQrCode)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_loja>" + Escape(codigoLoja) + "</cd_loja>" + "<nu_cartao>" + Escape(numeroCartao) + "</nu_cartao>" + "<qt_parc>" + Escape(qtdeParcelas) + "</qt_parc>" + "<vl_autoriz>" + Escape(valorAutorizacao) + "</vl_autoriz>" + "<nu_senha>" + Escape(senha) + "</nu_senha>" + "<fl_qrcode>" + Escape(flQrCode) + "</fl_qrcode>" + "</identificacao_cliente>" + "</atend>"; }
        public static string BuildRegistrationRequest(string grupo, string codigoRede, string codigoCliente, string sequencialFatura)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + Escape(codigoRede) + "</cd_rede>" + "<cd_cliente>" + Escape(codigoCliente) + "</cd_cliente>" + "<nu_seq_fatura>" + Escape(sequencialFatura) + "</nu_seq_fatura>" + "</identificacao_cliente>" + "</atend>"; }

        /// <summary>
        /// dataInicial is sent as text, exactly as provided.
        /// </summary>
        public static string BuildNotificationSMSRequest(string grupo, string numeroCartao, string dataInicial)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<nu_cartao>" + Escape(numeroCartao) + "</nu_cartao>" + "<data_inicial>" + Escape(dataInicial) + "</data_inicial>" + "</identificacao_cliente>" + "</atend>"; }

        /// <summary>
        /// Takes the network from the Parametros copy instead of Acesso.Cliente, so this request
        /// can be built before a client is loaded.
        /// </summary>
        public static string BuildValidationLoginRequest(string grupo, string numeroCartao, string senhaCartao)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<nu_cartao>" + Escape(numeroCartao) + "</nu_cartao>" + "<de_senha>" + Escape(senhaCartao) + "</de_senha>" + "<cd_rede>" + Escape(_rede) + "</cd_rede>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// Uses the header overload that carries the transfer flag, and strips every dot and comma
        /// from the amount, so "1.234,56" is sent as 123456. valor must not be null, because
        /// Replace is called on it.
        /// </summary>
        public static string BuildTransferRequest(string grupo, string codigoRede, string codigoCliente, string flag, string valor, string senha, string numeroCartaoDestino)
        { return "<atend>" + BuildOriginIdentity(grupo, flag) + "<identificacao_cliente>" + "<cd_rede>" + Escape(codigoRede) + "</cd_rede>" + "<cd_cliente>" + Escape(codigoCliente) + "</cd_cliente>" + "<vl_transf>" + Escape(valor.Replace(".", "").Replace(",", "")) + "</vl_transf>" + "<nu_senha>" + Escape(senha) + "</nu_senha>" + "<nu_cartao_destino>" + Escape(numeroCartaoDestino) + "</nu_cartao_destino>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// The network comes from Acesso.Cliente, while the client code is the one the caller
        /// supplies.
        /// </summary>
        public static string BuildDadosQrCodeRequest(string grupo, string codigoCliente, string dadosQrCode)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + Acesso.Cliente.Rede + "</cd_rede>" + "<cd_cliente>" + Escape(codigoCliente) + "</cd_cliente>" + "<de_qrcode>" + Escape(dadosQrCode) + "</de_qrcode>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// The card number, bar code and digitable line are each escaped and sent side by side.
        /// </summary>
        public static string BuildDadosBarCodeRequest(string grupo, string numerocartao, string codigoBarras, string linhadigitavel)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<nu_cartao>" + Escape(numerocartao) + "</nu_cartao>" + "<de_cod_barras>" + Escape(codigoBarras) + "</de_cod_barras>" + "<de_linha_digitavel>" + Escape(linhadigitavel) + "</de_linha_digitavel>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// Bill payment request: the card and its password plus the bill's sequence, id and amount,
        /// all as strings supplied by the caller.
        /// </summary>
        public static string BuildPaymentBarCodeRequest(string grupo, string numerocartao, string senhacartao, string sequenciaboleto, string id_boleto, string valorboleto)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<nu_cartao>" + Escape(numerocartao) + "</nu_cartao>" + "<nu_senha>" + Escape(senhacartao) + "</nu_senha>" + "<nu_seq_boleto>" + Escape(sequenciaboleto) + "</nu_seq_boleto>" + "<id_boleto>" + Escape(id_boleto) + "</id_boleto>" + "<vl_boleto>" + Escape(valorboleto) + "</vl_boleto>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// Combines Acesso.Cliente.Rede with a client code, card number and password supplied by
        /// the caller.
        /// </summary>
        public static string BuildVirtualCardElo(string grupo, string numerocartao, string senhacartao, string codigoCliente)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + Acesso.Cliente.Rede + "</cd_rede>" + "<cd_cliente>" + Escape(codigoCliente) + "</cd_cliente>" + "<nu_cartao>" + Escape(numerocartao) + "</nu_cartao>" + "<nu_senha>" + Escape(senhacartao) + "</nu_senha>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// Pix lookup without the card password; BuildPaymentPix sends the same fields and adds
        /// nu_senha.
        /// </summary>
        public static string BuildGetdadosPix(string grupo, string numerocartao, string tipochavePix, string chavePix, string valorPix)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<nu_cartao>" + Escape(numerocartao) + "</nu_cartao>" + "<tp_chave_pix>" + Escape(tipochavePix) + "</tp_chave_pix>" + "<de_chave_pix>" + Escape(chavePix) + "</de_chave_pix>" + "<vl_pix>" + Escape(valorPix) + "</vl_pix>" + "</identificacao_cliente>" + "</atend>"; }

        /// <summary>
        /// Same fields as BuildGetdadosPix, with the card password added after the card number.
        /// </summary>
        public static string BuildPaymentPix(string grupo, string numerocartao, string senhacartao, string tipochavePix, string chavePix, string valorPix)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<nu_cartao>" + Escape(numerocartao) + "</nu_cartao>" + "<nu_senha>" + Escape(senhacartao) + "</nu_senha>" + "<tp_chave_pix>" + Escape(tipochavePix) + "</tp_chave_pix>" + "<de_chave_pix>" + Escape(chavePix) + "</de_chave_pix>" + "<vl_pix>" + Escape(valorPix) + "</vl_pix>" + "</identificacao_cliente>" + "</atend>"; }

        /// <summary>
        /// Balance query keyed by the network from Acesso.Cliente and the caller's client code.
        /// </summary>
        public static string BuildDadosMultiSaldoRequest(string grupo, string codigoCliente)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + Acesso.Cliente.Rede + "</cd_rede>" + "<cd_cliente>" + Escape(codigoCliente) + "</cd_cliente>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// Unlike BuildTransferRequest, this method sends the amount as given, without removing
        /// separators.
        /// </summary>
        public static string BuildTransferMultiSaldo(string grupo, string codigoCliente, string valorTransferencia, string codigoSaldoOrigem, string codigoSaldoDestino)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + Acesso.Cliente.Rede + "</cd_rede>" + "<cd_cliente>" + Escape(codigoCliente) + "</cd_cliente>" + "<tp_grupo_saldo_origem>" + Escape(codigoSaldoOrigem) + "</tp_grupo_saldo_origem>" + "<tp_grupo_saldo_destino>" + Escape(codigoSaldoDestino) + "</tp_grupo_saldo_destino>" + "<vl_transf>" + Escape(valorTransferencia) + "</vl_transf>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// Same as BuildAcceptRegisterApp, but also sends the notification token.
        /// </summary>
        public static string BuildSynchronizationRequest(string grupo, string codigoCliente, string token, string versao)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + Acesso.Cliente.Rede + "</cd_rede>" + "<cd_cliente>" + Escape(codigoCliente) + "</cd_cliente>" + "<de_token>" + Escape(token) + "</de_token>" + "<de_versao_app>" + Escape(versao) + "</de_versao_app>" + "</identificacao_cliente>" + "</atend>"; }
        /// <summary>
        /// Sends the network from Acesso.Cliente plus the client code and app version. Here versao
        /// is whatever the caller passes, without the platform suffix that BuildLoginRequest adds.
        /// </summary>
        public static string BuildAcceptRegisterApp(string grupo, string codigoCliente, string versao)
        { return "<atend>" + BuildOriginIdentity(grupo) + "<identificacao_cliente>" + "<cd_rede>" + Acesso.Cliente.Rede + "</cd_rede>" + "<cd_cliente>" + Escape(codigoCliente) + "</cd_cliente>" + "<de_versao_app>" + Escape(versao) + "</de_versao_app>" + "</identificacao_cliente>" + "</atend>"; }
    }
}
