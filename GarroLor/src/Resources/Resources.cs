/*
 * Keeps the app's configurable parameters in one shared Parametros instance, reached through
 * Resources.Parametros. It covers titles and messages, the service login and password, network and
 * group codes, configuration and redundant URLs, test values and many UI colors. Every value is a
 * plain settable string except the three integer pin color values, so nothing is parsed or
 * validated here.
 */
namespace GarroLor.Resources
{
    public class Parametros
    {
        public string Titulo { get; set; }
        public string Versao { get; set; }

        /// <summary>
        /// XMLBuilder copies Usuario and Senha into the identificacao_origem block of every request
        /// it builds.
        /// </summary>
        public string Usuario { get; set; }
        public string Senha { get; set; }

        public string Loading { get; set; }
        public string ResetSqlite { get; set; }

        public string NoInternetTitle { get; set; }
        public string NoInternetMessage { get; set; }

        public string Logomarca { get; set; }

        public string RaioEmMetros { get; set; }

        public string Bandeira { get; set; }

        public string Grupo { get; set; }
        /// <summary>
        /// XMLBuilder sends Rede and Personalizado in the configuration request, and Rede also in
        /// the validation login request.
        /// </summary>
        public string Rede { get; set; }
        public string Personalizado { get; set; }

        public string Welcome { get; set; }

        /// <summary>
        /// Colors are kept as strings, so their format is not checked when they are assigned.
        /// </summary>
        public string ListViewSeparatorColor { get; set; }
        public string NotificationLightColor { get; set; }
        public string LabelColorDefault { get; set; }
        public string ButtonTextColor { get; set; }
        public string ButtonCopyClipboardBackgroundColor { get; set; }
        public string ContentPageBackgroundColor { get; set; }
        public string ListViewBackgroundColor { get; set; }
        public string EntryTextColor { get; set; }
        public string NotificationChannel { get; set; }
        public string NotificationBackgroundBoxColor { get; set; }
        public string ViewCellSelectedColor { get; set; }
        public string MenuBackgroundColor { get; set; }
        public string MenuIconColor { get; set; }
        public string MenuTextColor { get; set; }
        public string ButtonBackgroundColor { get; set; }
        public string GreetingBackgroundColorLight { get; set; }
        public string GreetingBackgroundColorDark { get; set; }
        public string GreetingTextColor { get; set; }
        public string GreetingTextColorLimitesDisabled { get; set; }
        public string GreetingLimiteTotalColor { get; set; }
        public string GreetingLimiteMesColor { get; set; }
        public string TabbedPageBackgroundColor { get; set; }
        public string TabbedPageTextColor { get; set; }
        public string TabbedIconColor { get; set; }
        public string TabbedIconColorIOS { get; set; }
        public string MessageLineBackgroundColor { get; set; }
        public string MessageLineTextColor { get; set; }
        public string HeaderIncomePointsBackgroundColor { get; set; }
        public string OtherServicesIconColor { get; set; }
        public string OtherServicesTextColor { get; set; }
        public string OtherServicesBackgroundColor { get; set; }
        public string OtherServicesUrlExternalBackgroundColor { get; set; }

        public string SliderColor { get; set; }
        /// <summary>
        /// Unlike the other colors, the pin color values are integers.
        /// </summary>
        public int CustomRedPin { get; set; }
        public int CustomBluePin { get; set; }
        public int CustomGreenPin { get; set; }
        public string UrlConfiguracao { get; set; }
        public string GrupoConfiguracao { get; set; }
        /// <summary>
        /// url redundantes para chamadas as apis
        /// </summary>
        public string UrlRedundante1 { get; set; }
        /// <summary>
        /// Each redundant URL has a group code stored beside it, as UrlConfiguracao does with
        /// GrupoConfiguracao.
        /// </summary>
        public string GrupoRedundante1 { get; set; }
        public string UrlRedundante2 { get; set; }
        public string GrupoRedundante2 { get; set; }
        public string IosHeaderTextColor { get; set; }
        public string IosHeaderBackgroundColor { get; set; }
        public string Teste { get; set; }
        public string CartaoVirtualPadrao { get; set; }
        public string CartaoTeste { get; set; }
        public string SenhaTeste { get; set; }

        public string IconColor { get; set; }

        public string GridHeaderBackgroundColor { get; set; }
        public string GridHeaderTextColor { get; set; }
    }

    public static class Resources
    {
        /// <summary>
        /// This is a public mutable field shared by the whole app. XMLBuilder copies Usuario,
        /// Senha, Rede and Personalizado from it once, when XMLBuilder's static fields are
        /// initialized. These values must therefore be filled in before XMLBuilder is first used,
        /// and later changes to them do not reach XMLBuilder.
        /// </summary>
        public static Parametros Parametros = new Parametros();
    }
}
