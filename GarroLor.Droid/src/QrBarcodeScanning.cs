// Stand-in of the phone camera's code scanner (no camera here): a scan returns what a test put in front of it.
using System.Threading.Tasks;
using GarroLor.Droid;
using GarroLor.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(QrBarcodeScanning))]
namespace GarroLor.Droid
{
    /// <summary>
    /// Leitura pela câmera (stand-in): devolve o texto do código que está diante da câmera (InFrontOfCamera,
    /// definido por um teste) e o retira; sem nada diante dela a leitura é cancelada (null).
    /// </summary>
    public class QrBarcodeScanning : IQrBarcodeScanning
    {
        public static string InFrontOfCamera { get; set; }

        public Task<string> ScanAsync(bool isBillpayment)
        {
            var texto = InFrontOfCamera;
            InFrontOfCamera = null;
            return Task.FromResult(texto);
        }
    }
}
