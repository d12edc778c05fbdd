/*
 * Wraps a purchase authorization response: the erro child gives the status, and the autoriz child
 * is handed to AutorizacaoStatus for the details.
 */
using System.Xml;

namespace GarroLor.Models
{
    public class Autorizacao : ModelBase
    {
        public Autorizacao()
        {

        }
        public Autorizacao(XmlElement element)
        {
            this.Status = new StatusRequest(this.GetNodeElement(element, "erro"));
            this.AutorizacaoStatus = new AutorizacaoStatus(this.GetNodeElement(element, "autoriz"));
        }
        public AutorizacaoStatus AutorizacaoStatus { get; set; }
    }
}
