// Stand-in for Xam.Plugin.Connectivity (Plugin.Connectivity), which NuGet does not serve here.
// Connected unless a test sets IsConnected; IsRemoteReachable makes a real TCP connection.
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static bool IsSupported => true;

        public static ConnectivityImplementation Current { get; set; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation
    {
        public bool IsConnected { get; set; } = true;

        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            if (!IsConnected)
                return false;

            using (var cliente = new TcpClient())
            {
                var conexao = cliente.ConnectAsync(host, port);
                _ = conexao.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
                if (await Task.WhenAny(conexao, Task.Delay(msTimeout)) != conexao || conexao.IsFaulted)
                    return false;
                return cliente.Connected;
            }
        }
    }
}
