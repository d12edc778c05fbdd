/*
 * Builds a scrollable two-column list of due-day choices from ItemsSource, with a radio button on
 * the left and a "Dia N" label on the right for each Vencimento, and alternating row shading.
 * Tapping a radio button asks for confirmation. When the user confirms, SendOption sends the
 * chosen day through AppServices and reads the XML reply into a RetornoEnvio. On an "OK" status it
 * shows success feedback and stores the day in the shared Models.Acesso.Cliente.Conta. Any other
 * status, or any exception, shows error feedback and navigates back through the bound
 * NavigationService, so that service must be set before a failure can occur.
 */
using GarroLor.Enum;
using GarroLor.Models;
using static GarroLor.Models.Acesso;
using GarroLor.Resources;
using GarroLor.ViewModels;
using GarroLor.Services;
using Plugin.InputKit.Shared.Controls;
using Plugin.Vibrate;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using static GarroLor.Custom.Util;
using Xamarin.Essentials;
using Acr.UserDialogs;
using Recursos = GarroLor.Resources.Resources;
using RadioButton = Plugin.InputKit.Shared.Controls.RadioButton;

namespace GarroLor.Custom
{
    public class CustomDueGrid : Grid
    {
        /// <summary>
        /// The change callback rebuilds the whole list; each new collection replaces the previous
        /// scroll view in Children, and edits inside the same collection never trigger a rebuild.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(ObservableCollection<Vencimento>), typeof(CustomDueGrid), null, BindingMode.TwoWay, null, (bindable, oldValue, newValue) => ((CustomDueGrid)bindable).OnItemsSourceChanged() , null, null, null);
        /// <summary>
        /// Used only by SendOption to go back after a failed or rejected change.
        /// </summary>
        public static readonly BindableProperty NavigationServiceProperty = BindableProperty.Create(nameof(NavigationService), typeof(INavigationService), typeof(CustomDueGrid), null, BindingMode.TwoWay);

        public ObservableCollection<Vencimento> ItemsSource
        {
            get => (ObservableCollection<Vencimento>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public INavigationService NavigationService
        {
            get => (INavigationService)GetValue(NavigationServiceProperty);
            set => SetValue(NavigationServiceProperty, value);
        }

        /// <summary>
        /// Each control creates its own AppServices instance, and SendOption uses it for the
        /// due-date request.
        /// </summary>
        protected AppServices _services = new AppServices();

        public CustomDueGrid()
        {

        }

        private void OnItemsSourceChanged()
        {
            // The old list is removed before the null check, so a null source leaves the control
            // empty instead of keeping stale rows.
            Children.Clear();
            if (ItemsSource == null)
                return;

            StackLayout stackGridContainer = new StackLayout()
            {

            };

            RadioButtonGroupView rbGroup = new RadioButtonGroupView()
            {
            };

            Grid gridListContainer = new Grid();

            // The star widths are in a 1:2 ratio, so the radio column gets one third of the width
            // and the label column gets two thirds.
            ColumnDefinition column1 = new ColumnDefinition()
            {
                Width = new GridLength(1.0, GridUnitType.Star),
            };

            ColumnDefinition column2 = new ColumnDefinition()
            {
                Width = new GridLength(2.0, GridUnitType.Star),
            };

            gridListContainer.ColumnDefinitions.Add(column1);
            gridListContainer.ColumnDefinitions.Add(column2);

            for (var r = 0; r < ItemsSource.Count - 1; r++)
            {
                RowDefinition row = new RowDefinition();
                row.Height = new GridLength(1.0, GridUnitType.Star);
                gridListContainer.RowDefinitions.Add(row);
            }

            int itemIndex = 0;
            string bgColor = string.Empty;
            ColorTypeConverter converter = new ColorTypeConverter();
            for (var r = 0; r < ItemsSource.Count; r++)
            {
                // Row 0 gets the grey shade, and shading then alternates with white, so the same
                // item index always gets the same colour on every rebuild.
                if (r % 2 == 0)
                    bgColor = "#f5f5f5";
                else
                    bgColor = "#ffffff";
                // itemIndex and r both start at 0 and go up once per pass, so this is always the
                // item for row r.
                var vencimento = ItemsSource[itemIndex];
                var stackBlockHolder = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = (Color)converter.ConvertFromInvariantString(bgColor),
                    HeightRequest = 45
                };

                StackLayout stackBlock0 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = (Color)converter.ConvertFromInvariantString(bgColor),
                    HeightRequest = 45
                };

                // The button starts checked only when its day equals the account's current
                // DiaVencimento, which requires Cliente.Conta to be set before the list is built.
                RadioButton rb0 = new RadioButton()
                {
                    IsChecked = Models.Acesso.Cliente.Conta.DiaVencimento == vencimento.DiaVencimento ? true : false,
                    TextColor = Color.FromHex(Recursos.Parametros.LabelColorDefault),
                    Color = Color.FromHex(Recursos.Parametros.EntryTextColor),
                    TextFontSize = 16,
                    ClickCommand = new Command(async () =>
                    {
                        string mensagem = string.Empty;
                        // short.Parse requires QtdeDiasProximaAlteracao to hold an integer string
                        // within short range. With "0" only the plain question is shown, and with
                        // "30" the 30-day notice is placed before it.
                        if (short.Parse(Models.Acesso.VencimentosFatura.QtdeDiasProximaAlteracao) == 0)
                        {
                            mensagem = "Confirma a mudança do seu vencimento para o dia " + vencimento.DiaVencimento + " ?";
                        }
                        else
                        {
                            mensagem = "Nova alteração só será permitida no prazo de " + Models.Acesso.VencimentosFatura.QtdeDiasProximaAlteracao + " dias." + "\n\n" + "Confirma a mudança do seu vencimento para o dia " + vencimento.DiaVencimento + " ?";
                        }

                        var confirma = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig()
                        {
                            Title = "Confirmação",
                            Message = mensagem,
                            OkText = "Sim",
                            CancelText = "Não"
                        });
                        // Choosing "Não" returns without any request, so the stored account day
                        // stays unchanged.
                        if (confirma)
                        {
                            // SendOption is async void and is not awaited, so the command
                            // completes before the reply arrives.
                            SendOption(vencimento.DiaVencimento);                            
                        }

                    }),
                };

                stackBlock0.Children.Add(rb0);
                stackBlockHolder.Children.Add(stackBlock0);
                // The holder goes into column 0 at row r. The label holder built below takes
                // column 1 of the same row.
                gridListContainer.Children.Add(stackBlockHolder, 0, r);

                var stackBlockHolder1 = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = (Color)converter.ConvertFromInvariantString(bgColor),
                    HeightRequest = 45
                };

                StackLayout stackBlock1 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = (Color)converter.ConvertFromInvariantString(bgColor),
                    HeightRequest = 45
                };

                Label lblDiaVencimento = new Label
                {
                    Text = "Dia " + vencimento.DiaVencimento,
                    FontAttributes = FontAttributes.None,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };


                stackBlock1.Children.Add(lblDiaVencimento);
                stackBlockHolder1.Children.Add(stackBlock1);
                gridListContainer.Children.Add(stackBlockHolder1, 1, r);

                itemIndex++;
            }

            // The scroll view is created before its content is filled in; stackGridContainer
            // receives rbGroup a few lines later.
            var listViewScrollContainer = new ScrollView()
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalScrollBarVisibility = ScrollBarVisibility.Default,
                VerticalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = (Color)converter.ConvertFromInvariantString(Recursos.Parametros.ContentPageBackgroundColor),
                Content = stackGridContainer
            };

            // The nesting is scroll view, then stack, then rbGroup, then grid, and the scroll view
            // is the only child this control adds to itself.
            rbGroup.Children.Add(gridListContainer);
            stackGridContainer.Children.Add(rbGroup);            

            Children.Add(listViewScrollContainer);
        }

        /// <summary>
        /// Called only after the user confirms, with the day of the tapped item.
        /// </summary>
        private async void SendOption(string diaVencimento)
        {
            RetornoEnvio retorno = new RetornoEnvio();
            try
            {
                // The service call runs synchronously on the calling thread, and ListBuilder fills
                // retorno from the reply's DocumentElement.
                ListBuilder<RetornoEnvio>.Build(_services.SendAlterDueDateOption(diaVencimento).DocumentElement, "erro", ref retorno);
                // Any status text other than exactly "OK" counts as a failure. In that case the
                // service text is shown when it is long enough, and the page is then left.
                if (retorno.Status.Mensagem != "OK")
                {
                    Alert("Atenção", retorno.Status.Mensagem, "Não foi possível enviar a opção de vencimento.");
                    RedToast(retorno.Status.Mensagem, "Não foi possível enviar a opção de vencimento.");
                    await NavigationService.GoBackAsync();
                    return;
                }
                // On success the status is "OK", whose length of 2 fails Alert's length check, so
                // the backup success sentence is what the user sees.
                Alert("Atenção", retorno.Status.Mensagem, "Vencimento alterado com sucesso para o dia " + diaVencimento + ".");
                // With tamanho 2, "OK".Length is not greater than 2, so this toast also falls back
                // to the success sentence.
                GreenToast(retorno.Status.Mensagem, "Vencimento alterado com sucesso para o dia " + diaVencimento + ".", 2);
                // The shared model is updated only on success, so a later rebuild checks the newly
                // chosen day.
                Models.Acesso.Cliente.Conta.DiaVencimento = diaVencimento;
            }
            catch (Exception ex)
            {
                // Covers failures from the service call, the parsing and the status read, and
                // shows the exception message instead of a service message.
                RedToast("Erro ao enviar a opção de vencimento - " + ex.Message + ".");
                await NavigationService.GoBackAsync();
            }
        }

        #region [Scaffolds]

        // https://github.com/aritchie/userdialogs/blob/master/docs/toasts.md
        private void GreenToast(string mensagemDoServico, string mensagemBackup, int tamanho = 0)
        {
            // The service text is used only when it is longer than tamanho. With the default of 0,
            // any non-empty text wins.
            var mensagem = mensagemDoServico.Length > tamanho ? mensagemDoServico : mensagemBackup;
            ToastConfig toastConfig = new ToastConfig(mensagem);

            // The toast appears at the bottom on Android and at the top on every other platform,
            // and it lasts 3000 ms.
            if (Device.RuntimePlatform == "Android")
                toastConfig.SetPosition(ToastPosition.Bottom);
            else
                toastConfig.SetPosition(ToastPosition.Top);
            toastConfig.SetDuration(3000);
            toastConfig.SetBackgroundColor(Color.Green);
            toastConfig.SetIcon("ic_check_circle_white_18dp.png");
            UserDialogs.Instance.Toast(toastConfig);
        }

        /// <summary>
        /// This overload shows the given text as it is, with no fallback, and then vibrates for 500
        /// ms.
        /// </summary>
        protected void RedToast(String mensagem)
        {
            // https://github.com/aritchie/userdialogs/blob/master/docs/toasts.md
            ToastConfig toastConfig = new ToastConfig(mensagem);
            if (Device.RuntimePlatform == "Android")
                toastConfig.SetPosition(ToastPosition.Bottom);
            else
                toastConfig.SetPosition(ToastPosition.Top);
            toastConfig.SetDuration(3000);
            toastConfig.SetBackgroundColor(Color.Red);
            toastConfig.SetIcon("ic_info_white_18dp.png");
            UserDialogs.Instance.Toast(toastConfig);

            Vibrate(500);
        }

        private void RedToast(string mensagemDoServico, string mensagemBackup, int tamanho = 0)
        {
            // The default tamanho of 0 means the backup is used only when the service text is
            // empty.
            var mensagem = mensagemDoServico.Length > tamanho ? mensagemDoServico : mensagemBackup;


            // https://github.com/aritchie/userdialogs/blob/master/docs/toasts.md
            ToastConfig toastConfig = new ToastConfig(mensagem);
            if (Device.RuntimePlatform == "Android")
                toastConfig.SetPosition(ToastPosition.Bottom);
            else
                toastConfig.SetPosition(ToastPosition.Top);
            toastConfig.SetDuration(3000);
            toastConfig.SetBackgroundColor(Color.Red);
            toastConfig.SetIcon("ic_info_white_18dp.png");
            UserDialogs.Instance.Toast(toastConfig);

            Vibrate(500);
        }

        protected void Alert(string titulo, string mensagemDoServico, string mensagemBackup)
        {
            // https://github.com/aritchie/userdialogs/blob/master/docs/alerts.md
            AlertConfig alertConfig = new AlertConfig();
            string mensagem = string.Empty;
            // The threshold is fixed at 2, so service texts of up to two characters, such as "OK",
            // are replaced by the backup.
            if (mensagemDoServico.Length > 2)
                mensagem = mensagemDoServico;
            else
                mensagem = mensagemBackup;

            alertConfig.SetOkText("Fechar");
            alertConfig.SetMessage(mensagem);
            alertConfig.SetTitle(titulo);
            UserDialogs.Instance.Alert(alertConfig);
        }



        private void Vibrate(long miliseconds = 500)
        {
            // Vibrates the device for the given number of milliseconds through CrossVibrate.
            CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(miliseconds));
        }

        #endregion
    }
}
