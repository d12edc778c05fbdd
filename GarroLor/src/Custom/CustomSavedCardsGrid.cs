/*
 * Shows a bound collection of Cartao cards as a scrollable three-column list: a radio button, the
 * internal name and the shortened number. A tap on a radio button goes to a destination chosen
 * from UsedPage and the card's Saved flag. Assigning a new ItemsSource runs OnItemsSourceChanged,
 * which builds a fresh ScrollView, StackLayout, RadioButtonGroupView and Grid tree with one row
 * per card. It then swaps that tree in for the current children. NavigationService and UsedPage
 * are read only when a button is clicked. Biometric checks go through the DigitalPrint created in
 * the constructor.
 */
using GarroLor.Classes;
using GarroLor.Database;
using GarroLor.Services;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;

using Prism.Services;
using Plugin.InputKit.Shared.Controls;
using Xamarin.Forms;
using RadioButton = Plugin.InputKit.Shared.Controls.RadioButton;
using static GarroLor.Resources.Resources;

namespace GarroLor.Custom
{
    public class CustomSavedCardsGrid : Grid, IDisposable
    {
        /// <summary>
        /// Used only when biometrics turn out to be unavailable, to reload the saved logins before
        /// going back to the card list.
        /// </summary>
        private readonly DataAccess _dataAccess = new DataAccess();
        /// <summary>
        /// Built from the dialog service passed to the constructor; used at click time to check
        /// biometric availability and run the biometric login.
        /// </summary>
        private DigitalPrint _digitalPrint;

        /// <summary>
        /// Assigning a different collection rebuilds the grid through OnItemsSourceChanged. Adding
        /// or removing items in the same collection does not fire this callback, because only the
        /// property value is observed.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
        BindableProperty.Create(nameof(ItemsSource), typeof(ObservableCollection<Models.Cartao>), typeof(CustomDueGrid), null, BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) => ((CustomSavedCardsGrid)bindable).OnItemsSourceChanged());
        /// <summary>
        /// Read inside each click command and passed to the Commom navigation helpers, so it only
        /// needs to be set before the first tap.
        /// </summary>
        public static readonly BindableProperty NavigationServiceProperty =
            BindableProperty.Create(nameof(NavigationService), typeof(INavigationService), typeof(CustomSavedCardsGrid), null, BindingMode.OneWay);
        /// <summary>
        /// Picks the click behaviour. "savedcardsloginpage" routes to the login flows,
        /// "savedcardslistpage" routes to card editing, and any other value makes a click do
        /// nothing.
        /// </summary>
        public static readonly BindableProperty UsedPageProperty =
            BindableProperty.Create(nameof(UsedPage), typeof(string), typeof(CustomSavedCardsGrid), null, BindingMode.OneWay);


        public ObservableCollection<Models.Cartao> ItemsSource
        {
            get => (ObservableCollection<Models.Cartao>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public INavigationService NavigationService
        {
            get => (INavigationService)GetValue(NavigationServiceProperty);
            set => SetValue(NavigationServiceProperty, value);
        }
        
        public string UsedPage
        {
            get => (string)GetValue(UsedPageProperty);
            set => SetValue(UsedPageProperty, value);
        }

        protected INavigationService _navigationService { get; private set; }
        /// <summary>
        /// Parameterless constructor for XAML; it passes null on as the dialog service for
        /// DigitalPrint.
        /// </summary>
        public CustomSavedCardsGrid() : this(null)
        {
        }

        /// <summary>
        /// The only resource that Dispose releases.
        /// </summary>
        protected AppServices _services = new AppServices();

        public CustomSavedCardsGrid(IPageDialogService dialogService)
        {
            _digitalPrint = new DigitalPrint(dialogService);
        }

        /// <summary>
        /// Rebuilds the whole layout each time. A null collection returns before Children.Clear, so
        /// the previous rows stay on screen.
        /// </summary>
        private void OnItemsSourceChanged()
        {
            if (ItemsSource == null)
                return;

            string color = string.Empty;

            StackLayout stackLayout = new StackLayout();

            RadioButtonGroupView radioButtonGroupView = new RadioButtonGroupView();

            Grid grid = new Grid();

            // Star widths of 1:3:1 give the name column three fifths of the width; at 500 units
            // wide the columns are 100, 300 and 100.
            ColumnDefinition columnDef1 = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) };
            ColumnDefinition columnDef2 = new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) };
            ColumnDefinition columnDef3 = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) };

            grid.ColumnDefinitions.Add(columnDef1);
            grid.ColumnDefinitions.Add(columnDef2);
            grid.ColumnDefinitions.Add(columnDef3);

            // Adds one equal-star row per card, so the rows share the grid's height evenly.
            for (int i = 0; i < ItemsSource.Count; i++)
            {
                RowDefinition rowDefinition = new RowDefinition();
                rowDefinition.Height = new GridLength(1, GridUnitType.Star);
                grid.RowDefinitions.Add(rowDefinition);
            }

            // aux goes up once per pass together with i, so ItemsSource[aux] is always the i-th
            // card.
            int aux = 0;
            color = string.Empty;
            ColorTypeConverter converter = new ColorTypeConverter();

            for (int i = 0; i < ItemsSource.Count; i++)
            {
                // Even rows (0, 2, ...) get #f5f5f5 and odd rows get white. Every stack in the row
                // uses the same color, so each row reads as one band.
                color = ((i % 2 == 0) ? "#f5f5f5" : "#ffffff");

                // Declared inside the loop, so each click command captures its own card and not
                // the last one.
                var card = ItemsSource[aux];

                StackLayout sl2 = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = ((Color)converter.ConvertFromInvariantString(color)),
                    HeightRequest = 45
                };

                StackLayout sl3 = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = ((Color)converter.ConvertFromInvariantString(color)),
                    HeightRequest = 45
                };

                RadioButton radioButton = new RadioButton()
                {
                    TextColor = Color.FromHex(Parametros.EntryTextColor),
                    Color = Color.FromHex(Parametros.EntryTextColor),
                    TextFontSize = 16,
                    ClickCommand = new Command(() =>
                    {
                        // On the login page, a Saved card goes to the greeting or biometric flow,
                        // and an unsaved card goes to the full login page.
                        if (UsedPage == "savedcardsloginpage")
                        {
                            if (card.Saved)
                            {
                                //if not using biometrics yet
                                if (!Xamarin.Essentials.Preferences.Get("Biometria", false))
                                {
                                    // The "Biometria" preference is false or missing, so
                                    // biometrics are skipped and the greeting page opens for this
                                    // card.
                                    Commom.GoToGreetingPage(NavigationService, card);
                                }
                                //if using biometrics
                                else
                                {
                                    // Passed to the availability check. The check's Task is read
                                    // with .Result, so the click handler waits until it completes.
                                    string messageOfBiometricsAvailability = "Para utilizar o recurso de Autenticação Biométrica no aplicativo, é preciso que você autorize/habilite o mesmo no seu aparelho.\n\nSua Autenticação Biométrica foi desligada.\n\nSeu acesso agora será feito sem o uso da Autenticação Biométrica.";
                                    //if biometrics is available
                                    if (_digitalPrint.VerificarDisponibilidadeBiometria(messageOfBiometricsAvailability).Result)
                                    {
                                        //redirects for biometrics register
                                        _digitalPrint.TratarLoginBiometrico(NavigationService, card);
                                    }
                                    //if biometrics is not available, redirects to simple login
                                    else
                                    {
                                        // Biometrics unavailable: the saved logins are read again
                                        // from the database, and the user returns to the card
                                        // list.
                                        var savedLogins = _dataAccess.GetSavedLoginsList();
                                        Commom.GoToListCards(NavigationService, savedLogins, false);
                                    }
                                }
                            }
                            else
                            {
                                // Card not marked Saved, so a full login for this card is
                                // required.
                                Commom.GoToLoginPage(NavigationService, card);
                            }
                        }
                        else if (UsedPage == "savedcardslistpage")
                        {
                            // On the list page a click always opens the edit page for the card,
                            // whatever its Saved state.
                            Commom.GoToEditionCards(NavigationService, card);
                        }

                    })
                };

                sl3.Children.Add(radioButton);
                sl2.Children.Add(sl3);

                // Column 0 of row i holds the radio button, column 1 the name and column 2 the
                // shortened number. Each cell is a vertical stack around a horizontal stack, 45
                // units high, which centres its content.
                grid.Children.Add(sl2, 0, i);

                StackLayout sl4 = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = ((Color)converter.ConvertFromInvariantString(color)),
                    HeightRequest = 45
                };

                StackLayout sl5 = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = ((Color)converter.ConvertFromInvariantString(color)),
                    HeightRequest = 45
                };

                Label nome = new Label()
                {
                    Text = card.NomeInterno,
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.None,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Center
                };
                sl5.Children.Add(nome);

                sl4.Children.Add(sl5);

                grid.Children.Add(sl4, 1, i);

                StackLayout sl6 = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = ((Color)converter.ConvertFromInvariantString(color)),
                    HeightRequest = 45
                };

                StackLayout sl7 = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = ((Color)converter.ConvertFromInvariantString(color)),
                    HeightRequest = 45
                };

                Label numeroReduzido = new Label()
                {
                    Text = card.NumeroReduzido,
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.None,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Center
                };
                sl7.Children.Add(numeroReduzido);

                sl6.Children.Add(sl7);

                grid.Children.Add(sl6, 2, i);

                aux++;
            }

            // Only vertical scrolling is allowed. The background uses the configured page color,
            // so space below the rows matches the page.
            ScrollView scrollView = new ScrollView()
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalScrollBarVisibility = ScrollBarVisibility.Default,
                VerticalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = ((Color)converter.ConvertFromInvariantString(Parametros.ContentPageBackgroundColor)),
            };


            radioButtonGroupView.Children.Add(grid);
            stackLayout.Children.Add(radioButtonGroupView);
            scrollView.Content = stackLayout;


            // Clearing first makes each rebuild replace the previous scroll view instead of adding
            // a second one.
            Children.Clear();
            Children.Add(scrollView);
        }

        /// <summary>
        /// Releases only the AppServices instance; the DataAccess and DigitalPrint fields are not
        /// disposed here.
        /// </summary>
        public void Dispose()
        {
            _services.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
