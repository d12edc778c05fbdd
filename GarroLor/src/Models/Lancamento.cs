/*
 * Turns one XML element into a statement entry ready for display. The description is shortened,
 * and the sign tag picks the type label, text color and icon together. There is no parameterless
 * constructor, so entries are only created from XML.
 */
using System.Xml;
using GarroLor.Models.Interfaces;
using System.Drawing;

namespace GarroLor.Models
{
    public class Lancamento : ModelBase, ILancamento
    {
        #region " Construtores "

        public Lancamento(XmlElement element)
        {
            Status = new StatusRequest(GetNodeElement(element, "erro"));
            Data = GetTextValue(element, "dt_lancto");
            // Descriptions over 45 characters become the first 44 plus "...", so 50 characters
            // become 47. A description of exactly 45 characters is kept whole.
            Descricao = GetTextValue(element, "desc_lancto").Length > 45 ? GetTextValue(element, "desc_lancto").Substring(0, 44) + "..." : GetTextValue(element, "desc_lancto");
            Valor = GetTextValue(element, "vl_lancto");
            // Only an exact "C" is credit. "D", empty or any other sign is shown as a debit, in
            // red with the remove icon.
            Tipo = GetTextValue(element, "tp_sinal") == "C" ? "Crédito" : "Débito";
            Color ColorDebit = System.Drawing.Color.FromArgb(204, 0, 0);
            Color ColorCredit = System.Drawing.Color.FromArgb(102, 153, 0);
            CorLancamento = GetTextValue(element, "tp_sinal") == "C" ? ColorCredit : ColorDebit;
            IconLancamento = GetTextValue(element, "tp_sinal") == "C" ?  "ic_add_circle_outline_green_dark_18dp.png" : "ic_remove_circle_outline_red_dark_18dp.png";
        }

        #endregion

        #region " Propriedades "

        public string Data { get; private set; }
        public string Descricao { get; private set; }
        public string Valor { get; private set; }
        public string Tipo { get; private set; }
        public Color CorLancamento { get; private set; }
        public string IconLancamento { get; private set; }

        #endregion
    }
}
