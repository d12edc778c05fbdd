/*
 * Models a Pix transfer across its steps. The XML constructor reads a lookup response with
 * beneficiary data, Pix id, status, fee and alert message. The copy constructor starts a new
 * request from an earlier one with another key type, and UpdatePix and UpdatePixId merge later
 * server data into an existing instance. ValorPix, ChavePix and TipoChave are never filled from
 * XML.
 */
using System.Xml;

using GarroLor.Custom;
using GarroLor.Enum;
using GarroLor.Models.Interfaces;
using Xamarin.Forms;

namespace GarroLor.Models
{
    public class Pix : ModelBase, IPix
    {
        #region Construtor

        /// <summary>
        /// Copies the recipient, amount and key from an earlier Pix but swaps in a new key type.
        /// PixId and StatusPix are not copied, and Status stays null.
        /// </summary>
        public Pix(Pix pix, TipoChavePix tipoChavePix)
        {
            this.NomeBeneficiario = pix.NomeBeneficiario;
            this.CpfCnpjBeneficiario = pix.CpfCnpjBeneficiario;
            this.InstituicaoPagamento = pix.InstituicaoPagamento;
            this.ValorPix = pix.ValorPix;
            this.ChavePix = pix.ChavePix;
            this.TipoChave = pix.TipoChave;
            this.TipoChavePix = tipoChavePix;
        }

        public Pix(XmlElement element)
        {
            // ValorPix, ChavePix, TipoChave and TipoChavePix are not read from this response, so
            // they stay at their defaults.
            this.Status = new StatusRequest(this.GetNodeElement(element, "erro"));
            this.NomeBeneficiario = this.GetTextValue(element, "nm_beneficiario");
            this.CpfCnpjBeneficiario = this.GetTextValue(element, "de_cpf_beneficiario");
            this.InstituicaoPagamento = this.GetTextValue(element, "de_inst_pagamento");
            this.PixId = this.GetTextValue(element, "de_pix_id");
            this.StatusPix = this.GetTextValue(element, "tp_status_pix");
            this.ValorTarifa = this.GetTextValue(element, "vl_tarifa");
            this.MensagemAlerta = this.GetTextValue(element, "de_msg_alerta");
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Replaces only the id and the three beneficiary fields, turning nulls into "". Amount,
        /// key, status, fee and message are kept.
        /// </summary>
        public void UpdatePix(Pix pix)
        {
            this.PixId = pix.PixId ?? string.Empty;
            this.NomeBeneficiario = pix.NomeBeneficiario ?? string.Empty;
            this.CpfCnpjBeneficiario = pix.CpfCnpjBeneficiario ?? string.Empty;
            this.InstituicaoPagamento = pix.InstituicaoPagamento ?? string.Empty;
        }

        /// <summary>
        /// A null id is stored as "".
        /// </summary>
        public void UpdatePixId(string pixId)
        {
            this.PixId = pixId ?? string.Empty;
        }

        #endregion

        #region Propriedades

        public string PixId { get; set; }
        public string StatusPix { get; set; }
        public string NomeBeneficiario { get; set; }
        public string CpfCnpjBeneficiario { get; set; }
        public string InstituicaoPagamento { get; set; }
        public string ValorTarifa { get; set; }
        public string MensagemAlerta { get; set; }
        public string ValorPix { get; set; }
        public string ChavePix { get; set; }
        public string TipoChave { get; set; }
        public TipoChavePix TipoChavePix { get; set; }

        #endregion
    }
}
