/*
 * Model contract with three string properties; DataAlerta is kept as text, not as a date type.
 */
namespace GarroLor.Models.Interfaces
{
    public interface IAlerta : IBaseInterface
    {
        #region Variables

        string Titulo { get; set; }
        string Mensagem { get; set; }
        string DataAlerta { get; set; }
        #endregion
    }
}
