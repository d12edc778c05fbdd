/*
 * Fetches an invoice PDF whose relative path arrives as the "urlfatura" navigation parameter.
 * AngleSharp opens the address in a browsing context with resource loading, cookies, a custom
 * encoding provider and JavaScript enabled. The raw source text of the response is checked for a
 * PDF header. A PDF is converted by SharedFunctions.GetStreamPdfBoleto into PdfDocumentStream;
 * anything else shows an alert and returns to the previous page.
 */
using AngleSharp.Io;
using AngleSharp.Scripting;
using AngleSharp;
using GarroLor.Providers;
using AngleSharp.Js;
using GarroLor.Loggers;
using GarroLor.Classes;
using Prism.Navigation;
using Prism.Services;
using System;
using System.IO;
using GarroLor.Resources;
using Syncfusion.SfPdfViewer.XForms;
using System.Net.Http;
using GarroLor.Functions;
using GarroLor.Models;
using static GarroLor.Models.MensagemErro;

namespace GarroLor.ViewModels
{
    public class PdfWebViewPageViewModel : ViewModelBase
    {
        private Stream _pdfDocumentStream;
        public Stream PdfDocumentStream
        {
            get { return _pdfDocumentStream; }
            set { this.SetProperty(ref this._pdfDocumentStream, value); }
        }

        private string _urlFatura = string.Empty;
        public PdfWebViewPageViewModel(
                INavigationService navigationService,
                IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Titulo = "Fatura em Pdf";
            _dialogService = dialogService;
        }

        public override void OnNavigatedTo(INavigationParameters parameters) {
            // Set to true every time this page is navigated to, before any loading starts.
            this.CanNavigateOtherService = true;
            _dataAccess.SetCurrentPage("pdfviewer");
            if (parameters != null) {
                // The parameter value must be a string; any other type makes this cast throw here,
                // outside LoadPdf's error handling.
                _urlFatura = (string)parameters["urlfatura"];
                LoadPdf(_urlFatura);
            }
        }

        /// <summary>
        /// async void: OnNavigatedTo returns at the first await, and every failure is handled
        /// inside this method.
        /// </summary>
        private async void LoadPdf(string urlFatura)
        {
            try
            {
                // Builds the address the same way as the terms page: the endpoint file name is
                // removed from the configured URL and the relative path is appended.
                string _urlReal = GarroLor.Resources.Resources.Parametros.UrlConfiguracao.Replace("wsInterfaceAtendimento.asmx", "") + urlFatura;
                var encodingProvider = new EncodingProvider();

                var jsService = new JsScriptingService();
                // The loader needs IsResourceLoadingEnabled so that referenced resources are
                // fetched. WithJs and the JsScriptingService let the page's scripts run.
                var docConfig = Configuration.Default
                    .WithDefaultLoader(new LoaderOptions
                    {
                        IsResourceLoadingEnabled = true
                    })
                    .WithDefaultCookies()
                    .With(encodingProvider)
                    .WithJs()
                    .With(jsService);

                // Script console output goes to a StandardConsoleLogger created for each context.
                var doc = await BrowsingContext.New(docConfig.WithConsoleLogger(ctx => new StandardConsoleLogger())).OpenAsync(_urlReal);
                string urlString = doc.Source.Text;
                // PDF files start with "%PDF-" followed by the version number, so this accepts 1.x
                // documents. An HTML error page fails the test and takes the else branch.
                if (urlString.StartsWith("%PDF-1"))
                {
                    PdfDocumentStream = SharedFunctions.GetStreamPdfBoleto(urlString);
                }
                else
                {
                    Commom.Alert("Não foi possível abrir o PDF. Tente novamente. Se o problema persistir, informe o suporte.", _dialogService);
                    await _navigationService.GoBackAsync();
                }
            }
            catch (AggregateException aex)
            {
                Commom.Alert("Não foi possível abrir o PDF. Tente novamente. Se o problema persistir, informe o suporte.", _dialogService);
                Commom.RedToast("Erro ao abrir o PDF.");
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("PdfWebView", "LoadPdf", _appVersion + " - " + _currentPlatform, aex));
                SendListErrors();
            }
            catch (Exception ex)
            {
                Commom.Alert("Não foi possível abrir o PDF. Tente novamente. Se o problema persistir, informe o suporte.", _dialogService);
                Commom.RedToast("Erro ao abrir o PDF.");
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("PdfWebView", "LoadPdf", _appVersion + " - " + _currentPlatform, ex));
                SendListErrors();
            }
        }
    }
}
