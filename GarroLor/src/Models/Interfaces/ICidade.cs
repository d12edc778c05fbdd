/*
 * Model contract with an int Codigo and a string Nome.
 */
namespace GarroLor.Models.Interfaces
{
    public interface ICidade : IBaseInterface
    {
        #region Variables

        int Codigo { get; set; }
        string Nome { get; set; }

        #endregion
    }
}
