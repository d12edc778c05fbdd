/*
 * Shows a terms document as a PDF and records the user's choice. OnNavigatedTo takes the file name
 * from Acesso.Cliente.NomeArquivoPdfAceite. LoadPdfAsync downloads that file with HttpClient and
 * exposes the response stream through PdfDocumentStream, which raises change notification.
 * AcceptCommand registers acceptance with the service: a status message of "OK" leads to the
 * greeting page, and anything else leads back to the navigation root. RejectCommand sends the user
 * to the login page with a message that the terms must be accepted.
 */
using GarroLor.Classes;
using GarroLor.Functions;
using GarroLor.Loggers;
using GarroLor.Models;
using static GarroLor.Models.MensagemErro;
using GarroLor.Resources;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace GarroLor.ViewModels
{
    public class PdfAcceptPageViewModel : ViewModelBase
    {
        private Stream _pdfDocumentStream;
        public Stream PdfDocumentStream
        {
            get { return _pdfDocumentStream; }
            set { this.SetProperty(ref this._pdfDocumentStream, value); }
        }

        public DelegateCommand AcceptCommand { get; }
        public DelegateCommand RejectCommand { get; }

        /// <summary>
        /// Holds the file name relative to the service base address, as read from the client
        /// record.
        /// </summary>
        private string _urlFatura = string.Empty;
        public PdfAcceptPageViewModel(
                INavigationService navigationService,
                IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Titulo = "Termos e Condições";
            _dialogService = dialogService;
            AcceptCommand = new DelegateCommand(Accept);
            RejectCommand = new DelegateCommand(Reject);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("pdfacceptview");
            // A null parameters object skips the download, so PdfDocumentStream keeps its previous
            // value.
            if (parameters != null)
            {
                _urlFatura = Acesso.Cliente.NomeArquivoPdfAceite;
                await LoadPdfAsync(_urlFatura);
            }
        }

        private async Task LoadPdfAsync(string urlFatura)
        {
            try
            {
                // Strips the service endpoint name to get the base folder. For example,
                // "<base>/wsInterfaceAtendimento.asmx" and "a.pdf" become "<base>/a.pdf".
                string _urlReal = GarroLor.Resources.Resources.Parametros.UrlConfiguracao.Replace("wsInterfaceAtendimento.asmx", "") + urlFatura;

                using (var client = new HttpClient())
                {
                    var result = await client.GetAsync(_urlReal);
                    // A non-success status only shows an alert; PdfDocumentStream is left
                    // unchanged and nothing is logged.
                    if (result.IsSuccessStatusCode)
                    {
                        PdfDocumentStream = await result.Content.ReadAsStreamAsync();
                    }
                    else
                    {
                        Commom.Alert("Não foi possível abrir o PDF. Tente novamente. Se o problema persistir, informe o suporte.", _dialogService);
                    }
                }
            }
            catch (Exception ex)
            {
                Commom.Alert("Não foi possível abrir o PDF. Tente novamente. Se o problema persistir, informe o suporte.", _dialogService);
                Commom.RedToast("Erro ao abrir o PDF.");
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("PdfWebView", "LoadPdf", _appVersion + " - " + _currentPlatform, ex));
                SendListErrors();
            }
        }

        private string TreatUrl()
        {
            string urlSemDominio = (GarroLor.Resources.Resources.Parametros.UrlConfiguracao + Acesso.Cliente.NomeArquivoPdfAceite).Replace("wsInterfaceAtendimento.asmx", string.Empty);

            return "https://drive.google.com/viewerng/viewer?embedded=true&url=" + WebUtility.UrlEncode(urlSemDominio);
        }

        /// <summary>
        /// async void bound to AcceptCommand. The registration call and the parsing of its response
        /// both run while the loading dialog is shown.
        /// </summary>
        private async void Accept()
        {
            try
            {
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("Aguarde, Guardando sua preferência..."))
                {
                    var xmlDoc = _services.SendDataRegisterApp(_appVersion);
                    var pdfAceito = new PdfAceito(xmlDoc.DocumentElement);

                    // The status message must equal "OK" exactly; the comparison is ordinal and
                    // case-sensitive.
                    if (xmlDoc != null && pdfAceito.Status.Mensagem.Equals("OK"))
                    {
                        Commom.GoToGreetingPage(_navigationService, Acesso.Cliente.Cartao);
                    }
                    else
                    {
                        Commom.Alert("Ocorreu um erro", "Tente novamente mais tarde.");
                        // On a rejected registration, the user returns to the root of the
                        // navigation stack.
                        await _navigationService.GoBackToRootAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError(
                    "Sincronização", "SyncronizeNotification", _appVersion + " - " + _currentPlatform, ex));
                SendListErrors();
                Commom.Alert("Atenção", "Não foi possível realizar a sincronização. Aguarde alguns segundos e tente novamente.");
            }
        }

        private void Reject()
        {
            var login = _dataAccess.GetLogin(Acesso.Cliente.Cartao.Numero, Acesso.Cliente.Cartao.Senha);

            var parameters = new NavigationParameters();
            parameters.Add("login", login);
            parameters.Add("close", true);
            // CanNavigateRemoverLogin is false only during the GoLoginPageFromError call and is
            // set back to true right after it.
            this.CanNavigateRemoverLogin = false;
            Commom.GoLoginPageFromError(_navigationService, "Para continuar o uso do APP é preciso aceitar os termos de serviço, acesse novamente para aceitar.");
            this.CanNavigateRemoverLogin = true;
        }
    }
}
