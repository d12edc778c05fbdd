namespace GarroLor.Models.Interfaces
{
    /// <summary>
    /// Bill of payment (Boleto) and its payment (PagamentoBoleto).
    /// </summary>
    public interface IBoleto : IBaseInterface { }
}
