/*
 * Holds the date and amount of the next load, read as text from an XML element; both have private
 * setters, so only the XML constructor fills them.
 */
using System.Xml;

namespace GarroLor.Models
{
    public class Carga : ModelBase
    {
        #region " Construtores "

        public Carga() { }

        public Carga(XmlElement element)
        {
            DataProximaCarga = GetTextValue(element, "dt_prox_carga");
            ValorProximaCarga = GetTextValue(element, "vl_prox_carga");
        }

        #endregion

        #region " Propriedades "

        public string DataProximaCarga { get; private set; }
        public string ValorProximaCarga { get; private set; }

        #endregion
    }
}
