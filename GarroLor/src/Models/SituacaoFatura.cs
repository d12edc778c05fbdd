/*
 * Reads an invoice's phase, due date and balance as raw strings. Unlike most responses, it sets no
 * Status, so Status stays null.
 */
using System.Xml;

using GarroLor.Models.Interfaces;

namespace GarroLor.Models
{
    public class SituacaoFatura : ModelBase
    {
        #region Construtor

        public SituacaoFatura(XmlElement element)
        {
            this.FaseFatura = this.GetTextValue(element, "tp_fase_fatura");
            this.DataVencimentoFatura = this.GetTextValue(element, "dt_venc_fatura");
            this.SaldoFatura = this.GetTextValue(element, "vl_fatura");
        }

        #endregion

        #region Propriedades

        public string FaseFatura { get; private set; }
        public string DataVencimentoFatura { get; private set; }
        public string SaldoFatura { get; private set; }

        #endregion
    }
}
