/*
 * Maps one SMS alert element of a service response to a title, a message and a timestamp text, and
 * reads the response status from its erro child.
 */
using GarroLor.Models.Interfaces;
using System.Xml;

namespace GarroLor.Models
{
    public class Alerta : ModelBase, IAlerta
    {
        public Alerta()
        {
        }
        public Alerta(XmlElement element)
        {
            this.Status = new StatusRequest(this.GetNodeElement(element, "erro"));
            this.Titulo = this.GetTextValue(element, "de_titulo_sms");
            this.Mensagem = this.GetTextValue(element, "de_msg_sms");
            // Every occurrence of "as" in the timestamp text becomes "às".
            this.DataAlerta = this.GetTextValue(element, "dt_sms").Replace("as", "às");
        }
        public string Titulo { get; set; }
        public string Mensagem { get; set; }
        public string DataAlerta { get; set; }
    }
}
