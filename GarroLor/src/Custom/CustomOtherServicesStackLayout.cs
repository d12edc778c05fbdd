/*
 * Builds a two-column grid of service tiles from a list of pipe-delimited strings and makes it
 * this layout's only child. Assigning ItemsSource triggers the rebuild. The color properties are
 * read at that moment, so they must already hold hex strings, while NavigationService is read only
 * when a tile's button is tapped. Each string supplies a font family, a glyph, the button text and
 * a target. On tap, the target decides whether to open the browser, call Commom.GoToOtherServices,
 * or run Prism navigation that passes the whole list along.
 */
using GarroLor.Classes;
using GarroLor.Models;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace GarroLor.Custom
{
    public class CustomOtherServicesStackLayout : StackLayout
    {
        /// <summary>
        /// Only this property has a change callback. Assigning a different list rebuilds the tiles,
        /// but adding to or removing from the same List instance raises nothing and leaves the
        /// display as it was.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(propertyName: "ItemsSource", returnType: typeof(List<string>), declaringType: typeof(CustomOtherServicesStackLayout), defaultValue: null, propertyChanged: (bindable, oldValue, newValue) => ((CustomOtherServicesStackLayout)bindable).OnItemsSourceChanged());
        public static readonly BindableProperty ItemDataTemplateProperty = BindableProperty.Create(propertyName: "ItemDataTemplate", returnType: typeof(DataTemplate), declaringType: typeof(CustomOtherServicesStackLayout), defaultValue: null);
        public static readonly BindableProperty NavigationServiceProperty = BindableProperty.Create(propertyName: "NavigationService", returnType: typeof(INavigationService), declaringType: typeof(CustomOtherServicesStackLayout), defaultValue: null);
        /// <summary>
        /// The three color properties hold hex strings that are handed to Color.FromHex during a
        /// rebuild; changing them afterwards does not restyle tiles already built.
        /// </summary>
        public static readonly BindableProperty ItemTextColorProperty = BindableProperty.Create(propertyName: "ItemTextColor", returnType: typeof(string), declaringType: typeof(CustomOtherServicesStackLayout), defaultValue: null);
        public static readonly BindableProperty ItemBackgroundColorProperty = BindableProperty.Create(propertyName: "ItemBackgroundColor", returnType: typeof(string), declaringType: typeof(CustomOtherServicesStackLayout), defaultValue: null);
        /// <summary>
        /// Used instead of ItemBackgroundColor for tiles whose target matches
        /// Acesso.Cliente.UrlExterna.Link, ignoring case.
        /// </summary>
        public static readonly BindableProperty UrlExternalItemBackgroundColorProperty = BindableProperty.Create(propertyName: "UrlExternalItemBackgroundColor", returnType: typeof(string), declaringType: typeof(CustomOtherServicesStackLayout), defaultValue: null);

        public List<string> ItemsSource
        {
            get => ((List<string>)GetValue(ItemsSourceProperty));
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Read inside each button command when it runs, not when the tiles are built, so it can be
        /// set after ItemsSource as long as it is set before the first tap.
        /// </summary>
        public INavigationService NavigationService
        {
            get => ((INavigationService)GetValue(NavigationServiceProperty));
            set => SetValue(NavigationServiceProperty, value);
        }

        public DataTemplate ItemDataTemplate
        {
            get => ((DataTemplate)GetValue(ItemDataTemplateProperty));
            set => SetValue(ItemDataTemplateProperty, value);
        }

        public string ItemTextColor
        {
            get => ((string)GetValue(ItemTextColorProperty));
            set => SetValue(ItemTextColorProperty, value);
        }

        public string ItemBackgroundColor
        {
            get => ((string)GetValue(ItemBackgroundColorProperty));
            set => SetValue(ItemBackgroundColorProperty, value);
        }

        public string UrlExternalItemBackgroundColor
        {
            get => ((string)GetValue(UrlExternalItemBackgroundColorProperty));
            set => SetValue(UrlExternalItemBackgroundColorProperty, value);
        }

        public CustomOtherServicesStackLayout()
        {
            ItemDataTemplate = new DataTemplate();
        }

        /// <summary>
        /// Each call replaces the previous grid in Children with a fresh one, so only one set of
        /// tiles is shown.
        /// </summary>
        private void OnItemsSourceChanged()
        {
            // A null list returns before Children.Clear, so whatever tiles were built last stay on
            // screen.
            if (ItemsSource == null)
                return;

            Grid gridMaster = new Grid();
            // Equal star weights split the available width into two halves.
            ColumnDefinition colFirst = new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) };
            ColumnDefinition colSecond = new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) };
            gridMaster.ColumnDefinitions.Add(colFirst);
            gridMaster.ColumnDefinitions.Add(colSecond);

            int rowCount = 0;
            // The row count is the item count divided by two, rounded up: 5 items give 5 / 2 = 2
            // plus 5 % 2 = 1, so 3 rows; 4 items give 2 rows; 0 items give no rows and an empty
            // grid.
            if (ItemsSource.Count % 2 == 0)
                rowCount = ItemsSource.Count / 2;
            else
                rowCount = ItemsSource.Count / 2 + ItemsSource.Count % 2;

            for (int i = 0; i < rowCount; i++)
            {
                var rowDefinition = new RowDefinition();
                // A fixed height of 100 matches the frame's HeightRequest, so each tile fills its
                // row.
                rowDefinition.Height = new GridLength(100);
                gridMaster.RowDefinitions.Add(rowDefinition);
            }

            int index = 0;
            for (int row = 0; row < rowCount; row++)
            {
                for (int column = 0; column < 2; column++)
                {
                    // Only reached on the last row of an odd count: with 5 items, row 2 places
                    // index 4 in column 0 and then stops before column 1.
                    if (index >= ItemsSource.Count)
                        break;

                    string item = ItemsSource[index];
                    // Each entry must split into at least four fields, because indexes 0 to 3 are
                    // read below; a string with fewer '|' separators throws
                    // IndexOutOfRangeException. Field 3 is the target used for both the color
                    // choice and the tap action.
                    string[] serviceInfo = item.Split('|');

                    StackLayout itemLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center
                    };

                    Color backgroundColor = !serviceInfo[3].Equals(Acesso.Cliente.UrlExterna.Link, StringComparison.OrdinalIgnoreCase)
                        ? Color.FromHex(ItemBackgroundColor)
                        : Color.FromHex(UrlExternalItemBackgroundColor);

                    Frame frame = new Frame
                    {
                        CornerRadius = 5,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.End,
                        BorderColor = Color.White,
                        HasShadow = true,
                        Margin = new Thickness(2),
                        Padding = new Thickness(5),
                        WidthRequest = 180,
                        HeightRequest = 100,
                        BackgroundColor = backgroundColor
                    };

                    StackLayout contentLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.End
                    };

                    StackLayout iconLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Start,
                        HeightRequest = 20,
                        WidthRequest = 20,
                        Padding = new Thickness(0),
                        Margin = new Thickness(6, 0)
                    };

                    StackLayout buttonLayout = null;
                    // On Android the button row has no padding and a margin of -6; on other
                    // platforms it has a padding of 5 and no margin.
                    if (Device.RuntimePlatform == "Android")
                    {
                        buttonLayout = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Padding = new Thickness(0),
                            Margin = new Thickness(-6)
                        };
                    }
                    else
                    {
                        buttonLayout = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Padding = new Thickness(5)
                        };
                    }

                    // Fields 0 and 1 select the icon font and glyph, while the icon color comes
                    // from the shared resource parameters rather than from this control's
                    // properties.
                    Image icon = new Image
                    {
                        Source = new FontImageSource
                        {
                            FontFamily = serviceInfo[0],
                            Glyph = serviceInfo[1],
                            Color = Color.FromHex(GarroLor.Resources.Resources.Parametros.OtherServicesIconColor)
                        },
                        Aspect = Aspect.AspectFit,
                        WidthRequest = 60,
                        HeightRequest = 60
                    };

                    Button button = new Button
                    {
                        Text = serviceInfo[2],
                        TextColor = Color.FromHex(ItemTextColor),
                        BackgroundColor = Color.Transparent,
                        HeightRequest = 40,
                        Command = new Command(() =>
                        {
                            // The whole ItemsSource list travels under this key, but only the
                            // final NavigateAsync call receives it.
                            NavigationParameters parameters = new NavigationParameters();
                            parameters.Add("outros_servicos", ItemsSource);

                            // An exact, case-sensitive match with the external link value opens
                            // that same string as the URL in the system-preferred browser and
                            // skips page navigation.
                            if (serviceInfo[3] == Acesso.Cliente.UrlExterna.Link)
                            {
                                Xamarin.Essentials.Browser.OpenAsync(serviceInfo[3], Xamarin.Essentials.BrowserLaunchMode.SystemPreferred);
                                return;
                            }

                            // These three page names go through Commom.GoToOtherServices with only
                            // the navigation service and the name; the parameters built above are
                            // not passed.
                            if (serviceInfo[3] == "CardPage" || serviceInfo[3] == "OtherServicesPurchaseAuthorizationPage" || serviceInfo[3] == "OtherServicesPayQrCodePage")
                            {
                                Commom.GoToOtherServices(NavigationService, serviceInfo[3]);
                                return;
                            }

                            // Any other target is passed to Prism as a navigation name or path,
                            // together with the list parameter.
                            NavigationService.NavigateAsync(serviceInfo[3], parameters);
                        })
                    };

                    buttonLayout.Children.Add(button);
                    iconLayout.Children.Add(icon);
                    contentLayout.Children.Add(iconLayout);
                    contentLayout.Children.Add(buttonLayout);
                    frame.Content = contentLayout;
                    itemLayout.Children.Add(frame);

                    // Tiles fill left to right, then top to bottom: index 0 goes to column 0, row
                    // 0; index 1 to column 1, row 0; index 2 to column 0, row 1.
                    gridMaster.Children.Add(frame, column, row);

                    index++;
                }
            }

            // The grid is wrapped in a centered vertical StackLayout with a margin of 10, and that
            // wrapper replaces all previous children.
            StackLayout layoutMaster = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10)
            };

            layoutMaster.Children.Add(gridMaster);
            Children.Clear();
            Children.Add(layoutMaster);
        }
    }
}
