/*
 * Model contract that mixes data and presentation. Amounts, dates and the currency code are all
 * strings, so none of them can be compared or summed without parsing. The bool flags and the color
 * and icon strings describe how each value is shown.
 */
namespace GarroLor.Models.Interfaces
{
    public interface IFatura : IBaseInterface
    {
        #region Variables

        string SequencialFatura { get; set; }
        string FaseFatura { get; set; }
        string DataVencimento { get; set; }
        string FormaEnvioFatura { get; set; }
        string CodigoMoeda { get; set; }
        string ValorFatura { get; set; }
        string ValorFaturaAnterior { get; set; }
        string TotalPagamentoFaturaAnterior { get; set; }
        string ValorPagamentoMinimo { get; set; }
        string ValorPagamentoMinimoAnterior { get; set; }
        string TotalComprasFatura { get; set; }
        string TotalOutrosDebitos { get; set; }
        string TotalOutrosCreditos { get; set; }
        string DataVencimentoFaturaAnterior { get; set; }
        string LinhaDigitavel { get; set; }
        string QRCodePix { get; set; }
        /// <summary>
        /// These are separate settable flags; nothing in the contract ties them to whether
        /// LinhaDigitavel or QRCodePix actually holds a value, so whoever sets the strings must set
        /// the flags too.
        /// </summary>
        bool LinhaDigitavelVisible { get; set; }
        bool QRCodePixVisible { get; set; }
        string CorIcones { get; set; }
        string FaturaTitleColor { get; set; }
        /// <summary>
        /// This is likewise a standalone flag, not linked by the contract to the
        /// TotalPagamentoFaturaAnterior value.
        /// </summary>
        bool TotalPagamentoFaturaAnteriorVisible { get; set; }
        string IconeVencimento { get; set; }
        string IconeValorFatura { get; set; }
        string IconeValorPagamento { get; set; }
        string IconeTotalCompras { get; set; }
        string IconeOutrosDebitos { get; set; }
        string IconeOutrosCreditos { get; set; }
        string IconeLinhaDigitavel { get; set; }
        string IconeVisualizar { get; set; }
        #endregion
    }
}
