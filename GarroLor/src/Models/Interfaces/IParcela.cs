/*
 * Model contract for one installment. It keeps status, dates and every amount as strings, so any
 * arithmetic needs parsing first. It also carries icon, color and visibility properties used for
 * display.
 */
namespace GarroLor.Models.Interfaces
{
    public interface IParcela : IBaseInterface
    {
        #region Variables

        string StatusParcela { get; set; }
        string NumeroParcela { get; set; }
        string DataVencimento { get; set; }
        string DataPagamento { get; set; }
        string ValorParcela { get; set; }
        string ValorMulta { get; set; }
        string ValorJurosMora { get; set; }
        string ValorDesconto { get; set; }
        string ValorPagamento { get; set; }
        string LocalPagamento { get; set; }
        string LinhaDigitavel { get; set; }
        string QRCodePix { get; set; }
        /// <summary>
        /// These flags are independent of LinhaDigitavel and QRCodePix; the contract does not keep
        /// them in step, so the code filling the strings must set the flags as well.
        /// </summary>
        bool LinhaDigitavelVisible { get; set; }
        bool QRCodePixVisible { get; set; }
        string IconeNumeroParcela { get; set; }
        string IconeDataVencimento { get; set; }
        string IconeDataPagamento { get; set; }
        string IconeValorParcela { get; set; }
        string IconeValorMulta { get; set; }
        string IconeValorJurosMora { get; set; }
        string IconeValorDesconto { get; set; }
        string IconeValorPagamento { get; set; }
        string IconeLocalPagamento { get; set; }
        string IconeVisualizar { get; set; }
        string ParcelaTextColor { get; set; }
        string IconeColor { get; set; }
        /// <summary>
        /// There are two more standalone visibility flags, for the view icon and the Pix icon, and
        /// neither is derived from any other property.
        /// </summary>
        bool IconeVisualizarVisible { get; set; }
        bool IconePixVisible { get; set; }
        #endregion
    }
}
