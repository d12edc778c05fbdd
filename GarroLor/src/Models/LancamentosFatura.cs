/*
 * Holds an invoice-entries response. The XML constructor reads only the error status and sets
 * every collection to an empty list, with a blank Cliente and a blank FaturaVisualizada, so other
 * code must fill them.
 */
using System.Collections.Generic;
using System.Xml;

using GarroLor.Custom;
using static GarroLor.Custom.EnumTipoFatura;

namespace GarroLor.Models
{
    public class LancamentosFatura : ModelBase
    {
        public LancamentosFatura() { }

        /// <summary>
        /// Only the "erro" node is parsed, and TipoFatura keeps its enum default.
        /// </summary>
        public LancamentosFatura(XmlElement element)
        {
            this.Status = new StatusRequest(base.GetNodeElement(element, "erro"));
            this.Cliente = new Cliente();
            this.Faturas = new List<Fatura>();
            this.FaturaAberta = new List<Fatura>();
            this.FaturasAnteriores = new List<Fatura>();
            this.FaturaVisualizada = new Fatura();
            this.Lancamentos = new List<Lancamento>();
        }

        public Cliente  Cliente { get; set; }
        public Fase TipoFatura { get; set; }
        public List<Fatura> Faturas { get; set; }
        public List<Fatura> FaturaAberta { get; set; }
        public List<Fatura> FaturasAnteriores { get; set; }
        public Fatura FaturaVisualizada { get; set; }
        public List<Lancamento> Lancamentos { get; set; }
    }
}
