/*
 * Holds the installment plan offers for an invoice. The XML constructor reads the status and the
 * deadline date, and starts Parcelamentos as an empty list that other code must fill.
 */
using System.Collections.Generic;
using System.Xml;

using GarroLor.Models.Interfaces;
using GarroLor.Custom;
using static GarroLor.Custom.Util;

namespace GarroLor.Models
{
    public class ParcelamentosFatura : ModelBase
    {
        public ParcelamentosFatura() { }

        public ParcelamentosFatura(XmlElement element)
        {
            this.Status = new StatusRequest(this.GetNodeElement(element, "erro"));
            this.DataLimiteParcelamento = this.GetTextValue(element, "dt_lim_parcelamento");
            this.Parcelamentos = new List<Parcelamento>();
        }

        public string DataLimiteParcelamento { get; set; }

        public List<Parcelamento> Parcelamentos { get; set; }
    }
}
