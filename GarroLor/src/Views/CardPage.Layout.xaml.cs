/*
 * Builds the card page's whole view tree in code: a virtual card panel, a password form with
 * buttons, a card carousel and a QR code, each shown or hidden by a bound view-model flag. Colors,
 * icons' tint and the logo bind to the shared Parametros object, while text, flags and commands
 * bind to the view model. The appearing and disappearing handlers set or clear the Android secure
 * flag and toggle the password entry.
 */
using System;
using GarroLor.Interfaces;
using GarroLor.Resources;
using PanCardView;
using Prism.Mvvm;
using Prism.Navigation;
using Xam.Forms.QRCodeGeneration;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    /// <summary>  
    /// Page to show the Card.  
    /// </summary>  
    public partial class CardPage : ContentPage, INavigationAware
    {
        /// <summary>
        /// Held as a field so the appearing and disappearing handlers can change its visibility.
        /// </summary>
        private Entry SenhaCartao;
        private Image Eye;

        /// <summary>
        /// Bindings with no explicit source resolve against the view model that Prism's
        /// ViewModelLocator wires up as the BindingContext.
        /// </summary>
        private void InitializeComponent()
        {
            var parametros = GarroLor.Resources.Resources.Parametros;

            SetBinding(TitleProperty, new Binding("Titulo"));
            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            SetBinding(VisualElement.BackgroundColorProperty, new Binding("ContentPageBackgroundColor", source: parametros));

            // Virtual card section
            var eloLayout = new StackLayout();
            eloLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowElo"));

            var titleLabel = new Label
            {
                Text = "Cartão Virtual",
                FontAttributes = FontAttributes.Bold,
                FontFamily = "PoppinsSemiBold",
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                Padding = new Thickness(20, 0, 0, 0)
            };
            titleLabel.SetBinding(Label.TextColorProperty, new Binding("GreetingTextColor", source: parametros));
            eloLayout.Children.Add(titleLabel);

            var cardGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var cardLogo = new Image { Aspect = Aspect.AspectFit, HeightRequest = 60, WidthRequest = 60 };
            cardLogo.SetBinding(Image.SourceProperty, new Binding("Logomarca", source: parametros));
            Grid.SetRow(cardLogo, 0);
            Grid.SetColumnSpan(cardLogo, 2);
            cardGrid.Children.Add(cardLogo);

            var cardNumberLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = 23,
                FontFamily = "PoppinsSemiBold"
            };
            cardNumberLabel.SetBinding(Label.TextProperty, new Binding("CardElo.NumeroCartaoVirtual"));
            Grid.SetRow(cardNumberLabel, 1);
            Grid.SetColumnSpan(cardNumberLabel, 5);
            cardGrid.Children.Add(cardNumberLabel);

            var validityCaption = new Label
            {
                Text = "VALIDADE",
                TextColor = Color.SlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                FontFamily = "Arial",
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetRow(validityCaption, 3);
            Grid.SetRowSpan(validityCaption, 1);
            cardGrid.Children.Add(validityCaption);

            var validityLabel = new Label
            {
                TextColor = Color.Black,
                FontFamily = "PoppinsSemiBold",
                FontSize = 20
            };
            validityLabel.SetBinding(Label.TextProperty, new Binding("DataValidade"));
            Grid.SetRow(validityLabel, 4);
            cardGrid.Children.Add(validityLabel);

            var securityCodeCaption = new Label
            {
                Text = " CÓDIGO SEGURANÇA",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.SlateGray,
                FontFamily = "PoppinsSemiBold",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
            };
            Grid.SetRow(securityCodeCaption, 3);
            Grid.SetColumn(securityCodeCaption, 1);
            Grid.SetColumnSpan(securityCodeCaption, 3);
            cardGrid.Children.Add(securityCodeCaption);

            var securityCodeLabel = new Label
            {
                FontSize = 20,
                TextColor = Color.Red
            };
            securityCodeLabel.SetBinding(Label.TextProperty, new Binding("CardElo.NumeroCVE"));
            Grid.SetRow(securityCodeLabel, 4);
            Grid.SetColumn(securityCodeLabel, 1);
            cardGrid.Children.Add(securityCodeLabel);

            var cardNameLabel = new Label
            {
                TextColor = Color.Black,
                FontFamily = "PoppinsSemiBold",
                FontSize = 15
            };
            cardNameLabel.SetBinding(Label.TextProperty, new Binding("NomeCartao"));
            Grid.SetRow(cardNameLabel, 5);
            Grid.SetColumn(cardNameLabel, 0);
            Grid.SetColumnSpan(cardNameLabel, 4);
            cardGrid.Children.Add(cardNameLabel);

            var brandImage = new Image
            {
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                WidthRequest = 60,
                Source = "elologo.png",
                HeightRequest = 60
            };
            Grid.SetRow(brandImage, 5);
            Grid.SetColumn(brandImage, 4);
            cardGrid.Children.Add(brandImage);

            var cardFrame = new Frame
            {
                BackgroundColor = Color.White,
                BorderColor = Color.Black,
                WidthRequest = 100,
                Margin = new Thickness(20),
                CornerRadius = 10,
                HeightRequest = 180,
                Content = cardGrid
            };
            if (Device.RuntimePlatform == Device.iOS)
            {
                cardFrame.HasShadow = false;
            }
            Grid.SetRow(cardFrame, 1);
            Grid.SetColumn(cardFrame, 0);
            eloLayout.Children.Add(cardFrame);

            var protectionLabel = new Label
            {
                Text = "Para sua proteção, o código de segurança é trocado diariamente",
                FontFamily = "PoppinsSemiBold",
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 15,
                Padding = new Thickness(20)
            };
            protectionLabel.SetBinding(Label.TextColorProperty, new Binding("GreetingTextColor", source: parametros));
            eloLayout.Children.Add(protectionLabel);

            var copyIcon = new FontImageSource
            {
                FontFamily = "MD",
                Glyph = (string)Application.Current.Resources["IconCopy"],
                Size = Device.GetNamedSize(NamedSize.Title, typeof(Label))
            };
            AbsoluteLayout.SetLayoutFlags(copyIcon, AbsoluteLayoutFlags.WidthProportional);
            copyIcon.SetBinding(FontImageSource.ColorProperty, new Binding("MenuIconColor", source: parametros));

            var copyButton = new Button
            {
                Margin = new Thickness(20),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                FontFamily = "PoppinsSemiBold",
                Text = "Copiar Número do Cartão",
                WidthRequest = 200,
                ImageSource = copyIcon
            };
            copyButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ButtonBackgroundColor", source: parametros));
            copyButton.SetBinding(Button.CommandProperty, new Binding("CopyCardEloCommand"));
            copyButton.SetBinding(Button.TextColorProperty, new Binding("ButtonTextColor", source: parametros));
            AddPressedStates(copyButton);
            eloLayout.Children.Add(copyButton);

            // Password form section
            var formLayout = new StackLayout
            {
                Margin = new Thickness(0, 10),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical
            };
            formLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowForm"));

            var headerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical
            };

            var logoLayout = new StackLayout
            {
                Margin = new Thickness(0, 5),
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 140
            };
            var formLogo = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            formLogo.SetBinding(Image.SourceProperty, new Binding("Logomarca", source: parametros));
            logoLayout.Children.Add(formLogo);
            headerLayout.Children.Add(logoLayout);

            var greetingLayout = new StackLayout
            {
                Margin = new Thickness(30, 10),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var greetingLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center
            };
            greetingLabel.SetBinding(Label.TextProperty, new Binding("TextoInicial"));
            greetingLabel.SetBinding(Label.TextColorProperty, new Binding("GreetingTextColor", source: parametros));
            greetingLayout.Children.Add(greetingLabel);
            headerLayout.Children.Add(greetingLayout);
            formLayout.Children.Add(headerLayout);

            var passwordLayout = new FlexLayout
            {
                Margin = new Thickness(0, 20, 0, 10),
                AlignItems = FlexAlignItems.Center,
                Direction = FlexDirection.Row,
                JustifyContent = FlexJustify.Center,
                WidthRequest = 250
            };

            var androidLockIcon = new FontImageSource
            {
                FontFamily = "MD",
                Glyph = (string)Application.Current.Resources["IconLockCartaoVirtual"],
                Size = Device.GetNamedSize(NamedSize.Title, typeof(Label))
            };
            AbsoluteLayout.SetLayoutFlags(androidLockIcon, AbsoluteLayoutFlags.WidthProportional);
            androidLockIcon.SetBinding(FontImageSource.ColorProperty, new Binding("IconColor", source: parametros));
            var androidLockImage = new Image
            {
                Margin = new Thickness(5),
                Aspect = Aspect.AspectFit,
                HeightRequest = 36,
                WidthRequest = 36,
                Source = androidLockIcon,
                IsVisible = Device.RuntimePlatform == Device.Android
            };
            passwordLayout.Children.Add(androidLockImage);

            var iosLockIcon = new FontImageSource
            {
                FontFamily = "MD",
                Glyph = (string)Application.Current.Resources["IconLockCartaoVirtual"],
                Size = Device.GetNamedSize(NamedSize.Title, typeof(Label))
            };
            AbsoluteLayout.SetLayoutFlags(iosLockIcon, AbsoluteLayoutFlags.WidthProportional);
            iosLockIcon.SetBinding(FontImageSource.ColorProperty, new Binding("IconColor", source: parametros));
            var iosLockImage = new Image
            {
                Margin = new Thickness(10, 0, 5, 0),
                Aspect = Aspect.AspectFit,
                HeightRequest = 36,
                WidthRequest = 36,
                Source = iosLockIcon,
                IsVisible = Device.RuntimePlatform == Device.iOS
            };
            passwordLayout.Children.Add(iosLockImage);

            SenhaCartao = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Senha",
                FontFamily = "PoppinsSemiBold",
                WidthRequest = 180
            };
            SenhaCartao.SetBinding(VisualElement.IsEnabledProperty, new Binding("SenhaCartaoEnabled"));
            SenhaCartao.SetBinding(Entry.PlaceholderColorProperty, new Binding("EntryTextColor", source: parametros));
            SenhaCartao.SetBinding(Entry.TextProperty, new Binding("SenhaCartao"));
            var focusTrigger = new Trigger(typeof(Entry))
            {
                Property = VisualElement.IsFocusedProperty,
                Value = true
            };
            focusTrigger.Setters.Add(new Setter
            {
                Property = Entry.TextColorProperty,
                Value = new Binding("EntryTextColor", source: parametros)
            });
            SenhaCartao.Triggers.Add(focusTrigger);
            passwordLayout.Children.Add(SenhaCartao);

            Eye = new Image
            {
                Margin = new Thickness(10, 0, 0, 0),
                HeightRequest = 36,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 36
            };
            Eye.SetBinding(VisualElement.IsEnabledProperty, new Binding("EyeEnabled"));
            var eyeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            eyeTap.Tapped += ShowPass;
            Eye.GestureRecognizers.Add(eyeTap);
            passwordLayout.Children.Add(Eye);
            formLayout.Children.Add(passwordLayout);

            var buttonsLayout = new StackLayout
            {
                Margin = new Thickness(0, 40),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var showCardButton = new Button
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                ImageSource = "ic_credit_card_white_18dp.png",
                Text = "Mostrar Cartão Virtual",
                FontFamily = "PoppinsSemiBold",
                WidthRequest = 250
            };
            showCardButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ButtonBackgroundColor", source: parametros));
            showCardButton.SetBinding(Button.CommandProperty, new Binding("ShowCardCommand"));
            showCardButton.SetBinding(Button.TextColorProperty, new Binding("ButtonTextColor", source: parametros));
            AddPressedStates(showCardButton);
            buttonsLayout.Children.Add(showCardButton);

            var showQRCodeButton = new Button
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                ImageSource = "ic_qrcode_white_18dp.png",
                Text = "Mostrar QRCode",
                FontFamily = "PoppinsSemiBold",
                WidthRequest = 250
            };
            showQRCodeButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ButtonBackgroundColor", source: parametros));
            showQRCodeButton.SetBinding(Button.CommandProperty, new Binding("ShowQRCodeCommand"));
            showQRCodeButton.SetBinding(Button.TextColorProperty, new Binding("ButtonTextColor", source: parametros));
            AddPressedStates(showQRCodeButton);
            buttonsLayout.Children.Add(showQRCodeButton);

            var eloIcon = new FontImageSource
            {
                FontFamily = "AL",
                Size = 15,
                Glyph = (string)Application.Current.Resources["IconElo"]
            };
            AbsoluteLayout.SetLayoutFlags(eloIcon, AbsoluteLayoutFlags.WidthProportional);
            eloIcon.SetBinding(FontImageSource.ColorProperty, new Binding("MenuIconColor", source: parametros));

            var showEloButton = new Button
            {
                BackgroundColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                FontFamily = "PoppinsSemiBold",
                Text = "Mostrar Cartão Virtual Elo",
                WidthRequest = 250,
                ImageSource = eloIcon
            };
            showEloButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("isEloEnabled"));
            showEloButton.SetBinding(Button.CommandProperty, new Binding("ShowEloCommand"));
            showEloButton.SetBinding(Button.TextColorProperty, new Binding("ButtonTextColor", source: parametros));
            AddPressedStates(showEloButton);
            buttonsLayout.Children.Add(showEloButton);
            formLayout.Children.Add(buttonsLayout);

            // Cards section
            var cardsView = new CoverFlowView();
            Grid.SetRow(cardsView, 5);
            cardsView.SetValue(CardsView.IsCyclicalProperty, false);
            cardsView.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowCard"));
            cardsView.SetBinding(CardsView.ItemsSourceProperty, new Binding("CartaoVirtual"));
            cardsView.SetValue(CoverFlowView.PositionShiftValueProperty, 65d);
            cardsView.SetValue(CardsView.ItemTemplateProperty, new DataTemplate(LoadDataTemplate));

            var cardsGrid = new Grid();
            cardsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cardsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cardsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cardsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });
            cardsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cardsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            cardsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            cardsGrid.Children.Add(cardsView);

            var cardsPancake = new PancakeView
            {
                CornerRadius = new CornerRadius(60),
                Content = cardsGrid
            };

            // QR code section
            var qrCodeLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            qrCodeLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowQRCode"));

            var qrCode = new QRCode
            {
                HeightRequest = 250,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 250
            };
            qrCode.SetBinding(QRCode.ContentProperty, new Binding("NumeroCartao"));
            qrCode.SetValue(QRCode.LevelProperty, ECCLevel.H);
            qrCode.SetValue(QRCode.ColorProperty, Color.Black);
            qrCodeLayout.Children.Add(qrCode);

            var mainLayout = new StackLayout
            {
                Padding = new Thickness(20),
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical
            };
            mainLayout.Children.Add(formLayout);
            mainLayout.Children.Add(cardsPancake);
            mainLayout.Children.Add(qrCodeLayout);

            var rootLayout = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand };
            rootLayout.Children.Add(eloLayout);
            rootLayout.Children.Add(mainLayout);

            Content = rootLayout;
        }

        /// <summary>
        /// Shrinks the button to 0.8 scale while pressed and restores 1 in the Normal state.
        /// </summary>
        private static void AddPressedStates(Button button)
        {
            var normalState = new VisualState { Name = "Normal" };
            normalState.Setters.Add(new Setter { Property = VisualElement.ScaleProperty, Value = 1d });
            var pressedState = new VisualState { Name = "Pressed" };
            pressedState.Setters.Add(new Setter { Property = VisualElement.ScaleProperty, Value = 0.8 });
            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(normalState);
            commonStates.States.Add(pressedState);
            VisualStateManager.GetVisualStateGroups(button).Add(commonStates);
        }

        /// <summary>  
        /// Invoked when the View is appearing on the screen.  
        /// </summary>  
        protected override async void OnAppearing()
        {
            //Set the Secure flag on Android to avoid screenshot of the Card  
            if (DeviceInfo.Platform == DevicePlatform.Android && Device.Idiom == TargetIdiom.Phone)
            {
                var platformSpecific = DependencyService.Get<ISecureScreen>();
                platformSpecific.SetSecure();
            }
            base.OnAppearing();
            // Together with OnDisappearing, this keeps the password field visible only while the
            // page is on screen.
            SenhaCartao.IsVisible = true;
        }

        /// <summary>  
        /// Invoked when the View is disappearing the screen.  
        /// </summary>  
        protected override void OnDisappearing()
        {
            //Added to avoid the page goes to black if the Secure Flag is set on  
            //Android  
            if (DeviceInfo.Platform == DevicePlatform.Android && Device.Idiom == TargetIdiom.Phone)
            {
                var platformSpecific = DependencyService.Get<ISecureScreen>();
                platformSpecific.ClearSecure();
            }
            base.OnDisappearing();
            SenhaCartao.IsVisible = false;
        }
    }
}
