/*
 * Declares one synchronous check of whether WhatsApp is installed.
 */
namespace GarroLor.Interfaces
{
    public interface IAppUtil
    {
        #region Whatsapp

        bool IsWhatsAppInstalled();

        #endregion Whatsapp
    }
}
