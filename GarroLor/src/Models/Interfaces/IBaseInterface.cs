namespace GarroLor.Models.Interfaces
{
    /// <summary>
    /// Common base of the model interfaces.
    /// </summary>
    public interface IBaseInterface { }
}
