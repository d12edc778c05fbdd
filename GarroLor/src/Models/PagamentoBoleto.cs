/*
 * Reads the result of a boleto payment: the error status, the receipt text and the boleto status
 * code. The values are stored as raw strings without trimming.
 */
using System.Xml;

using GarroLor.Models.Interfaces;

namespace GarroLor.Models
{
    public class PagamentoBoleto : ModelBase, IBoleto
    {
        #region Construtor

        public PagamentoBoleto()
        {
        }

        public PagamentoBoleto(XmlElement element)
        {
            this.Status = new StatusRequest(this.GetNodeElement(element, "erro"));

            this.ReciboBoleto = this.GetTextValue(element, "de_recibo");
            this.StatusBoleto = this.GetTextValue(element, "tp_status_boleto");
        }

        #endregion

        #region Propriedades

        public string ReciboBoleto { get; set; }
        public string StatusBoleto { get; set; }

        #endregion
    }
}
