/*
 * Holds a response's list of SMS alerts together with its erro status; the list starts empty when
 * the object is built from XML.
 */
using System.Collections.Generic;
using System.Xml;

namespace GarroLor.Models
{
    public class Alertas : ModelBase
    {
        public Alertas()
        {
        }

        public Alertas(XmlElement element)
        {
            this.Status = new StatusRequest(this.GetNodeElement(element, "erro"));
            this.NotificacoesSMS = new List<Alerta>();
        }

        public List<Alerta> NotificacoesSMS { get; set; }
    }
}
