namespace GarroLor.Models.Interfaces
{
    /// <summary>
    /// Store, from the list (Loja) or from a QR code (LojaQRCode).
    /// </summary>
    public interface ILoja : IBaseInterface { }
}
