/*
 * Represents one installment plan option: the count, interest rate, installment value and total,
 * read from XML or given directly. Only the XML constructor fills NumeroParcelas and
 * DescricaoParcela, and nothing here sets Parcela or Status.
 */
using System.Xml;

using GarroLor.Models.Interfaces;
using GarroLor.Custom;

namespace GarroLor.Models
{
    public class Parcelamento : ModelBase
    {
        public Parcelamento() { }

        /// <summary>
        /// Values are kept as raw strings, and no Status is read.
        /// </summary>
        public Parcelamento(XmlElement element)
        {
            this.QtdeParcelas = this.GetTextValue(element, "qt_parcelas");
            this.JurosParcela = this.GetTextValue(element, "pc_juros");
            this.ValorParcela = this.GetTextValue(element, "vl_parcela");
            this.ValorTotalParcelado = this.GetTextValue(element, "vl_tot_parcelado");
            this.NumeroParcelas = this.GetTextValue(element, "nu_parcela");
            this.DescricaoParcela = this.GetTextValue(element, "de_parcela");
        }

        /// <summary>
        /// Produces the same four fields as ParcelamentoFactory.NovoParcelamento, with the same
        /// argument order.
        /// </summary>
        public Parcelamento(string qtdeParcelas, string jurosParcela, string valorParcela, string valorTotalParcelado)
        {
            this.QtdeParcelas = qtdeParcelas;
            this.JurosParcela = jurosParcela;
            this.ValorParcela = valorParcela;
            this.ValorTotalParcelado = valorTotalParcelado;
        }

        public string QtdeParcelas { get; set; }
        public string JurosParcela { get; set; }
        public string ValorParcela { get; set; }
        public string ValorTotalParcelado { get; set; }
        public string NumeroParcelas { get; set; }
        public string DescricaoParcela { get; set; }
        public string Parcela { get; set; }

        #region Factory

        /// <summary>
        /// Fills the four fields through an object initializer on the parameterless constructor;
        /// the other fields stay null.
        /// </summary>
        public static class ParcelamentoFactory
        {
            public static Parcelamento NovoParcelamento(string qtdeParcelas, string jurosParcela, string valorParcela, string valorTotalParcelado)
            {
                var parcelamento = new Parcelamento
                {
                    QtdeParcelas = qtdeParcelas,
                    JurosParcela = jurosParcela,
                    ValorParcela = valorParcela,
                    ValorTotalParcelado = valorTotalParcelado,
                };

                return parcelamento;
            }
        }

        #endregion
    }
}
