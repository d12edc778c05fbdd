/*
 * Model contract whose only member is a settable StatusRequest Status.
 */
namespace GarroLor.Models.Interfaces
{
    public interface IRetornoEnvio : IBaseInterface
    {
        #region Variables

        StatusRequest Status { get; set; }
        #endregion
    }
}
