/*
 * Builds a store record from an XML element, trimming every text field and passing address and
 * phone data to the Endereco and Telefone factories. The delivery flag is turned into display
 * text, which in turn drives isDeliveryVisible, and DeliveryImage supplies a green font glyph.
 * LojaFactory builds a store from plain values where no XML is involved.
 */
using System;
using System.Xml;

using Xamarin.Forms;

using static GarroLor.Models.Endereco;
using GarroLor.Models.Interfaces;
using static GarroLor.Models.Telefone;

namespace GarroLor.Models
{
    public class Loja : ModelBase, ILoja
    {
        #region Construtor

        public Loja()
        {
        }

        public Loja(XmlElement element)
        {
            // When no "erro" tag exists, GetNodeElement returns the whole element, so the status
            // reads "cod" and "msg" from anywhere inside it.
            this.Status = new StatusRequest(this.GetNodeElement(element, "erro"));

            this.Codigo = this.GetTextValue(element, "cd_loja").Trim();
            this.Nome = this.GetTextValue(element, "nm_loja_abrev").Trim();
            this.Cnpj = this.GetTextValue(element, "nu_cnpj_loja").Trim();
            // The factory takes its arguments in this fixed order: street, district, city, number,
            // complement, state, latitude, longitude.
            this.Endereco = EnderecoFactory.NovoEndereco(
                this.GetTextValue(element, "end_nm_logradouro").Trim(),
                this.GetTextValue(element, "end_nm_bairro").Trim(),
                this.GetTextValue(element, "end_nm_cidade").Trim(),
                this.GetTextValue(element, "end_numero").Trim(),
                this.GetTextValue(element, "end_complemento").Trim(),
                this.GetTextValue(element, "end_sg_uf").Trim(),
                this.GetTextValue(element, "end_latitude").Trim(),
                this.GetTextValue(element, "end_longitude").Trim());
            this.Telefone = TelefoneFactory.NovoTelefone(
                this.GetTextValue(element, "de_tel_comercial").Trim());
            this.Email = this.GetTextValue(element, "de_end_mail").Trim();
            this.Url = this.GetTextValue(element, "de_url").Trim();
            this.RamoAtividade = this.GetTextValue(element, "nm_ramo_atividade").Trim();
            this.Rede = this.GetTextValue(element, "nm_rede").Trim();
            this.PercentualCashBack = this.GetTextValue(element, "de_pc_cashback").Trim();
            this.UrlDelivery = this.GetTextValue(element, "de_url_delivery").Trim();
            // "S" becomes "Delivery disponível" and "N" becomes empty, so isDeliveryVisible is
            // true for "S" or for any other non-empty flag value.
            this.possuiDelivery = this.GetTextValue(element, "fl_delivery").Trim().Replace("S","Delivery disponível").Replace("N","");
        }

        #endregion

        #region Propriedades

        public string Codigo { get; set; }
        public string Nome { get; private set; }
        public string Cnpj { get; set; }
        public Endereco Endereco { get; private set; }
        public Telefone Telefone { get; private set; }
        public string Email { get; private set; }
        public string RamoAtividade { get; private set; }
        public string Rede { get; private set; }
        public string Url { get; set; }
        public string UrlDelivery { get; set; }
        public string PercentualCashBack { get; set; }
        public string possuiDelivery { get; set; }

        /// <summary>
        /// This compares with the empty string, not null, and LojaFactory leaves possuiDelivery
        /// null, so this is true for stores built there.
        /// </summary>
        public bool isDeliveryVisible => this.possuiDelivery != "";

        /// <summary>
        /// A new FontImageSource is created on each read, using the "MD" font family and painted
        /// green.
        /// </summary>
        public ImageSource DeliveryImage
        {
            get
            {
                var img = new FontImageSource
                {
                    FontFamily = "MD",
                    Glyph = "\udb81\udd3e",                    
                };
                img.Color = Color.Green;
                return img;
            }
        }

        #endregion

        #region Factory

        /// <summary>
        /// The factory is nested inside Loja so it can assign Nome, Endereco and the other private
        /// setters. It leaves Cnpj, PercentualCashBack, possuiDelivery and Status unset.
        /// </summary>
        public static class LojaFactory
        {
            public static Loja NovaLoja(string codigo,
                string nome,
                Endereco endereco = null,
                Telefone telefone = null,
                string email = "",
                string ramoAtividade = "",
                string rede = "",
                string url = "",
                string urldelivery = "")
            {
                var loja = new Loja
                {
                    Codigo = codigo,
                    Nome = nome,
                    Endereco = endereco,
                    Telefone = telefone,
                    Email = email,
                    RamoAtividade = ramoAtividade,
                    Rede = rede,
                    Url = url,
                    UrlDelivery = urldelivery
                };

                return loja;
            }
        }

        #endregion
    }
}
