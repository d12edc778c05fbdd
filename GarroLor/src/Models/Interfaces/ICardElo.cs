namespace GarroLor.Models.Interfaces
{
    /// <summary>
    /// Elo virtual card request.
    /// </summary>
    public interface ICardElo : IBaseInterface { }
}
