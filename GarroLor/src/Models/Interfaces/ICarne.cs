/*
 * Model contract made entirely of string properties. Money values, dates and the installment count
 * are held as text, so callers must parse them before doing arithmetic and must format them for
 * display.
 */
namespace GarroLor.Models.Interfaces
{
    public interface ICarne :IBaseInterface
    {
        #region Variables

        string SequencialCarne { get; set; }
        string StatusCarne { get; set; }
        string DataCompra { get; set; }
        string ValorGlobal { get; set; }
        string ValorEntrada { get; set; }
        string ValorAberto { get; set; }
        string ValorMulta { get; set; }
        string ValorJurosMora { get; set; }
        string ValorTotalAPagar { get; set; }
        string QuantidadeParcelas { get; set; }
        string NomeLoja { get; set; }
        /// <summary>
        /// These properties, named Cor, Color and Icone, hold presentation values as strings, with
        /// one Icone entry for each displayed data field.
        /// </summary>
        string CorIcones { get; set; }
        string CarneTextColor { get; set; }
        string IconeDataCompra { get; set; }
        string IconeValorGlobal { get; set; }
        string IconeValorEntrada { get; set; }
        string IconeQuantidadeParcelas { get; set; }
        string IconeLoja { get; set; }
        string IconeVisualizar { get; set; }
        #endregion
    }
}
