namespace GarroLor.Models.Interfaces
{
    /// <summary>
    /// Phone number.
    /// </summary>
    public interface ITelefone : IBaseInterface { }
}
