/*
 * Turns one installment node of a payment booklet into display-ready values. It reads the raw
 * amounts and dates as strings, then derives visibility flags, a text color and an icon color from
 * the status text, and builds each icon file name from that color. Last, it parses the paid and
 * discount amounts with pt-BR rules to decide whether the view icon gets an image. All status
 * matching is case-sensitive substring search.
 */
using System;
using System.Xml;
using System.Linq;
using System.Globalization;

using GarroLor.Models.Interfaces;
using GarroLor.Custom;

namespace GarroLor.Models
{
    public class Parcela : ModelBase, IParcela
    {
        public Parcela(XmlElement element)
        {
            this.Status = new StatusRequest(this.GetNodeElement(element, "erro"));

            this.StatusParcela = this.GetTextValue(element, "tp_status_parcela");
            // int.Parse is used only to test for zero, and the text itself is kept: "0" gives
            // "Entrada" and "03" gives "Parcela 03". Missing or non-numeric text throws.
            this.NumeroParcela = int.Parse(this.GetTextValue(element, "nu_parcela")) == 0 ? "Entrada" : "Parcela " + this.GetTextValue(element, "nu_parcela");
            this.DataVencimento = this.GetTextValue(element, "dt_venc_parcela");
            this.DataPagamento = this.GetTextValue(element, "dt_pag_parcela");
            this.ValorParcela = this.GetTextValue(element, "vl_parcela");
            this.ValorMulta = this.GetTextValue(element, "vl_multa_parcela");
            this.ValorJurosMora = this.GetTextValue(element, "vl_juros_mora_parcela");
            this.ValorMultaAberto = this.GetTextValue(element, "vl_multa_em_aberto");
            this.ValorJurosMoraAberto = this.GetTextValue(element, "vl_juros_mora_em_aberto");
            this.ValorTotalAPagarAberto = this.GetTextValue(element, "vl_tot_em_aberto");
            this.ValorDesconto = this.GetTextValue(element, "vl_desconto_parcela");
            this.ValorPagamento = this.GetTextValue(element, "vl_pago_parcela");
            // Text over 45 characters is cut to 44 characters plus "...", so a 50-character place
            // becomes 47 characters, while exactly 45 is kept whole.
            this.LocalPagamento = this.GetTextValue(element, "nm_local_pag_parcela").Length > 45 ? this.GetTextValue(element, "nm_local_pag_parcela").Substring(0, 44) + "..." : this.GetTextValue(element, "nm_local_pag_parcela");
            this.LinhaDigitavel = this.GetTextValue(element, "nu_linha_digitavel");
            this.QRCodePix = this.GetTextValue(element, "de_qrcode_pix");

            //---------- Verificar visualização ----------//
            this.ValorAbertoVisible = StatusParcela.Contains("Aberto") ? true : false;
            // Lower-casing makes "Indisponível" match as well, and an empty line hides the field.
            this.LinhaDigitavelVisible = !this.LinhaDigitavel.ToLower().Contains("indisponível") && this.LinhaDigitavel.Length > 0;
            this.QRCodePixVisible = !this.QRCodePix.ToLower().Contains("indisponível") && this.QRCodePix.Length > 0;
            // This depends only on the status containing "Pago"; IconeVisualizar is decided
            // separately from the amounts below.
            this.IconeVisualizarVisible = StatusParcela.Contains("Pago") ? true : false;
            // Unlike QRCodePixVisible, this is true for any non-empty text, including an
            // "indisponível" message.
            this.IconePixVisible = this.QRCodePix.Length > 0;

            //---------- Verificar ícones e cores ----------//
            this.ParcelaTextColor = StatusParcela.Contains("Pago") ? "#4e6cef" : StatusParcela.Contains("Aberto") ? "#0a8f08" : StatusParcela.Contains("Cancelado") ? "#dd191d" : StatusParcela.Contains("Acordo") ? "#757575" : "#757575";
            // Uses the same order as the text color. The resulting word becomes part of every icon
            // file name below, so assets must exist for blue, green, red and grey.
            this.IconeColor = StatusParcela.Contains("Pago") ? "blue" : StatusParcela.Contains("Aberto") ? "green" : StatusParcela.Contains("Cancelado") ? "red" : StatusParcela.Contains("Acordo") ? "grey" : "grey";
            // With IconeColor "green" this gives "ic_list_green_600_18dp.png".
            this.IconeNumeroParcela = "ic_list_" + this.IconeColor + "_600_18dp.png";
            this.IconeDataVencimento = "ic_date_range_" + this.IconeColor + "_600_18dp.png";
            this.IconeDataPagamento = "ic_date_range_" + this.IconeColor + "_600_18dp.png";
            this.IconeValorParcela = "ic_attach_money_" + this.IconeColor + "_600_18dp.png";
            this.IconeValorMulta = "ic_attach_money_" + this.IconeColor + "_600_18dp.png";
            this.IconeValorJurosMora = "ic_attach_money_" + this.IconeColor + "_600_18dp.png";
            this.IconeValorDesconto = "ic_attach_money_" + this.IconeColor + "_600_18dp.png";
            this.IconeValorPagamento = "ic_attach_money_" + this.IconeColor + "_600_18dp.png";
            this.IconeLocalPagamento = "ic_pin_drop_" + this.IconeColor + "_600_18dp.png";

            //---------- Verificar se o ícone de visualizar deve aparecer conforme o valor do desconto e pagamento ----------//
            // An empty or unreadable amount counts as 0.
            double.TryParse(this.ValorPagamento.ToLower().Replace("r$", ""), NumberStyles.Any, CultureInfo.GetCultureInfo("pt-BR"), out double vlPagamento);
            // "R$ 1.234,56" becomes " 1.234,56" after lower-casing and removing "r$". pt-BR reads
            // "." as the thousands separator and "," as the decimal mark, and NumberStyles.Any
            // allows the leading space, giving 1234.56.
            double.TryParse(this.ValorDesconto.ToLower().Replace("r$", ""), NumberStyles.Any, CultureInfo.GetCultureInfo("pt-BR"), out double vlDesconto);

            // A positive paid amount or discount shows the blue view icon; otherwise the file name
            // is empty.
            if (vlPagamento > 0 || vlDesconto > 0)
                this.IconeVisualizar = "ic_visibility_blue_600_18dp.png";
            else
                this.IconeVisualizar = "";
        }

        #region Atributos

        public string StatusParcela { get; set; }
        public string NumeroParcela { get; set; }
        public string DataVencimento { get; set; }
        public string DataPagamento { get; set; }
        public string ValorParcela { get; set; }
        public string ValorMulta { get; set; }
        public bool ValorPagoVisible { get; set; }
        public string ValorJurosMora { get; set; }
        public string ValorJurosMoraAberto { get; set; }
        public bool ValorAbertoVisible { get; set; }
        public string ValorMultaAberto { get; set; }
        public string ValorTotalAPagarAberto { get; set; }
        public string ValorDesconto { get; set; }
        public string ValorPagamento { get; set; }
        public string LocalPagamento { get; set; }
        public string LinhaDigitavel { get; set; }
        public string QRCodePix { get; set; }
        public bool LinhaDigitavelVisible { get; set; }
        public bool QRCodePixVisible { get; set; }
        public string IconeNumeroParcela { get; set; }
        public string IconeDataVencimento { get; set; }
        public string IconeDataPagamento { get; set; }
        public string IconeValorParcela { get; set; }
        public string IconeValorMulta { get; set; }
        public string IconeValorJurosMora { get; set; }
        public string IconeValorDesconto { get; set; }
        public string IconeValorPagamento { get; set; }
        public string IconeLocalPagamento { get; set; }
        public string IconeVisualizar { get; set; }
        public string ParcelaTextColor { get; set; }
        public string IconeColor { get; set; }
        public bool IconeVisualizarVisible { get; set; }
        public bool IconePixVisible { get; set; }

        #endregion
    }
}
