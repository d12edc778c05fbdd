/*
 * Builds an installment booklet model from XML and derives its display state from the status text.
 * The raw fields are copied as strings. The status then decides whether the open amount is shown,
 * which text color is used and which color word goes into every icon file name, so the status must
 * be read before those derived values.
 */
using GarroLor.Models.Interfaces;
using System.Xml;

namespace GarroLor.Models
{
    public class Carne : ModelBase, ICarne
    {
        #region " Construtores "

        public Carne() { }

        public Carne(XmlElement element)
        {
            SequencialCarne = GetTextValue(element, "nu_seq_carne");
            StatusCarne = GetTextValue(element, "tp_status_carne");
            DataCompra = GetTextValue(element, "dt_original_carne");
            ValorGlobal = GetTextValue(element, "vl_global_carne");
            ValorEntrada = GetTextValue(element, "vl_entrada_carne");
            ValorAberto = GetTextValue(element, "vl_tot_em_aberto");
            ValorMulta = GetTextValue(element, "vl_tot_multa");
            ValorJurosMora = GetTextValue(element, "vl_tot_juros_mora");
            ValorTotalAPagar = GetTextValue(element, "vl_tot_a_pagar");
            QuantidadeParcelas = GetTextValue(element, "qt_parcelas_carne");
            NomeLoja = GetTextValue(element, "nm_loja_carne");
            // Visible only when the status contains "Aberto" as a case-sensitive substring, so "Em
            // Aberto" also counts.
            ValorAbertoVisible = StatusCarne.Contains("Aberto") ? true : false;
            // The checks run in the order Pago, Aberto, Cancelado, Acordo, so a status containing
            // both "Pago" and "Aberto" gets the Pago color; Acordo and any unmatched status share
            // the same grey.
            CarneTextColor = StatusCarne.Contains("Pago") ? "#4e6cef" : StatusCarne.Contains("Aberto") ? "#0a8f08" : StatusCarne.Contains("Cancelado") ? "#dd191d" : StatusCarne.Contains("Acordo") ? "#757575" : "#757575";
            // Follows the same order as the text color, so the icon color always agrees with it:
            // blue, green, red, or grey for Acordo and anything else.
            CorIcones = StatusCarne.Contains("Pago") ? "blue" : StatusCarne.Contains("Aberto") ? "green" : StatusCarne.Contains("Cancelado") ? "red" : StatusCarne.Contains("Acordo") ? "grey" : "grey";
            // Icon names embed the color word; for example, an open booklet gets
            // "ic_date_range_green_600_18dp.png". The value and entry icons use the same file.
            IconeDataCompra = "ic_date_range_" + CorIcones + "_600_18dp.png";
            IconeValorGlobal = "ic_attach_money_" + CorIcones + "_600_18dp.png";
            IconeValorEntrada = "ic_attach_money_" + CorIcones + "_600_18dp.png";
            IconeQuantidadeParcelas = "ic_list_" + CorIcones + "_600_18dp.png";
            IconeLoja = "ic_pin_drop_" + CorIcones + "_600_18dp.png";
            IconeVisualizar = "ic_visibility_" + CorIcones + "_600_18dp.png";
        }

        #endregion

        #region " Propriedades "

        public string SequencialCarne { get; set; }
        public string StatusCarne { get; set; }
        public string DataCompra { get; set; }
        public string ValorGlobal { get; set; }
        public string ValorEntrada { get; set; }
        public string ValorAberto { get; set; }
        public bool ValorAbertoVisible { get; set; }
        public string ValorMulta { get; set; }
        public string ValorJurosMora { get; set; }
        public string ValorTotalAPagar { get; set; }
        public string QuantidadeParcelas { get; set; }
        public string NomeLoja { get; set; }
        public string CorIcones { get; set; }
        public string CarneTextColor { get; set; }
        public string IconeDataCompra { get; set; }
        public string IconeValorGlobal { get; set; }
        public string IconeValorEntrada { get; set; }
        public string IconeQuantidadeParcelas { get; set; }
        public string IconeLoja { get; set; }
        public string IconeVisualizar { get; set; }

        #endregion
    }
}
