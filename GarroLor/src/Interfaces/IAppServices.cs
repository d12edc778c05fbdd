/*
 * Declares the app's request and reply calls. Every method except GetConfiguracao takes a single
 * request string. Every method except SendDataSynchronization returns the reply as an XmlDocument,
 * which callers read as XML themselves. No method returns a Task, so each call blocks its caller
 * until it returns, including a caller on the UI thread.
 */
using System.Xml;

namespace GarroLor.Interfaces
{
    public interface IAppServices
    {
        /// <summary>
        /// The arguments pair up by name: urlCache with requestCache, urlConfiguracao with
        /// requestConfiguracao, and each redundant URL with its own request. All nine are plain
        /// strings, so the compiler will not catch two swapped positions, and callers must keep
        /// this exact order.
        /// </summary>
        XmlDocument GetConfiguracao(string numeroCartao, string urlCache, string urlConfiguracao, string urlRedundante1, string urlRedundante2, string requestCache, string requestConfiguracao, string requestRedundante1, string requestRedundante2);

        /// <summary>
        /// The request is one untyped string, so its format is not checked at compile time for this
        /// method or for any of the ones below.
        /// </summary>
        XmlDocument GetCliente(string request);

        XmlDocument GetCarnes(string request);

        XmlDocument GetParcelasCarne(string request);

        XmlDocument GetFaturas(string request);

        XmlDocument GetLancamentos(string request);

        XmlDocument GetUltimosLancamentos(string request);

        XmlDocument GetPontos(string request);

        XmlDocument GetEstados(string request);

        XmlDocument GetCidades(string request);

        XmlDocument GetBairros(string request);

        XmlDocument GetRamosAtividades(string request);

        XmlDocument GetLojasCredenciadas(string request);

        XmlDocument GetAlertas(string request);

        XmlDocument SendContact(string request);

        XmlDocument SendNotificationSMSOption(string request);

        XmlDocument SendAlterDueDateOption(string request);

        XmlDocument SendDigitalInvoiceOption(string request);

        XmlDocument SendCardCancel(string request);

        XmlDocument SendBlockCardAccount(string request);

        XmlDocument SendUnlockCardAccount(string request);

        XmlDocument SendCardUnlock(string request);

        XmlDocument SendChangePWD(string request);

        XmlDocument SendInvoiceByEmail(string request);

        XmlDocument GetParcelamentos(string request);

        XmlDocument GetVencimentos(string request);

        XmlDocument GetParcelasAutorizacao(string request);

        XmlDocument ValidateLogin(string request);

        XmlDocument GetDadosQrCode(string request);

        XmlDocument GetDadosBoleto(string request);

        XmlDocument SendPaymentBoleto(string request);

        XmlDocument SendVirtualCardElo(string request);

        XmlDocument SendGetDadosPix(string request);

        XmlDocument SendPaymentPix(string request);

        XmlDocument GetDadosMultiSaldo(string request);

        XmlDocument SendTransferMultiSaldo(string request);

        XmlDocument SendPurchaseAuthorization(string request);

        XmlDocument SendRegistration(string request);

        XmlDocument SendTransfer(string request);

        XmlDocument SendError(string request);

        /// <summary>
        /// This is the only member with no reply, so a caller has no XmlDocument from which to
        /// learn the outcome.
        /// </summary>
        void SendDataSynchronization(string request);
        XmlDocument SendRegisterAcceptApp(string request);
    }
}
