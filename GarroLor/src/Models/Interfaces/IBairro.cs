/*
 * Model contract that adds a single settable string, Nome, to IBaseInterface.
 */
namespace GarroLor.Models.Interfaces
{
    public interface IBairro : IBaseInterface
    {
        #region Variables

        string Nome { get; set; }

        #endregion
    }
}
