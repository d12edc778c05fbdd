/*
 * Saves a Pix payment receipt, records it in the local database and opens the system share sheet
 * for it. The share button drives the flow. When the receipt is not marked as generated, it awaits
 * GravarPng, and then GravarComprovante builds the file path and inserts the history record. The
 * file at that path is then shared, so the record and the shared file point to the same location.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using GarroLor.Classes;
using GarroLor.Database;
using GarroLor.DatabaseModels;
using static GarroLor.Models.Acesso;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Plugin.NetStandardStorage;
using Plugin.NetStandardStorage.Abstractions.Interfaces;
using Syncfusion.Licensing;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;

namespace GarroLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherServicesPixConfirmationPage : ContentPage
    {
        protected DataAccess _dataAccess = new DataAccess();

        protected Stream _imageStream;
        protected string _filename;
        protected string _path;
        protected Boolean _comprovanteGerado;

        public OtherServicesPixConfirmationPage()
        {
            InitializeComponent();

            // The name is built from the current local time, with slashes, spaces and colons
            // turned into underscores so it holds no path separators or other characters that file
            // systems reject. It is set once per page instance, so repeated taps reuse the same
            // name.
            this._filename = "comprovante_" + DateTime.Now.ToString().Replace("/", "_").Replace(" ", "_").Replace(":", "_") + ".png"; 
        }

        private async void Button_Compartilhar_Clicked(object sender, EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading("Salvando e Compartilhando comprovante..."))
                {
                    if (!this._comprovanteGerado)
                    {
                        // Awaited, so the history record is written only after the image is
                        // saved, and a failed capture ends in the alert below.
                        await this.GravarPng();
                        this.GravarComprovante();
                    }
                    
                    // When the stream is null, nothing is shared and no message is shown.
                    if (this._imageStream != null)
                    {
                        var shareFile = new ShareFileRequest
                        {
                            Title = "Comprovante de Pagamento",
                            File = new ShareFile(this._path)
                        };
                        // _path is assigned only in GravarComprovante, so this shares the same
                        // file that was stored in the history record.
                        await Share.RequestAsync(shareFile);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one rethrown from GravarComprovante, ends here and asks
                // the user to tap the button again.
                Commom.Alert("Erro ao compartilhar comprovante", "Clique no botão 'Compatilhar Comprovante' e tente novamente. Persistindo o erro, informe o suporte através do 'Fale Conosco'.");
            }
        }

        private void GravarComprovante()
        {
            try
            {
                // The local storage root is joined with the file name, so FullFilePath holds an
                // absolute location rather than a bare name.
                IFolder folder = new Plugin.NetStandardStorage.Implementations.FileSystem().LocalStorage;

                this._path = Path.Combine(
                    folder.FullPath,
                    this._filename
                );

                DateTime dataCadastro = DateTime.Now;

                GarroLor.DatabaseModels.Comprovante objModel = new GarroLor.DatabaseModels.Comprovante
                {
                    Titulo = "Comprovante Pix - " + dataCadastro.ToString("dd/MM/yyyy"),
                    FileName = this._filename,
                    FullFilePath = this._path,
                    DataCadastro = dataCadastro,
                    Cartao = Cliente.Cartao.Numero
                };

                this._dataAccess.InsertComprovante(objModel);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
