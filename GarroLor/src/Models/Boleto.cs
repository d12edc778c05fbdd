/*
 * Turns one XML element into a payment slip model. The nested "erro" node becomes a StatusRequest,
 * and each slip field is copied as text from its own tag: identifiers, the typeable line, issuer,
 * beneficiary and payer with their tax ids, the due date and the amounts. Amounts and dates are
 * kept as the strings received, with no parsing or formatting, so callers show them as they came.
 * Only the updatable-amount flag is turned into a bool.
 */
using System.Xml;
using GarroLor.Models.Interfaces;

namespace GarroLor.Models
{
    public class Boleto : ModelBase, IBoleto
    {
        #region " Construtores "

        /// <summary>
        /// Builds a slip without XML; every property stays unset until it is assigned.
        /// </summary>
        public Boleto()
        {
        }

        public Boleto(XmlElement element)
        {
            Status = new StatusRequest(GetNodeElement(element, "erro"));
            SequencialBoleto = GetTextValue(element, "nu_seq_boleto");
            IdentificadorBoleto = GetTextValue(element, "id_boleto");
            LinhaDigitavel = GetTextValue(element, "de_linha_digitavel");
            BancoEmissor = GetTextValue(element, "nm_banco_emissor");
            Beneficiario = GetTextValue(element, "nm_beneficiario");
            CpfCnpjBeneficiario = GetTextValue(element, "de_cpf_cnpj_beneficiario");
            NomePagador = GetTextValue(element, "nm_pagador");
            CpfCnpjPagador = GetTextValue(element, "de_cpf_cnpj_pagador");
            DataVencimentoBoleto = GetTextValue(element, "dt_venc_boleto");
            ValorBoleto = GetTextValue(element, "vl_a_pagar_boleto");
            ValorBoletoOriginal = GetTextValue(element, "vl_original_boleto");
            ValorDesconto = GetTextValue(element, "vl_descontos");
            ValorAcrescimo = GetTextValue(element, "vl_acrescimos");
            ValorTarifa = GetTextValue(element, "vl_tarifa");
            // Only an exact "S" makes the updatable amount visible; "N", an empty value or any
            // other text, including lowercase "s", leaves it false.
            ValorAtualizavelVisible = GetTextValue(element, "fl_vl_atualizavel") == "S" ? true : false;
        }

        #endregion

        #region " Propriedades "

        public string SequencialBoleto { get; set; }
        public string IdentificadorBoleto { get; set; }
        public string LinhaDigitavel { get; set; }
        public string BancoEmissor { get; set; }
        public string Beneficiario { get; set; }
        public string CpfCnpjBeneficiario { get; set; }
        public string NomePagador { get; set; }
        public string CpfCnpjPagador { get; set; }
        public string DataVencimentoBoleto { get; set; }
        public string ValorBoleto { get; set; }
        public string ValorBoletoOriginal { get; set; }
        public string ValorDesconto { get; set; }
        public string ValorAcrescimo { get; set; }
        public string ValorTarifa { get; set; }
        public bool ValorAtualizavelVisible { get; set; }

        #endregion
    }
}
