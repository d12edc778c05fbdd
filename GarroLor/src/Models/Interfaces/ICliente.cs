namespace GarroLor.Models.Interfaces
{
    /// <summary>
    /// Card holder.
    /// </summary>
    public interface ICliente : IBaseInterface { }
}
