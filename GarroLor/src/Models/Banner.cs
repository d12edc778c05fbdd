/*
 * Maps an XML element into a banner model: the nested "erro" node becomes the request status, and
 * the banner type and content are copied as raw text.
 */
using System.Xml;

namespace GarroLor.Models
{
    public class Banner : ModelBase
    {
        #region " Construtores "

        public Banner() { }

        public Banner(XmlElement element)
        {
            Status = new StatusRequest(GetNodeElement(element, "erro"));
            Tipo = GetTextValue(element, "tp_banner_app");
            Conteudo = GetTextValue(element, "de_banner_app");
        }

        #endregion

        #region " Propriedades "

        public string Tipo { get; set; }
        public string Conteudo { get; set; }

        #endregion
    }
}
