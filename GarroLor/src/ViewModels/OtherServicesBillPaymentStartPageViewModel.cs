/*
 * Lets the user pay a bill by typing or pasting its digit line or by scanning its barcode, then
 * asks the backend for the bill's data and opens the payment page. The continue and scan commands
 * both go through RecuperarDadosBoleto, which stores the result in the bound Boleto property and
 * returns it. Callers move on with a "boleto" parameter only when its Status.Codigo is "0". Voltar
 * resets navigation to the greeting page and is used when the scan yields nothing or there is no
 * connection.
 */
using Acr.UserDialogs;
using GarroLor.Classes;
using GarroLor.Interfaces;
using GarroLor.Models;
using static GarroLor.Models.MensagemErro;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GarroLor.ViewModels
{
    public class OtherServicesBillPaymentStartPageViewModel : ViewModelBase
    {        
        private string _linhaDigitavel;
        private Boleto _boleto;
        /// <summary>
        /// Accepts one or more digits, dots, hyphens or spaces and nothing else, so letters or line
        /// breaks fail.
        /// </summary>
        private const string RegexLinhaDigitavel = @"^[0-9.\- ]+$";
        private string _codigoBarras;
        public ICommand PasteTextCommand { get; }
        public ICommand ContinuarCommand { get; }
        public ICommand VoltarCommand { get; }
        public ICommand ScanBarCodeCommand { get; }
        public string LinhaDigitavel
        {
            get => _linhaDigitavel;
            set => SetProperty(ref _linhaDigitavel, value);
        }
        public string CodigoBarras
        {
            get => _codigoBarras;
            set => SetProperty(ref _codigoBarras, value);
        }
        public Boleto Boleto
        {
            get => _boleto;
            set => SetProperty(ref _boleto, value);
        }

        public OtherServicesBillPaymentStartPageViewModel(INavigationService navigationService, IPageDialogService dialogService) 
            : base(navigationService, dialogService)
        {
            Titulo = "Pagamento de Contas";
            PasteTextCommand = new DelegateCommand(ExecutePasteTextCommand);
            ContinuarCommand = new DelegateCommand(ExecuteContinuarCommand);
            VoltarCommand = new DelegateCommand(ExecuteVoltarCommand);
            ScanBarCodeCommand = new DelegateCommand(ExecuteScanBarCodeCommand);

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Records this screen's key through the data-access service; the navigation parameters
            // are ignored.
            _dataAccess.SetCurrentPage("otherservicesStartBarCode");
        }

        private async void ExecutePasteTextCommand()
        {
            try
            {
                var text = await Clipboard.GetTextAsync();

                // Blank or whitespace clipboard text leaves the current line unchanged; clipboard
                // errors are swallowed, so a failed paste does nothing.
                if (!string.IsNullOrWhiteSpace(text))
                {
                    LinhaDigitavel = text;
                }
            }
            catch (Exception) { }
        }

        private void ExecuteScanBarCodeCommand()
        {
            ScanQrCode();
        }

        private async void ExecuteContinuarCommand()
        {
            if (string.IsNullOrEmpty(LinhaDigitavel))
            {
                Commom.RedToast("É preciso fornecer a Linha digitável para prosseguir.");
                return;
            }

            // Length is checked on the trimmed text, while the pattern below is checked on the
            // untrimmed property.
            var linha = LinhaDigitavel.Trim();

            // Accepted trimmed lengths run from 47 to 59. For example, 46 is rejected by the first
            // test and 60 by the second, while a 54-character line with spaces and dots passes
            // both.
            if (linha.Length <= 46)
            {
                Commom.RedToast("A linha digitável precisa estar em um formato correto e conter no mínimo 48 caracteres.");
                return;
            }
            else if(linha.Length>=60)
            {
                Commom.RedToast("A linha digitável fornecida é inválida. Contêm um tamanho superior a 60 caracteres.");
                return;
            }            

            if (!string.IsNullOrEmpty(LinhaDigitavel))
            {
                if (!Regex.IsMatch(LinhaDigitavel, RegexLinhaDigitavel))
                {
                    Commom.RedToast("A linha digitável está incorreta. Precisa estar em um formato de texto válido.");
                    return;
                }

                using (UserDialogs.Instance.Loading(_loadingMessage))
                {
                    // One-second pause with the loading dialog showing, before the lookup.
                    await Task.Delay(1000);
                                      
                    var codigoBarraToDecode = string.Empty;

                    // Looks the bill up by the typed line; the scan path below passes the scanned
                    // code instead.
                    var boleto = await RecuperarDadosBoleto(codigoBarraToDecode, LinhaDigitavel);

                    // A null result or a status code other than "0" stops here;
                    // RecuperarDadosBoleto has already shown the message or navigated away.
                    if (boleto != null && boleto.Status.Codigo == "0")
                    {
                        var navigationParams = new NavigationParameters
                        {
                            { "boleto", boleto }
                        };

                        // The absolute URI rebuilds the stack with this start page under the
                        // payment page, so going back from payment returns here.
                        await _navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationPage/OtherServicesBillPaymentStartPage/OtherServicesPayBarCodePage", navigationParams);
                    }
                }
            }
        }

        private void ExecuteVoltarCommand()
        {
            Voltar();
        }

        private async void ScanQrCode()
        {       
            try
            {
                using (UserDialogs.Instance.Loading(_loadingMessage))
                {
                    // An empty scan result sends the user back to the greeting page through
                    // Voltar.
                    CodigoBarras = await DependencyService.Get<IQrBarcodeScanning>().ScanAsync(true);

                    if (!string.IsNullOrEmpty(CodigoBarras))
                    {
                        await Task.Delay(1000);                        

                        // The scanned code must be digits only, unlike the typed line, which may
                        // also contain dots, hyphens and spaces.
                        if (!Regex.IsMatch(CodigoBarras, "^[0-9]+$"))
                        {
                            Commom.Alert("ATENÇÃO", "Não foi possível ler o código de barras. Tente novamente ou informe a linha digitável manualmente.");                            
                            Commom.Vibrate(500);
                            return;
                        }

                        // Both the scanned code and whatever is in LinhaDigitavel are sent.
                        var boleto = await RecuperarDadosBoleto(CodigoBarras, LinhaDigitavel);

                        if (boleto != null && boleto.Status.Codigo == "0")
                        {
                            using (UserDialogs.Instance.Loading(_loadingMessage))
                            {
                                var navigationParams = new NavigationParameters
                                {
                                    { "boleto", boleto }
                                };

                                await _navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationPage/OtherServicesBillPaymentStartPage/OtherServicesPayBarCodePage", navigationParams);
                            }
                        }
                    }
                    else
                    {
                        Voltar();
                    }
                }                
            }
            catch (Exception erro)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("OtherServicesPayBarCodePage", "RecuperarDadosBoleto", $"{_appVersion} - {_currentPlatform}", erro));
                SendListErrors();
                // Boleto is the last value fetched. If the error came before any fetch, a generic
                // message is shown instead.
                var mensagem = Boleto?.Status?.Mensagem ?? "Não foi possível ler o boleto.";
                Commom.Alert("Não foi possível Ler o Boleto", mensagem, "Erro na Leitura do Boleto.", _dialogService);
                Commom.RedToast(mensagem, "Erro na leitura do Boleto.", 0);
                // Any failure in the scan path ends by going back one page.
                await _navigationService.GoBackAsync();
            }
        }

        private async Task<Boleto> RecuperarDadosBoleto(string codigoBarras, string linhadigitavel)
        {
            Boleto boleto = null;
            try
            {
                // Without a connection no request is made: Voltar navigates to the greeting page
                // and null is returned.
                if (Commom.DoIHaveConnection())
                {
                    // Setting the property notifies bindings and keeps the last result for
                    // ScanQrCode's catch.
                    Boleto = new Boleto(_services.GetDadosBoleto(codigoBarras, linhadigitavel).DocumentElement);

                    if (Boleto != null)
                    {
                        boleto = Boleto;
                    }

                    // "0" is the only status treated as success. Any other code shows the
                    // service's message and still returns the bill, so callers must check the code
                    // too.
                    if(boleto.Status.Codigo != "0")
                    {
                        Commom.Alert("Leitura de boleto não autorizada", Boleto.Status.Mensagem, "Erro na Leitura do Boleto.", _dialogService);                        
                    }
                    else
                    {
                        Commom.GreenToast("Boleto recuperado com sucesso.", "Erro na leitura do Boleto.", 0);
                    }                    
                }
                else
                {
                    Voltar();
                }
            }
            catch (Exception erro)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("OtherServicesPayBarCodePage", "RecuperarDadosBoleto", $"{_appVersion} - {_currentPlatform}", erro));
                SendListErrors();
                // The local is still null if building the bill failed, so the generic text is
                // shown in that case.
                var mensagem = boleto?.Status?.Mensagem ?? "Não foi possível ler o boleto.";
                Commom.Alert("Não foi possível Ler o Boleto", mensagem, "Erro na Leitura do Boleto.", _dialogService);
                Commom.RedToast(mensagem, "Erro na leitura do Boleto.", 0);
                await _navigationService.GoBackAsync();
            }            

            // Null when there was no connection or the lookup failed before the bill was built.
            return boleto;
        }

        private async void Voltar()
        {            
            // _outrosServicos comes from the base class and is handed back to the greeting page;
            // the absolute URI resets the navigation stack.
            var navigationParams = new NavigationParameters{{ "outros_servicos", _outrosServicos }};            
            await _navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationMenuPage/GreetingPage", navigationParams);
        }
    }
}
