/*
 * Reads the app's server-side configuration from XML and stores every value as text. It fills
 * defaults for a few settings when the server sends nothing.
 */
using System.Xml;

namespace GarroLor.Models
{
    public class Configuracao : ModelBase
    {
        #region " Construtores "
        public Configuracao() { }

        public Configuracao(XmlElement element)
        {
            Status = new StatusRequest(GetNodeElement(element, "erro"));
            Grupo = GetTextValue(element, "cd_grupo");
            Bandeira = GetTextValue(element, "nm_bandeira");
            // A non-empty base url gets "/wsInterfaceAtendimento.asmx" appended, so "X" becomes
            // "X/wsInterfaceAtendimento.asmx"; an empty one stays empty instead of becoming a bare
            // path.
            Url = GetTextValue(element, "url").Length > 0 ? GetTextValue(element, "url") + "/wsInterfaceAtendimento.asmx" : "";
            QtdeDiasLancamentos = GetTextValue(element, "qt_dias_lanctos");
            QtdeDiasPontos = GetTextValue(element, "qt_dias_pontos");
            QtdeDiasSMS = GetTextValue(element, "qt_dias_sms");
            // The "5" fallback applies only when the lookup returns null; an empty string is kept
            // as is, unlike the length checks used for the timeout and the distance.
            QtdeLojasFiltro = GetTextValue(element, "qt_lojas_filtro") ?? "5";
            NumeroProjetoAndroid = GetTextValue(element, "cd_projeto_android");
            NumeroProjetoIOS = GetTextValue(element, "cd_projeto_ios");
            string timeout = GetTextValue(element, "qt_timeout");
            // An empty timeout becomes "60000" and an empty distance below becomes "100"; any
            // non-empty text is kept without checks.
            TimeOut = timeout.Length > 0 ? timeout : "60000";
            string distancia = GetTextValue(element, "nu_distancia");
            RaioMaximo = distancia.Length > 0 ? distancia : "100";
        }

        #endregion

        #region " Propriedades "

        public string Grupo { get; private set; }
        public string Bandeira { get; private set; }
        public string Url { get; set; }
        public string QtdeDiasLancamentos { get; private set; }
        public string QtdeDiasPontos { get; private set; }
        public string QtdeDiasSMS { get; set; }
        public string QtdeLojasFiltro { get; private set; }
        public string TimeOut { get; set; }
        public string RaioMaximo { get; set; }
        public string NumeroProjetoAndroid { get; set; }
        public string NumeroProjetoIOS { get; set; }

        #endregion
    }
}
