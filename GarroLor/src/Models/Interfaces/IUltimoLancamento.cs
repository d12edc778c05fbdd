namespace GarroLor.Models.Interfaces
{
    /// <summary>
    /// Recent card entry.
    /// </summary>
    public interface IUltimoLancamento : IBaseInterface { }
}
