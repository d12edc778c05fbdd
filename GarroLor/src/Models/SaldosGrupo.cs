/*
 * Collects the balance groups of a response along with the flag that allows transfers. The
 * parameterless constructor starts an empty list, and the XML constructor builds the list through
 * ListBuilder with the "saldo_grupo" tag.
 */
using System.Collections.Generic;
using System.Xml;

using static GarroLor.Custom.Util;
using GarroLor.Models.Interfaces;

namespace GarroLor.Models
{
    public class SaldosGrupo : ModelBase
    {
        #region Construtor

        public SaldosGrupo()
        {
            SaldoGrupos = new List<SaldoGrupo>();
        }

        public SaldosGrupo(XmlElement element)
        {
            // A null element leaves SaldoGrupos and Status null, unlike the parameterless
            // constructor.
            if (element != null)
            {
                this.Status = new StatusRequest(this.GetNodeElement(element, "erro"));

                List<SaldoGrupo> saldoGrupo = new List<SaldoGrupo>();
                // The list is passed by reference and assigned to SaldoGrupos only after the call.
                ListBuilder<SaldoGrupo>.Build(element, "saldo_grupo", ref saldoGrupo);
                PermiteTransferirSaldo = this.GetTextValue(element, "fl_permite_transf");
                SaldoGrupos = saldoGrupo;

            }
        }

        #endregion

        #region Propriedades

        public List<SaldoGrupo> SaldoGrupos { get; set; }
        public string PermiteTransferirSaldo { get; set; }
        public SaldosGrupo SaldosBeneficios { get; set; }

        /// <summary>
        /// Only "N" hides the transfer option; empty or missing text shows it.
        /// </summary>
        public bool isTransferSaldoVisible => this.PermiteTransferirSaldo != "N";
        #endregion
    }
}
