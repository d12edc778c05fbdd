/*
 * Lists the installments (Parcela) of a carnê, shows payment details for paid ones, and copies an
 * installment's payment line or Pix code to the clipboard. OnNavigatedTo takes the carnê from the
 * "paymentcard" parameter, binds the shared Models.Acesso client, configuration and ParcelasCarne,
 * and calls ObterParcelas. ObterParcelas runs ProcessarXML on a worker thread under a loading
 * dialog. ProcessarXML refills ParcelasCarne.Parcelas from the service reply, and ObterParcelas
 * turns that list into the bound ParcelasCollection when the reply status is "0". A page marker in
 * _dataAccess decides whether a navigation reloads the list.
 */
using GarroLor.Classes;
using GarroLor.Interfaces;
using GarroLor.Models;
using static GarroLor.Models.MensagemErro;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using GarroLor.Custom;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace GarroLor.ViewModels
{
    public class PaymentCardPageViewModel : ViewModelBase
    {
        #region Propriedades bindadas à view
        private ParcelasCarne _parcelasCarne;
        private ObservableCollection<Parcela> _parcelasCollection;
        private bool _frameVisible;
        private bool _linhaDigitalVisible;

        public ICommand ClipboardCommand { get; set; }
        public ICommand ClipboardPixCommand { get; set; }
        /// <summary>
        /// Bound to the Syncfusion list's item tap. The argument's ItemData is the tapped Parcela.
        /// </summary>
        public Command<ItemTappedEventArgs> ItemTappedCommand { get; protected set; }

        public ObservableCollection<Parcela> ParcelasCollection
        {
            get => _parcelasCollection;
            set => SetProperty(ref _parcelasCollection, value);
        }

        public ParcelasCarne ParcelasCarne
        {
            get { return _parcelasCarne; }
            set => SetProperty(ref _parcelasCarne, value);
        }

        public bool FrameIsVisible
        {
            get => _frameVisible;
            set => SetProperty(ref _frameVisible, value);
        }

        public bool LinhaDigitavelVisible
        {
            get => _linhaDigitalVisible;
            set => SetProperty(ref _linhaDigitalVisible, value);
        }

        #endregion

        public PaymentCardPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Titulo = "Parcelas do Carnê";
            ParcelasCarne = new ParcelasCarne();

            // Both clipboard commands take the Parcela given as the command parameter and report
            // the outcome after reading the clipboard back.
            ClipboardCommand = new Command<Parcela>(async (Parcela parcela) => { await ClipboardSet(parcela); });
            ClipboardPixCommand = new Command<Parcela>(async (Parcela parcela) => { await ClipBoardPixSet(parcela); });
            ItemTappedCommand = new Command<ItemTappedEventArgs>(OnItemTapped);
        }

        #region SelectionChange ListView


        /// <summary>
        /// Only installments whose StatusParcela is "Pago" react to a tap; other rows are ignored.
        /// The tapped installment is stored in the shared Models.Acesso.ParcelasCarne before its
        /// details are shown.
        /// </summary>
        private void OnItemTapped(object obj)
        {
            var item = (obj as ItemTappedEventArgs).ItemData as Parcela;

            if (item != null)
            {
                if (item.StatusParcela == "Pago")
                {
                    Models.Acesso.ParcelasCarne.ParcelaVisualizada = item;
                    ShowParcela(item);
                }
            }
        }

        #endregion

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // When the marker left by the previous page is "popup", the load is skipped and the
            // list stays as it was. The marker is then set to "paymentcard" in every case.
            if (_dataAccess.GetCurrentPage() != "popup")
            {
                // A null parameters object skips the carnê assignment.
                if (parameters != null)
                {
                    ParcelasCarne.CarneVisualizado = (Carne)parameters["paymentcard"];
                }

                Cliente = Models.Acesso.Cliente;
                Configuracao = Models.Acesso.Configuracao;
                // From here on ParcelasCarne is the shared Models.Acesso instance. ProcessarXML
                // refills this instance and passes it to the service.
                ParcelasCarne = Models.Acesso.ParcelasCarne;

                ObterParcelas();
            }

            _dataAccess.SetCurrentPage("paymentcard");
        }

        #region Métodos

        /// <summary>
        /// Builds one alert text in which blank lines separate the original-value block, the fine,
        /// interest and discount block, and the payment block. Values are printed as stored on the
        /// Parcela, with no formatting.
        /// </summary>
        private void ShowParcela(Parcela parcela)
        {
            StringBuilder SbUsage = new StringBuilder();

            SbUsage.Append($"{Environment.NewLine}");
            SbUsage.Append($"» {parcela.NumeroParcela}");
            SbUsage.Append($"{Environment.NewLine}");
            SbUsage.Append($"» Vencimento - {parcela.DataVencimento}");
            SbUsage.Append($"{Environment.NewLine}");
            SbUsage.Append($"» Valor Original - {parcela.ValorParcela}");
            SbUsage.Append($"{Environment.NewLine}");
            SbUsage.Append($"{Environment.NewLine}");
            SbUsage.Append($"» Multa - {parcela.ValorMulta}");
            SbUsage.Append($"{Environment.NewLine}");
            SbUsage.Append($"» Juros/Mora - {parcela.ValorJurosMora}");
            SbUsage.Append($"{Environment.NewLine}");
            SbUsage.Append($"» Desconto - {parcela.ValorDesconto}");
            SbUsage.Append($"{Environment.NewLine}");
            SbUsage.Append($"{Environment.NewLine}");
            SbUsage.Append($"» Valor Pago - {parcela.ValorPagamento}");
            SbUsage.Append($"{Environment.NewLine}");
            SbUsage.Append($"» Data Pagamento - {parcela.DataPagamento}");
            SbUsage.Append($"{Environment.NewLine}");
            SbUsage.Append($"» Local - {parcela.LocalPagamento}");

            Commom.Alert("Detalhes Pagamento", SbUsage.ToString(), _dialogService);
        }

        /// <summary>
        /// OnItemTapped and OnNavigatedTo start this async void method without awaiting it.
        /// Failures inside the try become a toast plus an error report instead of propagating.
        /// </summary>
        private async void ObterParcelas()
        {
            //verifica se está online
            if (Commom.DoIHaveConnection())
            {
                try
                {
                    using (Acr.UserDialogs.UserDialogs.Instance.Loading(_loadingMessage, null, null, true, null))
                    {
                        try
                        {
                            //chama a função para obter os dados da DLL em uma nova thread
                            await Task.Run(() => { ProcessarXML(); }).ContinueWith(t =>
                            {
                                //se estiver faultado, lança novamente o erro original
                                if (t.IsFaulted == true) { throw t.Exception; }
                            });
                        }
                        catch (AggregateException e) { throw e; }
                    }

                    // A "0" status with no installments only shows an orange toast and leaves
                    // ParcelasCollection and FrameIsVisible unchanged. Any other status shows the
                    // reply's message in a red toast.
                    if (ParcelasCarne.Status.Codigo == "0")
                    {
                        if (ParcelasCarne.Parcelas != null && ParcelasCarne.Parcelas.Count > 0)
                        {
                            // Assigning a new collection raises a single change notification for
                            // ParcelasCollection, and the frame holding the list becomes visible.
                            ParcelasCollection = new ObservableCollection<Parcela>(ParcelasCarne.Parcelas);
                            FrameIsVisible = true;
                            Commom.GreenToast(ParcelasCarne.Status.Mensagem, $"Parcelas recuperadas com sucesso.", 2);
                        }
                        else
                        {
                            Commom.OrangeToast("Não foram encontradas parcelas.");
                        }
                    }
                    else
                    {
                        Commom.RedToast(ParcelasCarne.Status.Mensagem, $"Não foi possível recuperar as parcelas.");
                    }
                }
                catch (AggregateException e)
                {
                    // Failures show a toast and are logged with the page and method names, and
                    // then the error list is sent. A service failure arrives here after
                    // ProcessarXML has added its own entry.
                    Commom.RedToast($"Não foi possível recuperar as parcelas.");
                    //adiciona o erro na lista (aggregate)
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Parcelas do Carnê", "ObterParcelas", $"{_appVersion} - {_currentPlatform}", e));

                    SendListErrors();
                }
                catch (Exception e)
                {
                    Commom.RedToast($"Erro ao obter as parcelas do carnê.");
                    //adiciona o erro na lista (exception)
                    ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Parcelas do Carnê", "ObterParcelas", $"{_appVersion} - {_currentPlatform}", e));

                    SendListErrors();
                }
            }
            else
            {
                Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
            }
        }

        /// <summary>
        /// Runs on a worker thread and changes ParcelasCarne.Parcelas in place. The list is emptied
        /// first so that a repeated load does not append duplicates, then filled from the reply's
        /// "parcela" elements. Assumes Parcelas is not null.
        /// </summary>
        private void ProcessarXML()
        {
            List<Parcela> p = new List<Parcela>();

            try
            {
                if (ParcelasCarne.Parcelas.Count > 0) { ParcelasCarne.Parcelas.Clear(); }

                //obtém as parcelas
                Util.ListBuilder<Parcela>.Build(_services.GetParcelasCarne(Models.Acesso.ParcelasCarne).DocumentElement, "parcela", ref p);

                //adiciona as parcelas ao parcelascarne
                ParcelasCarne.Parcelas.AddRange(p);
            }
            catch (Exception e)
            {
                //adiciona o erro na lista
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Parcelas do Carnê", "ProcessarXML", $"{_appVersion} - {_currentPlatform}", e));
                throw e;
            }
        }

        /// <summary>
        /// Success is judged by reading the clipboard back. A non-empty read is reported together
        /// with the copied text, and an empty one as an error.
        /// </summary>
        private async Task ClipboardSet(Parcela parcela)
        {
            DependencyService.Get<IAppEssentials>().ClipboardSet(parcela.LinhaDigitavel);

            var t = await DependencyService.Get<IAppEssentials>().ClipboardGet();
            if (t.Length > 0)
            {
                Commom.Alert("Linha Digitável", $"A linha digitável {t} foi copiada com sucesso", _dialogService);
            }
            else
            {
                Commom.Alert("Erro", "Não foi possível copiar a Linha Digitável", _dialogService);
            }
        }

        /// <summary>
        /// Uses the same read-back check as ClipboardSet, applied to the installment's Pix code.
        /// </summary>
        private async Task ClipBoardPixSet(Parcela parcela)
        {
            DependencyService.Get<IAppEssentials>().ClipBoardPixSet(parcela.QRCodePix);

            var t = await DependencyService.Get<IAppEssentials>().ClipboardGet();
            if (t.Length > 0)
            {
                Commom.Alert("Pix Copia e Cola", $"O código do Pix {t} foi copiado com sucesso", _dialogService);
            }
            else
            {
                Commom.Alert("Erro", "Não foi possível copiar o código do Pix", _dialogService);
            }
        }

        #endregion
    }
}
