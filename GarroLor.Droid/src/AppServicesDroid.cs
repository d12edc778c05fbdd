/*
 * Calls block the calling thread, because each request is sent synchronously and its response is
 * read before returning. One socket handler serves every call, while each call gets a fresh
 * HttpClient with the timeout that holds at that moment. GetConfiguracao walks up to four
 * endpoints and returns the first answer, so it needs no prior state. Every other method reads
 * Acesso.Configuracao, which must be set first.
 */
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using GarroLor.Interfaces;
using GarroLor.Models;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(GarroLor.Droid.AppServicesDroid))]
namespace GarroLor.Droid
{
    /// <summary>
    /// IAppServices do Android: cada chamada faz POST do XML de requisição em &lt;url&gt;/&lt;nome do método&gt;
    /// e carrega a resposta num XmlDocument. A configuração vai para as URLs do Resources.xml; as demais
    /// chamadas vão para Acesso.Configuracao.Url.
    /// </summary>
    public class AppServicesDroid : IAppServices
    {
        /// <summary>
        /// The handler is static so connections are pooled across calls. The clients below pass
        /// disposeHandler false, so disposing a client leaves this handler usable.
        /// </summary>
        static readonly HttpMessageHandler _handler = new SocketsHttpHandler();

        XmlDocument Post(string url, string metodo, string request)
        {
            // TimeOut is text in milliseconds: "30000" gives 30 s. A missing configuration or
            // value gives 60 s, and text that is not an integer makes int.Parse throw before
            // anything is sent.
            var timeout = TimeSpan.FromMilliseconds(int.Parse(Acesso.Configuracao?.TimeOut ?? "60000"));
            // Trailing slashes are trimmed, so "base/" and "base" both become "base/GetCliente".
            // The request goes out as UTF-8 text/xml.
            using (var client = new HttpClient(_handler, false) { Timeout = timeout })
            using (var resposta = client.Send(new HttpRequestMessage(HttpMethod.Post, url.TrimEnd('/') + "/" + metodo) { Content = new StringContent(request, Encoding.UTF8, "text/xml") }))
            {
                var xml = new XmlDocument();
                // The body is parsed whatever the status code, and a body that is not well-formed
                // XML makes Load throw an XmlException.
                xml.Load(resposta.Content.ReadAsStream());
                return xml;
            }
        }

        /// <summary>
        /// CallerMemberName fills metodo with the calling method's name. GetFaturas therefore posts
        /// to Configuracao.Url/GetFaturas, and renaming a public method changes its endpoint.
        /// Configuracao is dereferenced here without the null check the timeout uses.
        /// </summary>
        XmlDocument Post(string request, [CallerMemberName] string metodo = "") => Post(Acesso.Configuracao.Url, metodo, request);

        public XmlDocument GetConfiguracao(string numeroCartao, string urlCache, string urlConfiguracao, string urlRedundante1, string urlRedundante2, string requestCache, string requestConfiguracao, string requestRedundante1, string requestRedundante2)
        {
            Exception erro = null;
            // Endpoints are tried in this order: the main configuration URL, the first and second
            // redundant URLs, then the cache URL, each with its own request. Example: the main URL
            // times out, redundant 1 is empty and redundant 2 answers, so redundant 2's XML is
            // returned.
            foreach (var (url, request) in new[] { (urlConfiguracao, requestConfiguracao), (urlRedundante1, requestRedundante1), (urlRedundante2, requestRedundante2), (urlCache, requestCache) })
            {
                if (string.IsNullOrEmpty(url)) continue;
                // Every attempt posts to the GetConfiguracao endpoint. A failure is kept and the
                // loop moves on to the next pair.
                try { return Post(url, nameof(GetConfiguracao), request); }
                catch (Exception ex) { erro = ex; }
            }
            // Only the last failure is rethrown, and earlier ones are lost. ArgumentException
            // comes only when every URL is null or empty.
            throw erro ?? new ArgumentException("Nenhuma URL de configuração");
        }

        public XmlDocument GetCliente(string request) => Post(request);
        public XmlDocument GetCarnes(string request) => Post(request);
        public XmlDocument GetParcelasCarne(string request) => Post(request);
        public XmlDocument GetFaturas(string request) => Post(request);
        public XmlDocument GetLancamentos(string request) => Post(request);
        public XmlDocument GetUltimosLancamentos(string request) => Post(request);
        public XmlDocument GetPontos(string request) => Post(request);
        public XmlDocument GetEstados(string request) => Post(request);
        public XmlDocument GetCidades(string request) => Post(request);
        public XmlDocument GetBairros(string request) => Post(request);
        public XmlDocument GetRamosAtividades(string request) => Post(request);
        public XmlDocument GetLojasCredenciadas(string request) => Post(request);
        public XmlDocument GetAlertas(string request) => Post(request);
        public XmlDocument SendContact(string request) => Post(request);
        public XmlDocument SendNotificationSMSOption(string request) => Post(request);
        public XmlDocument SendAlterDueDateOption(string request) => Post(request);
        public XmlDocument SendDigitalInvoiceOption(string request) => Post(request);
        public XmlDocument SendCardCancel(string request) => Post(request);
        public XmlDocument SendBlockCardAccount(string request) => Post(request);
        public XmlDocument SendUnlockCardAccount(string request) => Post(request);
        public XmlDocument SendCardUnlock(string request) => Post(request);
        public XmlDocument SendChangePWD(string request) => Post(request);
        public XmlDocument SendInvoiceByEmail(string request) => Post(request);
        public XmlDocument GetParcelamentos(string request) => Post(request);
        public XmlDocument GetVencimentos(string request) => Post(request);
        public XmlDocument GetParcelasAutorizacao(string request) => Post(request);
        public XmlDocument ValidateLogin(string request) => Post(request);
        public XmlDocument GetDadosQrCode(string request) => Post(request);
        public XmlDocument GetDadosBoleto(string request) => Post(request);
        public XmlDocument SendPaymentBoleto(string request) => Post(request);
        public XmlDocument SendVirtualCardElo(string request) => Post(request);
        public XmlDocument SendGetDadosPix(string request) => Post(request);
        public XmlDocument SendPaymentPix(string request) => Post(request);
        public XmlDocument GetDadosMultiSaldo(string request) => Post(request);
        public XmlDocument SendTransferMultiSaldo(string request) => Post(request);
        public XmlDocument SendPurchaseAuthorization(string request) => Post(request);
        public XmlDocument SendRegistration(string request) => Post(request);
        public XmlDocument SendTransfer(string request) => Post(request);
        public XmlDocument SendError(string request) => Post(request);
        /// <summary>
        /// The parsed response is discarded, but the call still waits for it and still throws on
        /// failure.
        /// </summary>
        public void SendDataSynchronization(string request) => Post(request);
        public XmlDocument SendRegisterAcceptApp(string request) => Post(request);
    }
}
