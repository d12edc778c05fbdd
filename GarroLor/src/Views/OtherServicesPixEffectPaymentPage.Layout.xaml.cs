/*
 * Builds the Pix payment confirmation page in code: a scrolling grid with the amount, date, payee
 * details, a warning, a password entry and a confirm button. Text and the command bind to the
 * autowired view model, while colors bind to the shared Parametros resource object.
 */
using GarroLor.Custom;
using PanCardView.Controls;
using Prism.Mvvm;
using Xamarin.Forms;

namespace GarroLor.Views
{
    public partial class OtherServicesPixEffectPaymentPage : ContentPage
    {
        /// <summary>
        /// Kept in a field so other members of the partial class can reach the password entry after
        /// InitializeComponent assigns it.
        /// </summary>
        private CustomPasswordEntry Senha;
        private Image Eye;

        /// <summary>
        /// Senha and Eye stay null until this runs.
        /// </summary>
        private void InitializeComponent()
        {
            var parametros = GarroLor.Resources.Resources.Parametros;
            bool isAndroid = Device.RuntimePlatform == Device.Android;
            Color captionColor = Color.FromHex("#6D6A71");

            Binding ParamBinding(string path) => new Binding(path, source: parametros);

            ViewModelLocator.SetAutowireViewModel(this, true);
            NavigationPage.SetHasNavigationBar(this, true);
            SetBinding(TitleProperty, new Binding("Titulo"));
            SetBinding(BackgroundColorProperty, ParamBinding("ContentPageBackgroundColor"));

            var scrollView = new ScrollView { VerticalScrollBarVisibility = ScrollBarVisibility.Always };

            var mainGrid = new Grid();
            for (int row = 0; row < 13; row++)
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Header
            var titleLabel = new Label
            {
                Text = "Confirme as informações",
                FontFamily = "PoppinsSemiBold",
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(20, 20, 0, 5),
                FontSize = 20
            };
            titleLabel.SetBinding(Label.TextColorProperty, ParamBinding("EntryTextColor"));
            mainGrid.Children.Add(titleLabel);

            // Amount and date
            var amountFrame = new Frame
            {
                CornerRadius = 5,
                BackgroundColor = Color.White,
                BorderColor = Color.LightGray,
                Margin = new Thickness(15, 5, 15, 15)
            };
            Grid.SetRow(amountFrame, 1);
            Grid.SetColumn(amountFrame, 0);

            var amountGrid = new Grid();
            amountGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            amountGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            amountGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            amountGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            amountGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            amountGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var amountCaption = new Label
            {
                Text = "Valor",
                Margin = new Thickness(15, 0, 0, 0),
                TextColor = captionColor,
                FontFamily = "PoppinsSemiBold",
                FontSize = 18
            };
            Grid.SetColumn(amountCaption, 1);
            amountGrid.Children.Add(amountCaption);

            var amountLabel = new Label { FontFamily = "PoppinsSemiBold" };
            amountLabel.SetBinding(Label.TextColorProperty, ParamBinding("EntryTextColor"));
            Grid.SetRow(amountLabel, 1);
            Grid.SetColumn(amountLabel, 1);
            var amountText = new FormattedString();
            amountText.Spans.Add(new Span { Text = "R$ ", FontFamily = "PoppinsSemiBold", FontSize = 20 });
            var amountValueSpan = new Span { FontFamily = "PoppinsSemiBold", FontSize = 20 };
            amountValueSpan.SetBinding(Span.TextProperty, new Binding("Pix.ValorPix"));
            amountText.Spans.Add(amountValueSpan);
            amountLabel.FormattedText = amountText;
            amountGrid.Children.Add(amountLabel);

            var separator = new BoxView
            {
                BackgroundColor = Color.LightGray,
                WidthRequest = 1,
                Margin = new Thickness(5, 0)
            };
            Grid.SetColumn(separator, 2);
            Grid.SetRow(separator, 0);
            Grid.SetRowSpan(separator, 2);
            amountGrid.Children.Add(separator);

            var dateCaption = new Label
            {
                Text = "Data",
                TextColor = captionColor,
                FontFamily = "PoppinsSemiBold",
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                Margin = new Thickness(20, 0, 0, 0)
            };
            Grid.SetColumn(dateCaption, 3);
            amountGrid.Children.Add(dateCaption);

            var dateLabel = new Label { FontFamily = "PoppinsSemiBold", FontSize = 20 };
            dateLabel.SetBinding(Label.TextProperty, new Binding("Data"));
            dateLabel.SetBinding(Label.TextColorProperty, ParamBinding("EntryTextColor"));
            Grid.SetRow(dateLabel, 1);
            Grid.SetColumn(dateLabel, 3);
            amountGrid.Children.Add(dateLabel);

            amountFrame.Content = amountGrid;
            mainGrid.Children.Add(amountFrame);

            // Payee data
            var payeeGrid = new Grid();
            Grid.SetRow(payeeGrid, 2);
            payeeGrid.SetBinding(IsVisibleProperty, new Binding("IsPixConsult"));
            for (int row = 0; row < 4; row++)
                payeeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var payeeTitle = new Label
            {
                Text = "Dados do Recebedor",
                FontSize = 20,
                FontFamily = "PoppinsSemiBold",
                Margin = new Thickness(20, 0, 0, 0)
            };
            payeeTitle.SetBinding(Label.TextColorProperty, ParamBinding("EntryTextColor"));
            Grid.SetRow(payeeTitle, 2);
            payeeGrid.Children.Add(payeeTitle);

            var payeeLine = new BoxView
            {
                WidthRequest = 1,
                HeightRequest = 2,
                Margin = new Thickness(20, 0, 20, 0)
            };
            payeeLine.SetBinding(BackgroundColorProperty, ParamBinding("EntryTextColor"));
            Grid.SetRow(payeeLine, 3);
            payeeGrid.Children.Add(payeeLine);

            payeeGrid.Children.Add(CreatePayeeLabel("Nome", 4, "Nome: ", "Pix.NomeBeneficiario", true, captionColor));
            payeeGrid.Children.Add(CreatePayeeLabel("Chave", 5, "Chave: ", "ChavePix", true, captionColor));
            payeeGrid.Children.Add(CreatePayeeLabel(null, 6, "Documento: ", "Pix.CpfCnpjBeneficiario", false, captionColor));
            payeeGrid.Children.Add(CreatePayeeLabel("Instituição", 7, "Instituição: ", "Pix.InstituicaoPagamento", false, captionColor));

            mainGrid.Children.Add(payeeGrid);

            // Warning
            var warningFrame = new Frame
            {
                Margin = new Thickness(20, 0, 20, 0),
                BackgroundColor = Color.White
            };
            Grid.SetRow(warningFrame, 8);

            var warningGrid = new Grid();
            warningGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            warningGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            warningGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            warningGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var alertIcon = new FontImageSource
            {
                FontFamily = "MD",
                Glyph = (string)Application.Current.Resources["IconAlertCircle"],
                Size = 20
            };
            AbsoluteLayout.SetLayoutFlags(alertIcon, AbsoluteLayoutFlags.WidthProportional);
            alertIcon.SetBinding(FontImageSource.ColorProperty, ParamBinding("EntryTextColor"));
            var alertImage = new Image
            {
                VerticalOptions = LayoutOptions.Start,
                Source = alertIcon
            };
            Grid.SetColumn(alertImage, 0);
            Grid.SetRow(alertImage, 0);
            warningGrid.Children.Add(alertImage);

            var warningLabel = new Label();
            Grid.SetRow(warningLabel, 0);
            Grid.SetColumn(warningLabel, 1);
            var warningText = new FormattedString();
            var attentionSpan = new Span
            {
                Text = "ATENÇÃO: ",
                FontAttributes = FontAttributes.Bold,
                FontFamily = "PoppinsSemiBold"
            };
            attentionSpan.SetBinding(Span.TextColorProperty, ParamBinding("EntryTextColor"));
            warningText.Spans.Add(attentionSpan);
            warningText.Spans.Add(new Span
            {
                Text = "Antes de finalizar esta transação, confirme os dados. Caso o envio de Pix seja realizado por engano, não será possível a devolução do valor.",
                TextColor = captionColor
            });
            warningLabel.FormattedText = warningText;
            warningGrid.Children.Add(warningLabel);

            warningFrame.Content = warningGrid;
            mainGrid.Children.Add(warningFrame);

            // Password
            var passwordFrame = new CircleFrame
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(40, 15, 40, 15),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(passwordFrame, 10);
            passwordFrame.SetValue(Frame.BorderColorProperty, Color.DarkGray);
            passwordFrame.SetValue(Frame.CornerRadiusProperty, 30f);
            passwordFrame.SetValue(Frame.HasShadowProperty, isAndroid);

            var passwordStack = new StackLayout { Orientation = StackOrientation.Horizontal };

            var lockFrame = new Frame
            {
                BackgroundColor = Color.White,
                HeightRequest = 40,
                WidthRequest = 40,
                CornerRadius = isAndroid ? 30 : 18,
                Padding = new Thickness(0),
                Margin = new Thickness(isAndroid ? 5 : 0),
                HasShadow = isAndroid
            };
            var lockIcon = new FontImageSource
            {
                FontFamily = "MD",
                Glyph = (string)Application.Current.Resources["IconLockLogin"],
                Size = Device.GetNamedSize(NamedSize.Title, typeof(Label))
            };
            AbsoluteLayout.SetLayoutFlags(lockIcon, AbsoluteLayoutFlags.WidthProportional);
            lockIcon.SetBinding(FontImageSource.ColorProperty, ParamBinding("IconColor"));
            lockFrame.Content = new Image
            {
                Margin = new Thickness(5),
                Aspect = Aspect.AspectFit,
                HeightRequest = 36,
                WidthRequest = 36,
                Source = lockIcon
            };
            passwordStack.Children.Add(lockFrame);

            Senha = new CustomPasswordEntry
            {
                StyleId = "Senha",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Informe a senha",
                FontFamily = "PoppinsSemiBold",
                Keyboard = Keyboard.Numeric,
                ReturnType = ReturnType.Done,
                WidthRequest = isAndroid ? 190 : 0
            };
            Senha.SetBinding(Entry.PlaceholderColorProperty, ParamBinding("EntryTextColor"));
            Senha.SetBinding(Entry.TextProperty, new Binding("Senha"));
            var focusTrigger = new Trigger(typeof(Entry))
            {
                Property = IsFocusedProperty,
                Value = true
            };
            focusTrigger.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = ParamBinding("EntryTextColor") });
            Senha.Triggers.Add(focusTrigger);
            passwordStack.Children.Add(Senha);

            var eyeFrame = new Frame
            {
                BackgroundColor = Color.White,
                HeightRequest = 40,
                WidthRequest = 40,
                CornerRadius = isAndroid ? 30 : 18,
                Padding = new Thickness(0),
                Margin = new Thickness(isAndroid ? 5 : 0),
                HasShadow = isAndroid
            };
            Eye = new Image
            {
                StyleId = "Eye",
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 28,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 28
            };
            var eyeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            eyeTap.Tapped += ShowPass;
            Eye.GestureRecognizers.Add(eyeTap);
            eyeFrame.Content = Eye;
            passwordStack.Children.Add(eyeFrame);

            passwordFrame.Content = passwordStack;
            mainGrid.Children.Add(passwordFrame);

            // Confirm button
            var confirmButton = new Button
            {
                FontFamily = "PoppinsSemiBold",
                FontSize = 16,
                Padding = new Thickness(0),
                HeightRequest = 60,
                Margin = new Thickness(20, 10, 20, 60)
            };
            Grid.SetRow(confirmButton, 11);
            confirmButton.SetBinding(Button.TextProperty, new Binding("TipoChaveButton"));
            confirmButton.SetBinding(Button.TextColorProperty, ParamBinding("MenuIconColor"));
            confirmButton.SetBinding(Button.CommandProperty, new Binding("EfetuarPixCommand"));
            confirmButton.SetBinding(BackgroundColorProperty, ParamBinding("ButtonBackgroundColor"));
            confirmButton.GestureRecognizers.Add(new TapGestureRecognizer { NumberOfTapsRequired = 1 });

            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            var normalState = new VisualState { Name = "Normal" };
            normalState.Setters.Add(new Setter { Property = ScaleProperty, Value = 1d });
            commonStates.States.Add(normalState);
            var pressedState = new VisualState { Name = "Pressed" };
            pressedState.Setters.Add(new Setter { Property = ScaleProperty, Value = 0.8 });
            commonStates.States.Add(pressedState);
            VisualStateManager.GetVisualStateGroups(confirmButton).Add(commonStates);
            mainGrid.Children.Add(confirmButton);

            scrollView.Content = mainGrid;
            Content = scrollView;
        }

        private static Label CreatePayeeLabel(string text, int row, string caption, string valuePath, bool bold, Color captionColor)
        {
            var label = new Label
            {
                FontFamily = "PoppinsSemiBold",
                FontSize = 18,
                Margin = new Thickness(20, 0, 0, 5)
            };
            if (text != null)
                label.Text = text;
            Grid.SetRow(label, row);

            var formatted = new FormattedString();
            formatted.Spans.Add(new Span { Text = caption, TextColor = captionColor });
            var valueSpan = new Span
            {
                FontFamily = "PoppinsSemiBold",
                FontSize = 18,
                TextColor = Color.Black
            };
            if (bold)
                valueSpan.FontAttributes = FontAttributes.Bold;
            // Binds to the view model path given by valuePath, for example "Pix.NomeBeneficiario",
            // so the value span follows the page's binding context.
            valueSpan.SetBinding(Span.TextProperty, new Binding(valuePath));
            formatted.Spans.Add(valueSpan);
            label.FormattedText = formatted;
            return label;
        }
    }
}
