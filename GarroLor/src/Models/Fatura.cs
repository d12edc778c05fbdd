/*
 * Builds an invoice model from XML and derives its display state. Raw fields are copied as text
 * first, and then the phase picks the icon and title colors. When the shared
 * Acesso.Cliente.Conta.TipoCartao is "1", ValidaPagamento compares the amount paid with the
 * invoice amount to set a payment label, font size and color. The constructor therefore needs
 * Acesso.Cliente and its Conta in place before it runs, and the amount fields must be assigned
 * before the payment check.
 */
using GarroLor.Models.Interfaces;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Xml;

namespace GarroLor.Models
{
    public class Fatura : ModelBase, IFatura
    {
        #region " Propriedades "

        public string QRCodePix { get; set; } = "teste pix";

        #endregion
        #region " Construtores "

        public Fatura() {}

        public Fatura(XmlElement element)
        {
            Status = new StatusRequest(GetNodeElement(element, "erro"));
            SequencialFatura = GetTextValue(element, "nu_seq_fatura");
            FaseFatura = GetTextValue(element, "tp_fase_fatura");
            DataVencimento = GetTextValue(element, "dt_venc_fatura");
            FormaEnvioFatura = GetTextValue(element, "tp_envio_fatura");
            ValorFaturaAnterior = GetTextValue(element, "vl_saldo_fatura_ant");
            TotalPagamentoFaturaAnterior = GetTextValue(element, "vl_tot_pagtos");
            TotalComprasFatura = GetTextValue(element, "vl_tot_compras");
            TotalOutrosDebitos = GetTextValue(element, "vl_tot_outros_debitos");
            TotalOutrosCreditos = GetTextValue(element, "vl_tot_outros_creditos");
            ValorFatura = GetTextValue(element, "vl_saldo_fatura");
            ValorPagamentoMinimo = GetTextValue(element, "vl_pagto_minimo");
            LinhaDigitavel = GetTextValue(element, "nu_linha_digitavel");
            QRCodePix = GetTextValue(element, "de_qrcode_pix");
            DataVencimentoFaturaAnterior = GetTextValue(element, "dt_venc_fatura_ant");
            ValorPagamentoMinimoAnterior = GetTextValue(element, "vl_pagto_minimo_ant");

            // Visible for any phase other than exactly "Aberta", so an empty phase also shows it.
            TotalPagamentoFaturaAnteriorVisible = !(GetTextValue(element, "tp_fase_fatura") == "Aberta");

            Url_Fatura = GetTextValue(element, "de_url_fatura");
          
            // Both are false after construction; callers must set them to show the typeable line
            // or the Pix code.
            LinhaDigitavelVisible = false;
            QRCodePixVisible = false;
            // Open invoices use green icons and a green title; every other phase, including empty,
            // uses orange.
            CorIcones = FaseFatura == "Aberta" ? "green" : "orange";
            FaturaTitleColor = FaseFatura == "Aberta" ? "#388e3c" : "#f57c00";

            // For other card types the label stays empty and TamanhoFonte and CorFatura are never
            // set. .Result waits for ValidaPagamento, which only awaits already completed tasks.
            VerificaValorPagamento = Acesso.Cliente.Conta.TipoCartao == "1" ? ValidaPagamento().Result : "";
            IconeVencimento = "ic_date_range_" + CorIcones + "_600_18dp.png";
            IconeValorFatura = "ic_attach_money_" + CorIcones + "_600_18dp.png";
            IconeValorPagamento = "ic_attach_money_" + CorIcones + "_600_18dp.png";
            IconeTotalCompras = "ic_attach_money_" + CorIcones + "_600_18dp.png";
            IconeOutrosDebitos = "ic_attach_money_" + CorIcones + "_600_18dp.png";
            IconeOutrosCreditos = "ic_attach_money_" + CorIcones + "_600_18dp.png";
            IconeLinhaDigitavel = "ic_keyboard_" + CorIcones + "_600_18dp";
            IconeVisualizar = "ic_visibility_" + CorIcones + "_600_18dp.png";
        }

        /// <summary>
        /// Sets the font size and color as side effects and returns the label, checked in order.
        /// Nothing paid gives "NÃO PAGO" in red at 12. Paying at least the invoice, such as 150,00
        /// against 100,00, gives "PAGO" in green at 12. Anything else, such as 50,00 against
        /// 100,00, gives "PAGO PARCIAL" in orange at 8.
        /// </summary>
        private async Task<string> ValidaPagamento()
        {
            // Removes "R$"; amounts are read in the Brazilian format ("1.234,56") whatever the
            // device locale, and an empty or unreadable amount counts as zero.
            var valorPago = ParseValor(TotalPagamentoFaturaAnterior);
            var tamanho = ParseValor(ValorFatura);

            if (valorPago == 0)
            {
                TamanhoFonte = "12";
                CorFatura = "#e92a41";
                return await Task.FromResult("NÃO PAGO");
            }
            else if (valorPago >= tamanho)
            {
                TamanhoFonte = "12";
                CorFatura = "#388e3c";
                return await Task.FromResult("PAGO");
            }
            else
            {
                TamanhoFonte = "8";
                CorFatura = "#f57c00";
                return await Task.FromResult("PAGO PARCIAL");
            }
        }

        /// <summary>
        /// When the invoice amount parses to zero, any positive payment meets the &gt;= check and
        /// is labelled PAGO.
        /// </summary>
        private static decimal ParseValor(string valor)
        {
            decimal resultado;
            decimal.TryParse((valor ?? "").Replace("R$", ""), NumberStyles.Number, new CultureInfo("pt-BR"), out resultado);
            return resultado;
        }

        #endregion

        #region " Propriedades "

        public string SequencialFatura { get; set; }
        public string TamanhoFonte { get; set; }
        public string CorFatura { get; set; }
        public string VerificaValorPagamento { get; set; }
        public string FaseFatura { get; set; }
        public string DataVencimento { get; set; }
        public string FormaEnvioFatura { get; set; }
        public string CodigoMoeda { get; set; }
        public string ValorFatura { get; set; }
        public string ValorFaturaAnterior { get; set; }
        public string TotalPagamentoFaturaAnterior { get; set; }
        public string ValorPagamentoMinimo { get; set; }
        public string ValorPagamentoMinimoAnterior { get; set; }
        public string TotalComprasFatura { get; set; }
        public string TotalOutrosDebitos { get; set; }
        public string TotalOutrosCreditos { get; set; }
        public string DataVencimentoFaturaAnterior { get; set; }
        public string LinhaDigitavel { get; set; }
        public bool LinhaDigitavelVisible { get; set; }
        public bool QRCodePixVisible { get; set; }
        public string CorIcones { get; set; }
        public string FaturaTitleColor { get; set; }
        public bool TotalPagamentoFaturaAnteriorVisible { get; set; }
        public string Url_Fatura { get; set; }
        public string IconeVencimento { get; set; }
        public string IconeValorFatura { get; set; }
        public string IconeValorPagamento { get; set; }
        public string IconeTotalCompras { get; set; }
        public string IconeOutrosDebitos { get; set; }
        public string IconeOutrosCreditos { get; set; }
        public string IconeLinhaDigitavel { get; set; }
        public string IconeVisualizar { get; set; }

        #endregion
    }
}
