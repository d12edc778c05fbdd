namespace GarroLor.Models.Interfaces
{
    /// <summary>
    /// Invoice entry.
    /// </summary>
    public interface ILancamento : IBaseInterface { }
}
