namespace GarroLor.Models.Interfaces
{
    /// <summary>
    /// Card.
    /// </summary>
    public interface ICartao : IBaseInterface { }
}
