/*
 * Declares four synchronous boolean checks of network connection state.
 */
namespace GarroLor.Interfaces
{
    public interface IAppConnectivityShared
    {
        bool IsConnected();

        bool IsConnectedWifi();

        bool IsConnectedMobile();

        bool IsConnectedFast();
    }
}
