/*
 * Declares one asynchronous scan that yields a string; a bool flags whether it is a bill-payment
 * scan.
 */
using System.Threading.Tasks;

namespace GarroLor.Interfaces
{
    public interface IQrBarcodeScanning
    {
        #region Methods

        Task<string> ScanAsync(bool isBillpayment);
        #endregion
    }
}
