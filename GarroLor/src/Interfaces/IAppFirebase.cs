/*
 * Declares one parameterless void call, so a caller gets no result to check.
 */
namespace GarroLor.Interfaces
{
    public interface IAppFirebase
    {
        void FireBaseHandShake();
    }
}
