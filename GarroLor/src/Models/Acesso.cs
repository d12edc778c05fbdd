
/*
 * Holds the signed-in session as process-wide static state: the current client, card and
 * configuration, the data sets loaded for the screens, feature visibility flags, capability flags
 * and the push notification token. Nothing here resets itself, so references stay null and flags
 * stay false until something assigns them. XMLBuilder reads Acesso.Cliente in most of its request
 * builders, so Cliente must be set before those builders are called.
 */
namespace GarroLor.Models
{
    public static class Acesso
    {
        /// <summary>
        /// XMLBuilder reads Rede, Codigo, Cartao.Numero and TipoIdentificacao from this client.
        /// </summary>
        public static Cliente Cliente { get; set; }
        public static CardElo CardElo{ get; set; }
        public static Configuracao Configuracao { get; set; }
        public static LancamentosFatura Lancamentos { get; set; }
        public static ParcelasCarne ParcelasCarne { get; set; }
        public static PontosCartao Pontos { get; set; }
        public static LojasCredenciadas LojasCredenciadas { get; set; }
        public static VencimentosFatura VencimentosFatura { get; set; }

        public static bool PaymentCardsVisible { get; set; }
        public static bool InvoicesVisible { get; set; }
        public static bool LastEntriesVisible { get; set; }
        public static bool PointsVisible { get; set; }
        public static bool StoresVisible { get; set; }
        public static bool PayQrCodeVisible { get; set; }
        public static bool PayBarCodeVisible { get; set; }
        public static bool PayGetPixVisible { get; set; }
        public static bool GetVirtualCardEloVisible { get; set; }
        public static bool OtherServicesVisible { get; set; }


        public static bool WhatsAppInstalled { get; set; }


        public static bool CanParcelateInvoice { get; set; }
        public static string TokenNotification { get; set; }
        public static bool CanAskEmailInvoice { get; set; }
        public static bool CanAskPurchaseAuthorization { get; set; }


        public static bool CanTransferLimits { get; set; }
        public static bool CanReadQrCode { get; set; }
    }
}
