/*
 * Pays a boleto from the card. OnNavigatedTo takes the Boleto passed as "boleto" and formats its
 * amounts as pt-BR currency. It also shows an editable amount when the boleto allows one. Pagar
 * checks the amount and password, shows any fee and asks for confirmation. It then runs
 * ProcessarXMLPagamento on a worker thread, which replaces pagamentoBoleto. Pagar reads the result
 * status and either alerts or opens the confirmation page with the cleaned receipt text.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Navigation;
using Prism.Services;
using GarroLor.Classes;
using GarroLor.Models;
using GarroLor.Services;
using static GarroLor.Models.MensagemErro;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GarroLor.ViewModels
{
    public class OtherServicesPayBarCodePageViewModel : ViewModelBase
    {
        private string codigoBarras;
        private string _linhaDigitavel;
        private Boleto _boleto;
        private bool _valorAtualizavelVisible;
        private bool _codigoBarrasVisible;
        /// <summary>
        /// Amount the user typed, or one copied from the formatted boleto value. Pagar parses it
        /// and ProcessarXMLPagamento sends it.
        /// </summary>
        private string _valorFormatado;
        private string _valorBoleto_formatado;
        private string _valorAcrescimoFormatado;
        private string _valorDescontoFormatado;
        private string _valorOriginalFormatado;
        private string _senha;

        public ICommand PayCommand { get; set; }

        public string CodigoBarras
        {
            get
            {
                return codigoBarras;
            }
            set
            {
                SetProperty(ref codigoBarras, value);
            }
        }

        public Boleto Boleto
        {
            get { return _boleto; }
            set { SetProperty(ref _boleto, value); }
        }

        public string Senha
        {
            get { return _senha; }
            set { SetProperty(ref _senha, value); }
        }
        public bool ValorAtualizavelVisible
        {
            get { return _valorAtualizavelVisible; }
            set { SetProperty(ref _valorAtualizavelVisible, value); }
        }
        public bool CodigoBarrasVisible
        {
            get { return _codigoBarrasVisible; }
            set { SetProperty(ref _codigoBarrasVisible, value); }
        }
        public string ValorFormatado
        {
            get
            {
                return _valorFormatado;
            }
            set
            {
                SetProperty(ref _valorFormatado, value);
            }
        }
        public string LinhaDigitavel
        {
            get { return _linhaDigitavel; }
            set { SetProperty(ref _linhaDigitavel, value); }
        }
        public string ValorOriginalFormatado
        {
            get { return _valorOriginalFormatado; }
            set { SetProperty(ref _valorOriginalFormatado, value); }
        }
        public string ValorAcrescimoFormatado
        {
            get { return _valorAcrescimoFormatado; }
            set { SetProperty(ref _valorAcrescimoFormatado, value); }
        }

        public string ValorDescontoFormatado
        {
            get { return _valorDescontoFormatado; }
            set { SetProperty(ref _valorDescontoFormatado, value); }
        }
        public string ValorBoletoFormatado
        {
            get { return _valorBoleto_formatado; }
            set { SetProperty(ref _valorBoleto_formatado, value); }
        }

        /// <summary>
        /// Starts as an empty instance; ProcessarXMLPagamento replaces it on a worker thread, and
        /// Pagar reads its Status only after that work is awaited.
        /// </summary>
        private PagamentoBoleto pagamentoBoleto = new PagamentoBoleto();

        public OtherServicesPayBarCodePageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Titulo = "Pagamento de Boleto";

            PayCommand = new Command(Pagar);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("otherservicesPayBarCode");
            try
            {
                // Without a "boleto" parameter nothing is loaded, and any amounts from an earlier
                // visit stay as they were.
                if (parameters.ContainsKey("boleto"))
                {
                    Boleto = parameters.GetValue<Boleto>("boleto");

                    using (UserDialogs.Instance.Loading(_loadingMessage))
                    {
                        // The Boleto amounts are strings; a null or unparsable one throws and ends
                        // in the catch, which alerts and goes back.
                        ValorOriginalFormatado = FormataStringDecimal(Boleto.ValorBoletoOriginal);
                        ValorDescontoFormatado = FormataStringDecimal(Boleto.ValorDesconto);
                        ValorAcrescimoFormatado = FormataStringDecimal(Boleto.ValorAcrescimo);
                        ValorBoletoFormatado = FormataStringDecimal(Boleto.ValorBoleto);

                        // Keeps the loading overlay up for one second after formatting, before any
                        // open-amount alert.
                        await Task.Delay(1000);

                        // The view model's flag is only ever set to true here; later boletos that
                        // are not open-amount do not reset it.
                        if (Boleto.ValorAtualizavelVisible)
                        {
                            ValorAtualizavelVisible = true;

                            Commom.Alert("ATENÇÃO", "Este boleto permite pagamento sem valor definido. Você escolhe quanto quer pagar (juros podem ocorrer).");
                        }
                    }
                }
            }
            catch (Exception)
            {
                Commom.Alert("Não foi possível ler os dados do Boleto. Tente novamente.", _dialogService);
                await _navigationService.GoBackAsync();
            }
        }

        private string FormataStringDecimal(string valor)
        {
            // Decimal.Parse uses the current culture, while the output is always pt-BR currency.
            // For example, "1234.5" under a culture that uses "." for decimals becomes "R$
            // 1.234,50".
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("pt-BR");
            return Decimal.Parse(valor).ToString("c", ci);
        }

        private async void Pagar(object obj)
        {
            if (Commom.DoIHaveConnection())
            {
                try
                {
                    string valorMsgPagamento = string.Empty;
                    //preenche o campo valor com o de vencimento original
                    if (string.IsNullOrEmpty(ValorFormatado) && !Boleto.ValorAtualizavelVisible)
                    {
                        // A fixed-amount boleto with no typed value uses the formatted boleto
                        // value: "R$ 150,00" is shown in the prompt and becomes " 150,00" in
                        // ValorFormatado.
                        valorMsgPagamento = ValorBoletoFormatado;
                        ValorFormatado = ValorBoletoFormatado.Replace("R$", "");
                    }

                    if (ValorAtualizavelVisible)
                    {
                        // For open-amount boletos the prompt repeats the raw value the user typed.
                        valorMsgPagamento = ValorFormatado;
                    }

                    // The password is always required; a typed amount is required only when the
                    // boleto accepts an open amount.
                    if ((Boleto.ValorAtualizavelVisible && string.IsNullOrEmpty(ValorFormatado)) || string.IsNullOrEmpty(Senha))
                    {
                        Commom.RedToast("Preencha todos os campos.");
                        return;
                    }

                    // Values of one or two characters, such as "5" or "50", are rejected before
                    // parsing.
                    if (!string.IsNullOrEmpty(ValorFormatado) && ValorFormatado.Length <= 2)
                    {
                        Commom.RedToast("Campo de valor deve ter mínimo de 3 dígitos.");
                        return;
                    }

                    decimal _valor = 0;

                    // Parsed with the current culture; text that cannot be parsed stops the
                    // payment.
                    if (decimal.TryParse(ValorFormatado, out _valor) == false)
                    {
                        Commom.RedToast("Campo de valor deve ser maior que 0 (zero).");
                        return;
                    }

                    Commom.Vibrate(500);

                    string _messageTarifa = string.Empty;
                    decimal _valorTarifa = 0;

                    // A fee is mentioned only when it parses to more than zero; an unparsable fee
                    // stays 0 and adds nothing.
                    if(!string.IsNullOrEmpty(Boleto.ValorTarifa))
                    {
                        decimal.TryParse(Boleto.ValorTarifa, out _valorTarifa);

                        if(_valorTarifa > 0)
                        {
                            var _messageTarifaValor = FormataStringDecimal(Boleto.ValorTarifa);
                            _messageTarifa = "\n\nSerá cobrada a tarifa de " + _messageTarifaValor + " pelo pagamento desse boleto.";
                        }
                    }

                    // Declining leaves the page unchanged, with no request sent.
                    if (await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(new Acr.UserDialogs.ConfirmConfig()
                    {
                        Title = "Atenção",
                        Message = "Será debitado do seu cartão o valor de " + valorMsgPagamento + " referente ao pagamento do Boleto para o Beneficiário " + Boleto.Beneficiario + "." + _messageTarifa + " \n\nConfirma ?",
                        OkText = "Sim",
                        CancelText = "Não"
                    }, default(System.Threading.CancellationToken)))
                    {
                        using (UserDialogs.Instance.Loading(_loadingMessage))
                        {
                            try
                            {
                                // Same pattern as elsewhere: a worker failure comes back as the
                                // continuation's AggregateException and is rethrown after the
                                // overlay closes. The outer catch shows the generic retry alert.
                                await Task.Run(() =>
                                {
                                    ProcessarXMLPagamento();
                                }).ContinueWith(t =>
                                {
                                    if (t.IsFaulted)
                                    {
                                        throw t.Exception;
                                    }
                                });
                            }
                            catch (AggregateException ex)
                            {
                                throw ex;
                            }
                        }

                        // Code "0" is the only success; any other code shows the service message
                        // both as an alert and as a persistent red toast.
                        if (pagamentoBoleto.Status.Codigo != "0")
                        {
                            Commom.Alert("Transação de Pagamento Não Realizada", pagamentoBoleto.Status.Mensagem, "Não foi possível efetuar o pagamento.", _dialogService);

                            Commom.RedToast(pagamentoBoleto.Status.Mensagem, "Não foi possível efetuar o pagamento.", 0);
                        }
                        else
                        {
                            string _texto = string.Empty;

                            // Order matters here. Real CRLFs become Environment.NewLine, then
                            // literal backslash escapes become CRLF, then doubled CRLFs collapse,
                            // one layer per pass. For example, "A\\r\\n\\r\\nB" with literal
                            // backslashes becomes "A\r\n\r\nB" and then a single newline between A
                            // and B.
                            _texto = pagamentoBoleto.ReciboBoleto.Replace("\r\n", Environment.NewLine)
                                .Replace("\\r\\n", "\r\n")
                                .Replace("\r\n\r\n", Environment.NewLine)
                                .Replace("\r\n\r\n", Environment.NewLine)
                                .Replace("\r\n\r\n", Environment.NewLine);

                            // The confirmation page is also reached under a QR-code name; it
                            // receives the receipt, the amount, the local time and "boleto" set to
                            // "S".
                            NavigationParameters op = new NavigationParameters();
                            op.Add("comprovante", _texto);
                            op.Add("valor", ValorFormatado);
                            op.Add("data", DateTime.Now.ToString());
                            op.Add("boleto", "S");

                            await _navigationService.NavigateAsync("app:///PrismMasterDetailPage/NavigationMenuPage/GreetingPage/OtherServicesPayQrCodeConfirmationPage", op);
                        }
                    }
                }
                catch (Exception)
                {
                    Commom.Alert("Não foi possível efetuar o pagamento. Tente novamente.", _dialogService);
                }
            }
        }

        private void ProcessarXMLPagamento()
        {
            try
            {
                // Separators are stripped before sending, so "1.234,50" goes out as "123450". The
                // assignment replaces the field that Pagar reads after awaiting this work.
                pagamentoBoleto = new PagamentoBoleto(_services.SendPaymentBoleto(Boleto.SequencialBoleto, Boleto.IdentificadorBoleto, ValorFormatado.Replace(".", "").Replace(",", ""), Senha).DocumentElement);
            }
            catch(Exception ex)
            {
                // Recorded in ErrorList and rethrown, so Pagar's handler shows the failure alert.
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Outros Serviços - Pagto de Contas", "ProcessarXMLPagamento", _appVersion + " - " + _currentPlatform, ex));
                throw ex;
            }
        }
    }
}
