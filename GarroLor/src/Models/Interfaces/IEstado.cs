/*
 * Model contract with two settable strings, Sigla and Nome.
 */
namespace GarroLor.Models.Interfaces
{
    public interface IEstado : IBaseInterface
    {
        #region Variables

        string Sigla { get; set; }
        string Nome { get; set; }

        #endregion
    }
}
