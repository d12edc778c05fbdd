/*
 * Builds the greeting page in code, binding colors to shared parameters and text to the view
 * model.
 */
using GarroLor.Converters;
using PanCardView;
using PanCardView.Controls;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GarroLor.Views
{
    public partial class GreetingPage : ContentPage
    {
        private Button btnDetalhes;

        /// <summary>
        /// Static resources are looked up on the page first, then in the application's resources.
        /// </summary>
        private void InitializeComponent()
        {
            Binding ParametroBinding(string path) => new Binding(path, source: global::GarroLor.Resources.Resources.Parametros);

            object FindStaticResource(string key)
            {
                if (Resources != null && Resources.TryGetValue(key, out var value))
                    return value;
                return Application.Current.Resources[key];
            }

            FontImageSource CreateIcon(string fontFamily, string glyphKey, NamedSize size, string colorPath)
            {
                var icon = new FontImageSource { FontFamily = fontFamily };
                AbsoluteLayout.SetLayoutFlags(icon, AbsoluteLayoutFlags.WidthProportional);
                icon.Glyph = (string)FindStaticResource(glyphKey);
                icon.Size = Device.GetNamedSize(size, typeof(FontImageSource));
                icon.SetBinding(FontImageSource.ColorProperty, ParametroBinding(colorPath));
                return icon;
            }

            VisualStateGroup CreateCommonStates()
            {
                var group = new VisualStateGroup { Name = "CommonStates" };
                var normal = new VisualState { Name = "Normal" };
                normal.Setters.Add(new Setter { Property = VisualElement.ScaleProperty, Value = 1d });
                group.States.Add(normal);
                var pressed = new VisualState { Name = "Pressed" };
                pressed.Setters.Add(new Setter { Property = VisualElement.ScaleProperty, Value = 0.8d });
                group.States.Add(pressed);
                return group;
            }

            int PlatformCornerRadius() =>
                Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS
                    ? 30
                    : (int)Button.CornerRadiusProperty.DefaultValue;

            var rootGrid = new Grid();
            var btnDetalhesButton = new Button();
            btnDetalhes = btnDetalhesButton;

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("btnDetalhes", btnDetalhesButton);
            if (btnDetalhesButton.StyleId == null)
            {
                btnDetalhesButton.StyleId = "btnDetalhes";
            }

            // Page
            var pageResources = new ResourceDictionary();
            Resources = pageResources;
            pageResources.Add("cvtInverseBoolean", new InverseBooleanConverter());
            SetBinding(Page.TitleProperty, ParametroBinding("Titulo"));
            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            SetBinding(VisualElement.BackgroundColorProperty, ParametroBinding("GreetingBackgroundColorDark"));
            NavigationPage.SetBackButtonTitle(this, "");

            // Toolbar
            var alertsItem = new ToolbarItem { Text = "Alertas" };
            alertsItem.SetBinding(MenuItem.CommandProperty, new Binding("AlertasCommand"));
            alertsItem.IconImageSource = CreateIcon("MD", "IconBellRing", NamedSize.Title, "GreetingLimiteTotalColor");
            ToolbarItems.Add(alertsItem);

            var informationItem = new ToolbarItem { Text = "Informação" };
            informationItem.SetBinding(MenuItem.CommandProperty, new Binding("InformationCommand"));
            informationItem.IconImageSource = CreateIcon("MD", "IconAlertCircle", NamedSize.Title, "GreetingLimiteTotalColor");
            ToolbarItems.Add(informationItem);

            // Root grid
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Greeting
            var greetingFrame = new CircleFrame();
            greetingFrame.CornerRadius = Device.RuntimePlatform == Device.iOS
                ? 20f
                : (float)Frame.CornerRadiusProperty.DefaultValue;
            greetingFrame.SetBinding(VisualElement.BackgroundColorProperty, ParametroBinding("GreetingBackgroundColorLight"));

            var greetingGrid = new Grid
            {
                Padding = new Thickness(0, 10, 0, 0),
                ColumnSpacing = 20d
            };
            Grid.SetRow(greetingGrid, 2);
            greetingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            greetingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            greetingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            greetingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var greetingLabel = new Label
            {
                Margin = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontFamily = "PoppinsSemiBold"
            };
            Grid.SetColumn(greetingLabel, 1);
            greetingLabel.SetBinding(Label.TextProperty, new Binding("Cumprimento"));
            greetingLabel.SetBinding(Label.TextColorProperty, ParametroBinding("GreetingTextColor"));
            greetingGrid.Children.Add(greetingLabel);

            var cardNumberLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(cardNumberLayout, 3);

            var cardIcon = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 32d,
                WidthRequest = 32d,
                Source = CreateIcon("FAS", "IconCartao", NamedSize.Small, "IconColor")
            };
            var cardIconTap = new TapGestureRecognizer { CommandParameter = "CardIcon" };
            cardIconTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("TapCommand"));
            cardIcon.GestureRecognizers.Add(cardIconTap);
            cardNumberLayout.Children.Add(cardIcon);

            var cardNumberLabel = new Label
            {
                Margin = new Thickness(0, 8, 8, 0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontFamily = "PoppinsSemiBold"
            };
            cardNumberLabel.SetBinding(Label.TextProperty, new Binding("Cliente.Cartao.NumeroReduzido"));
            cardNumberLabel.SetBinding(Label.TextColorProperty, ParametroBinding("GreetingTextColor"));
            cardNumberLayout.Children.Add(cardNumberLabel);

            greetingGrid.Children.Add(cardNumberLayout);
            greetingFrame.Content = greetingGrid;
            rootGrid.Children.Add(greetingFrame);

            // Message and points
            var messageFrame = new CircleFrame();
            Grid.SetRow(messageFrame, 1);
            Grid.SetColumnSpan(messageFrame, 1);

            var messageLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            messageLayout.SetBinding(VisualElement.BackgroundColorProperty, ParametroBinding("GreetingBackgroundColorDark"));
            messageLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("TemMensagem"));

            var messageLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = "PoppinsSemiBold"
            };
            messageLabel.SetBinding(Label.TextProperty, new Binding("Cliente.MensagemApp"));
            messageLabel.SetBinding(Label.TextColorProperty, ParametroBinding("GreetingLimiteTotalColor"));
            messageLayout.Children.Add(messageLabel);

            var pointsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            pointsLayout.SetBinding(VisualElement.BackgroundColorProperty, ParametroBinding("GreetingBackgroundColorDark"));
            pointsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("TemPontos"));

            var pointsTitleLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "Pontos Disponíveis",
                FontFamily = "PoppinsSemiBold"
            };
            pointsTitleLabel.SetBinding(Label.TextColorProperty, ParametroBinding("GreetingLimiteTotalColor"));
            pointsLayout.Children.Add(pointsTitleLabel);

            var pointsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)FindStaticResource("GreetingTextSizeStyle"),
                FontFamily = "PoppinsSemiBold"
            };
            pointsLabel.SetBinding(Label.TextProperty, new Binding("Cliente.Pontos.PontosDisponiveis"));
            pointsLabel.SetBinding(Label.TextColorProperty, ParametroBinding("GreetingLimiteTotalColor"));
            pointsLayout.Children.Add(pointsLabel);

            var expiringPointsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            expiringPointsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("TemPontoAExpirar"));

            var expiringPointsLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            expiringPointsLabel.SetBinding(Label.TextProperty, new Binding("Cliente.Pontos.PontosAExpirar"));
            expiringPointsLabel.SetBinding(Label.TextColorProperty, ParametroBinding("GreetingLimiteTotalColor"));
            expiringPointsLayout.Children.Add(expiringPointsLabel);

            var expiringTextLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "Pontos à Expirar em"
            };
            expiringTextLabel.SetBinding(Label.TextColorProperty, ParametroBinding("GreetingLimiteTotalColor"));
            expiringPointsLayout.Children.Add(expiringTextLabel);

            var expirationDateLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            expirationDateLabel.SetBinding(Label.TextProperty, new Binding("Cliente.Pontos.DataExpiracao"));
            expirationDateLabel.SetBinding(Label.TextColorProperty, ParametroBinding("GreetingLimiteTotalColor"));
            expiringPointsLayout.Children.Add(expirationDateLabel);

            pointsLayout.Children.Add(expiringPointsLayout);
            messageLayout.Children.Add(pointsLayout);
            messageFrame.Content = messageLayout;
            rootGrid.Children.Add(messageFrame);

            // Scrollable content
            var scrollView = new ScrollView();
            Grid.SetRow(scrollView, 3);
            Grid.SetColumnSpan(scrollView, 1);
            Grid.SetRowSpan(scrollView, 3);

            var pancakeView = new Xamarin.Forms.PancakeView.PancakeView();
            pancakeView.SetBinding(VisualElement.BackgroundColorProperty, ParametroBinding("GreetingBackgroundColorLight"));
            pancakeView.SetValue(Xamarin.Forms.PancakeView.PancakeView.CornerRadiusProperty, new CornerRadius(60, 60, 60, 60));

            var contentGrid = new Grid();
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var cardsView = new CoverFlowView
            {
                IsCyclical = false,
                Margin = new Thickness(35, 5, 35, 10),
                HeightRequest = 200d
            };
            Grid.SetRow(cardsView, 1);
            cardsView.SetBinding(CardsView.ItemsSourceProperty, new Binding("CartaoVirtual"));
            cardsView.SetValue(CoverFlowView.PositionShiftValueProperty, 65d);

            cardsView.SetValue(CardsView.ItemTemplateProperty, new DataTemplate(CreateCardTemplate));
            contentGrid.Children.Add(cardsView);

            // Balance
            var balanceLayout = new StackLayout
            {
                Padding = new Thickness(0, 30, 10, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(balanceLayout, 0);
            balanceLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("TemSaldo"));

            var balanceInnerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var balanceTitleLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = "Saldo Disponível",
                Style = (Style)FindStaticResource("GreetingTextSizeStyle"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = "PoppinsSemiBold",
                TextColor = Color.Black
            };
            balanceInnerLayout.Children.Add(balanceTitleLabel);

            var balanceLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)FindStaticResource("GreetingTextSizeStyle"),
                FontFamily = "PoppinsSemiBold",
                TextColor = Color.Green
            };
            balanceLabel.SetBinding(Label.TextProperty, new Binding("Cliente.Conta.ValorSaldoDisponivelMes"));
            balanceInnerLayout.Children.Add(balanceLabel);

            var bestDayLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = "PoppinsSemiBold",
                FontAttributes = FontAttributes.Bold
            };
            bestDayLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TemMelhorDia"));
            bestDayLabel.SetBinding(Label.TextProperty, new Binding("MelhorDiaCompra"));
            bestDayLabel.SetBinding(Label.TextColorProperty, ParametroBinding("GreetingTextColor"));
            balanceInnerLayout.Children.Add(bestDayLabel);

            var walletButton = new Button
            {
                Margin = new Thickness(0, 0, 0, 25),
                Padding = new Thickness(15),
                BackgroundColor = Color.White,
                BorderWidth = 3d,
                CornerRadius = PlatformCornerRadius(),
                FontSize = 17d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ScaleX = 0.8d,
                ScaleY = 0.8d,
                FontFamily = "PoppinsSemiBold",
                Text = "Ver Meus Saldos",
                TextColor = Color.Black,
                ImageSource = CreateIcon("MD", "IconWallet", NamedSize.Title, "IconColor")
            };
            walletButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("TemMultSaldo"));
            walletButton.SetBinding(Button.BorderColorProperty, ParametroBinding("GreetingBackgroundColorDark"));
            walletButton.SetBinding(Button.CommandProperty, new Binding("WalletCommand"));
            VisualStateManager.GetVisualStateGroups(walletButton).Add(CreateCommonStates());
            balanceInnerLayout.Children.Add(walletButton);

            balanceLayout.Children.Add(balanceInnerLayout);
            contentGrid.Children.Add(balanceLayout);

            // Invoice, top-up and details
            var detailsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(detailsLayout, 2);

            var invoiceDateLabel = new Label
            {
                FontSize = 15d,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = "PoppinsSemiBold",
                TextColor = Color.Black
            };
            invoiceDateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TemFatura"));
            invoiceDateLabel.SetBinding(Label.TextProperty, new Binding("DataFatura"));
            detailsLayout.Children.Add(invoiceDateLabel);

            var invoiceBalanceLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = "PoppinsSemiBold",
                TextColor = Color.Red
            };
            invoiceBalanceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TemFatura"));
            invoiceBalanceLabel.SetBinding(Label.TextProperty, new Binding("SaldoFatura"));
            detailsLayout.Children.Add(invoiceBalanceLabel);

            var balanceNoteLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontFamily = "PoppinsSemiBold",
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "* Saldo parcial sujeito a alteração"
            };
            balanceNoteLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ObservacaoSaldoVisible"));
            detailsLayout.Children.Add(balanceNoteLabel);

            var rechargeDateLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = "PoppinsSemiBold"
            };
            rechargeDateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TemRecarga"));
            rechargeDateLabel.SetBinding(Label.TextProperty, new Binding("DataRecarga"));
            detailsLayout.Children.Add(rechargeDateLabel);

            var rechargeValueLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = "PoppinsSemiBold"
            };
            rechargeValueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TemRecarga"));
            rechargeValueLabel.SetBinding(Label.TextProperty, new Binding("ValorRecarga"));
            detailsLayout.Children.Add(rechargeValueLabel);

            var detailsButtonLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            btnDetalhesButton.Margin = new Thickness(0, 0, 0, 25);
            btnDetalhesButton.Padding = new Thickness(15);
            btnDetalhesButton.SetBinding(VisualElement.BackgroundColorProperty, ParametroBinding("GreetingBackgroundColorDark"));
            btnDetalhesButton.SetBinding(Button.BorderColorProperty, ParametroBinding("GreetingBackgroundColorDark"));
            btnDetalhesButton.BorderWidth = 3d;
            btnDetalhesButton.SetBinding(Button.CommandProperty, new Binding("DetalhesCommand"));
            btnDetalhesButton.CornerRadius = PlatformCornerRadius();
            btnDetalhesButton.FontSize = 17d;
            btnDetalhesButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            btnDetalhesButton.ScaleX = 0.8d;
            btnDetalhesButton.ScaleY = 0.8d;
            btnDetalhesButton.FontFamily = "PoppinsSemiBold";
            btnDetalhesButton.Text = "Ver Detalhes do Cartão";
            btnDetalhesButton.SetBinding(Button.TextColorProperty, ParametroBinding("GreetingLimiteTotalColor"));
            btnDetalhesButton.ImageSource = CreateIcon("MD", "IconInfoBotao", NamedSize.Title, "MenuIconColor");
            VisualStateManager.GetVisualStateGroups(btnDetalhesButton).Add(CreateCommonStates());
            detailsButtonLayout.Children.Add(btnDetalhesButton);

            detailsLayout.Children.Add(detailsButtonLayout);
            contentGrid.Children.Add(detailsLayout);

            pancakeView.Content = contentGrid;
            scrollView.Content = pancakeView;
            rootGrid.Children.Add(scrollView);

            // Footer
            var footerLayout = new RelativeLayout { HeightRequest = 50d };
            footerLayout.SetBinding(VisualElement.BackgroundColorProperty, ParametroBinding("GreetingBackgroundColorDark"));
            Grid.SetRow(footerLayout, 6);
            rootGrid.Children.Add(footerLayout);

            Content = rootGrid;
        }
    }
}
