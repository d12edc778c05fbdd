/*
 * Declares two getters that return the app's build and version as strings.
 */
namespace GarroLor.Interfaces
{
    public interface IAppVersion
    {
        string GetBuild();

        string GetVersion();
    }
}
