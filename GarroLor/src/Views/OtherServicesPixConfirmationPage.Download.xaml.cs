/*
 * Captures the ComprovantePix view as an image, saves it to the file named by _filename, and then
 * marks the receipt as generated on both this page and the view model.
 */
using GarroLor.Classes;
using GarroLor.Helper;
using GarroLor.ViewModels;
using ImageFromXamarinUI;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    public partial class OtherServicesPixConfirmationPage : ContentPage
    {
        private Task GravarPng() => DownloadComprovante(this, EventArgs.Empty);

        private async Task DownloadComprovante(object sender, EventArgs e)
        {
            try
            {
               
                //gerar comprovante
                _imageStream = await ComprovantePix.CaptureImageAsync();

                PCLStorageHelper.SaveImage(Commom.StreamToByteArray(_imageStream), _filename);

                // Both flags are set only after the capture and the save return without an
                // exception, so a failure leaves them as they were.
                _comprovanteGerado = true;
                OtherServicesPixConfirmationPageViewModel.ComprovanteGerado = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }      
    }
}
