/*
 * Groups a customer's payment booklets and their installments. The XML constructor reads only the
 * error status and creates a blank Cliente and empty lists. StatusCarne keeps its enum default,
 * and CarneVisualizado and ParcelaVisualizada stay null until set.
 */
using System.Collections.Generic;
using System.Xml;

using GarroLor.Models.Interfaces;
using GarroLor.Custom;
using static GarroLor.Custom.Util;

namespace GarroLor.Models
{
    public class ParcelasCarne : ModelBase
    {
        public ParcelasCarne() { }

        public ParcelasCarne(XmlElement element)
        {
            this.Status = new StatusRequest(this.GetNodeElement(element, "erro"));
            this.Cliente = new Cliente();
            this.Parcelas = new List<Parcela>();
            this.Carnes = new List<Carne>();
        }

        public Cliente  Cliente { get; set; }
        public EnumStatusCarne.Status StatusCarne { get; set; }
        public Carne CarneVisualizado { get; set; }
        public Parcela ParcelaVisualizada { get; set; }
        public List<Carne> Carnes { get; set; }
        public List<Parcela> Parcelas { get; set; }
    }
}
