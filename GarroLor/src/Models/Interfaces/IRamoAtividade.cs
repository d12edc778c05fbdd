namespace GarroLor.Models.Interfaces
{
    /// <summary>
    /// Store line of business.
    /// </summary>
    public interface IRamoAtividade : IBaseInterface { }
}
