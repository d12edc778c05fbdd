/*
 * Reads the reply to a registration: the error status, the boleto's digitable line and an alert
 * message. The message comes from "msg_alerta", a different tag from the "de_msg_alerta" that Pix
 * reads.
 */
using System.Xml;

using GarroLor.Models.Interfaces;

namespace GarroLor.Models
{
    public class RetornoRegistro : ModelBase, IRetornoRegistro
    {
        #region Construtor

        public RetornoRegistro()
        {
        }

        public RetornoRegistro(XmlElement element)
        {
            this.Status = new StatusRequest(this.GetNodeElement(element, "erro"));
            this.LinhaDigitavel = this.GetTextValue(element, "nu_linha_digitavel");
            this.MensagemAlerta = this.GetTextValue(element, "msg_alerta");
        }

        #endregion

        #region Propriedades

        public string LinhaDigitavel { get; set; }
        public string MensagemAlerta { get; set; }

        #endregion
    }
}
