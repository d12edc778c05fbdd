namespace GarroLor.Models.Interfaces
{
    /// <summary>
    /// Balance of a group (wallet).
    /// </summary>
    public interface ISaldoGrupo : IBaseInterface { }
}
