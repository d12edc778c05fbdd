/*
 * Captures the visible receipt view as a PNG, saves it, records it in the local database and opens
 * the platform share sheet for it. The share button drives the flow: on its first successful run
 * it calls GravarPng and then GravarComprovante, and every run then shares the file at _path. The
 * fields carry state between these steps: _filename is fixed in the constructor, _path is set by
 * GravarComprovante, and _comprovanteGerado stops the image being captured and recorded again on
 * later clicks.
 */
using GarroLor.Classes;
using GarroLor.DatabaseModels;
using GarroLor.Helper;
using static GarroLor.Models.Acesso;
using GarroLor.ViewModels;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Essentials = Xamarin.Essentials;
using Plugin.NetStandardStorage;
using Plugin.NetStandardStorage.Abstractions.Interfaces;
using Plugin.NetStandardStorage.Implementations;
using System;
using System.Threading.Tasks;
using System.IO;
using Acr.UserDialogs;
using ImageFromXamarinUI;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherServicesPayQrCodeConfirmationPage : ContentPage
    {
        protected System.IO.Stream _imageStream;
        protected string _filename;
        protected string _path;
        protected bool _comprovanteGerado;

        protected Database.DataAccess _dataAccess = new Database.DataAccess();

        public OtherServicesPayQrCodeConfirmationPage()
        {
            InitializeComponent();

            // Slashes, spaces and colons in the culture-formatted timestamp become underscores, so
            // "comprovante_" plus the current date and time can be used as a file name.
            _filename = "comprovante_" + DateTime.Now.ToString().Replace("/", "_").Replace(" ", "_").Replace(":", "_") + ".png";
        }

        private async void Button_Compartilhar_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The using block disposes the loading dialog on every exit path, including thrown
                // exceptions, and it stays open while the share sheet is awaited.
                using (var dialog = UserDialogs.Instance.Loading("Salvando e Compartilhando comprovante...", null, null, true, null))
                {
                    if (!_comprovanteGerado)
                    {
                        // Awaited, so the record is written only after the image is saved, and a
                        // failed capture ends in the alert below.
                        await GravarPng();
                        GravarComprovante();
                    }

                    // Null when no capture has produced an image, in which case
                    // nothing is shared and no error is shown.
                    if (_imageStream != null)
                    {
                        var request = new Essentials.ShareFileRequest();
                        request.Title = "Comprovante de Pagamento";
                        // _path is set only in GravarComprovante, so later clicks share the file
                        // path recorded on the first run.
                        request.File = new Essentials.ShareFile(_path);

                        await Essentials.Share.RequestAsync(request);
                    }
                }
            }
            catch (Exception)
            {
                Commom.Alert("Erro ao compartilhar comprovante", "Clique no botão 'Compatilhar Comprovante' e tente novamente. Persistindo o erro, informe o suporte através do 'Fale Conosco'.");
            }
        }

        /// <summary>
        /// Builds the full path in local storage and stores a Comprovante record tied to the
        /// current client's card number.
        /// </summary>
        private void GravarComprovante()
        {
            try
            {
                IFolder folder = new FileSystem().LocalStorage;
                _path = Path.Combine(folder.FullPath, _filename);
                DateTime dataAtual = DateTime.Now;
                var comprovante = new Comprovante()
                {
                    Titulo = "Comprovante Pagto - " + dataAtual.ToString("dd/MM/yyyy"),
                    FileName = _filename,
                    FullFilePath = _path,
                    DataCadastro = dataAtual,
                    Cartao = Cliente.Cartao.Numero
                };

                _dataAccess.InsertComprovante(comprovante);
            }
            catch (Exception ex)
            {
                // Errors surface to the share handler's catch, which shows the retry alert.
                throw ex;
            }
        }

        private async Task GravarPng()
        {
            try
            {
                // Only the receipt layout currently shown is captured, either the boleto receipt
                // or the QR code receipt.
                if (ComprovanteBoleto.IsVisible)
                    _imageStream = await ComprovanteBoleto.CaptureImageAsync();
                else
                    _imageStream = await ComprovanteQrCode.CaptureImageAsync();

                PCLStorageHelper.SaveImage(Commom.StreamToByteArray(_imageStream), _filename);

                // These flags are set only after the save succeeds, so a failed capture or save is
                // retried on the next click.
                _comprovanteGerado = true;
                OtherServicesPayQrCodeConfirmationPageViewModel.ComprovanteGerado = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
