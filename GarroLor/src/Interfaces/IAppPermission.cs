/*
 * Declares one synchronous check of whether location access is allowed.
 */
namespace GarroLor.Interfaces
{
    public interface IAppPermission
    {
        bool CanAccessLocation();
    }
}
