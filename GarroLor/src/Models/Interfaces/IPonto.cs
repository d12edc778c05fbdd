namespace GarroLor.Models.Interfaces
{
    /// <summary>
    /// Points entry.
    /// </summary>
    public interface IPonto : IBaseInterface { }
}
