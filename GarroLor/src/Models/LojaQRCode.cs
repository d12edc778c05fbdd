/*
 * Reads a store and an authorized payment from a QR code lookup response. It then marks the record
 * Completo when both the amount and the installment count are positive integers.
 */
using System.Xml;

using GarroLor.Models.Interfaces;

namespace GarroLor.Models
{
    public class LojaQRCode : ModelBase, ILoja
    {
        string _valor = null;

        #region Construtor

        public LojaQRCode()
        {
        }

        public LojaQRCode(XmlElement element)
        {
            this.Status = new StatusRequest(this.GetNodeElement(element, "erro"));

            this.Codigo = this.GetTextValue(element, "cd_loja").Trim();
            this.Nome = this.GetTextValue(element, "nm_loja").Trim();
            this.Cnpj = this.GetTextValue(element, "nu_cnpj_loja").Trim();
            this.Valor = this.GetTextValue(element, "vl_autoriz").Trim();
            this.Parcelas = this.GetTextValue(element, "qt_parc").Trim();
            // ValidarRetorno reads both Valor and Parcelas, so it must run after they are set.
            ValidarRetorno();
        }

        #endregion

        #region Propriedades

        public string Codigo { get; set; }
        public string Nome { get; set; }
        public string Cnpj { get; set; }
        public string Valor
        {
            get { return _valor; }
            // Null or empty input is ignored, so the previous value is kept, which is null at
            // first. Integer division drops the last two digits: "1250" gives "12", and "99" gives
            // "0", which later leaves Completo false.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    _valor = (int.Parse(value) / 100).ToString();
                }
            }
        }
        public string Parcelas { get; set; }
        public bool Completo { get; set; }
        #endregion

        /// <summary>
        /// Completo stays false unless both strings are non-empty and parse to integers above zero.
        /// </summary>
        private void ValidarRetorno()
        {
            if (!string.IsNullOrEmpty(this.Valor) && !string.IsNullOrEmpty(this.Parcelas) && int.Parse(this.Valor) > 0 && int.Parse(this.Parcelas) > 0)
            {
                this.Completo = true;
            }
        }
    }
}
