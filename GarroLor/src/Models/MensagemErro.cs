/*
 * Carries the context of an error report: page, method, app version, exception and an optional
 * error type, with the page name suffixed by the running platform. Instances come from the two
 * nested factory overloads.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace GarroLor.Models
{
    public class MensagemErro
    {
        #region Construtor

        public MensagemErro()
        {
        }

        #endregion Construtor

        #region Propriedades

        public string CurrentPlatform { get; set; }
        public string MyPage { get; set; }
        public string MyMethod { get; set; }
        public string MyAppVersion { get; set; }
        public Exception MyException { get; set; }
        public string ErrorType { get; set; }

        #endregion Propriedades

        #region Factory

        public static class MensagemErrorFactory
        {
            /// <summary>
            /// A call with exactly four arguments binds to this overload, because C# prefers the
            /// candidate that needs no default argument, so ErrorType stays null.
            /// </summary>
            public static MensagemErro NovaMensagemError(string page, string method, string version, Exception exception)
            {
                var item = new MensagemErro();

                // Any platform that is not iOS is labelled "Android".
                item.CurrentPlatform = (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS ? "iOS" : "Android");
                // For page "Home" on iOS this gives "Home (iOS)".
                item.MyPage = page + " (" + item.CurrentPlatform +")";
                item.MyMethod = method;
                item.MyAppVersion = version;
                item.MyException = exception;

                return item;
            }
            /// <summary>
            /// This overload is chosen only when a fifth argument is passed, so ErrorType here
            /// always holds the caller's value.
            /// </summary>
            public static MensagemErro NovaMensagemError(string page, string method, string version, Exception exception, string tipoException = "")
            {
                var item = new MensagemErro();

                item.CurrentPlatform = (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS ? "iOS" : "Android");
                item.MyPage = page + " (" + item.CurrentPlatform + ")";
                item.MyMethod = method;
                item.MyAppVersion = version;
                item.MyException = exception;
                item.ErrorType = tipoException;

                return item;
            }
        }

        #endregion Factory
    }
}
