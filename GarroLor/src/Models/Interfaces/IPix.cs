namespace GarroLor.Models.Interfaces
{
    /// <summary>
    /// Pix transfer.
    /// </summary>
    public interface IPix : IBaseInterface { }
}
