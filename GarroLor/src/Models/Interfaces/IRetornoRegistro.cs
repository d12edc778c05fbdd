/*
 * Same shape as IRetornoEnvio: one settable StatusRequest Status.
 */
namespace GarroLor.Models.Interfaces
{
    public interface IRetornoRegistro : IBaseInterface
    {
        #region Variables

        StatusRequest Status { get; set; }

        #endregion
    }
}
