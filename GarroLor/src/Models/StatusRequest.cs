/*
 * Holds the code and message that a response reports in its error node.
 */
using System.Xml;

namespace GarroLor.Models
{
    public class StatusRequest : ModelBase
    {
        #region Construtor

        public StatusRequest()
        {
        }

        /// <summary>
        /// Both tags are looked up among all descendants of the element given, as
        /// ModelBase.GetTextValue does.
        /// </summary>
        public StatusRequest(XmlElement element)
        {
            this.Codigo = base.GetTextValue(element, "cod");
            this.Mensagem = base.GetTextValue(element, "msg");
        }

        #endregion

        #region Propriedades

        public string Codigo { get; set; }
        public string Mensagem { get; set; }

        #endregion
    }
}
