/*
 * Holds the recent entries for a card. The XML constructor reads only the status and leaves a
 * blank Cliente and an empty list for other code to fill.
 */
using System.Collections.Generic;
using System.Xml;

using static GarroLor.Custom.Util;

namespace GarroLor.Models
{
    public class UltimosLancamentosCartao : ModelBase
    {
        public UltimosLancamentosCartao() { }

        public UltimosLancamentosCartao(XmlElement element)
        {
            this.Status = new StatusRequest(this.GetNodeElement(element, "erro"));
            this.Cliente = new Cliente();
            this.Lancamentos = new List<UltimoLancamento>();
        }

        #region Propriedades

        public Cliente Cliente { get; set; }
        public List<UltimoLancamento> Lancamentos { get; set; }

        #endregion
    }
}
