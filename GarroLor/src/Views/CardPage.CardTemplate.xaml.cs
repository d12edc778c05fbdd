/*
 * Builds in code the view for one card item: a three-row, two-column Grid wrapped in a rounded
 * PancakeView, returned as an object. Each child binds by name to a property of the item's
 * BindingContext: the background image, two limit labels, the number, the name and the brand
 * image. Text colours and the card background instead bind to the shared Parametros object, so a
 * change there reaches every card built here. Children are added in paint order, so the background
 * image goes first and everything after it draws on top.
 */
using GarroLor.Custom;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    public partial class CardPage : ContentPage, INavigationAware, INavigatedAware
    {
        /// <summary>
        /// Each call builds a fresh tree whose item bindings have no source, so they resolve
        /// against whatever BindingContext the returned view later receives.
        /// </summary>
        private object LoadDataTemplate()
        {


            // The rows are an auto-sized header, a star row that takes all remaining height, and
            // an auto-sized footer. The columns are a star text column and an auto column for the
            // brand image.
            Grid grid = new Grid()
            {
                RowSpacing = 0,
                RowDefinitions =
                    {
                        new RowDefinition{ Height = new GridLength(0,GridUnitType.Auto)},
                        new RowDefinition{ Height = new GridLength(1,GridUnitType.Star)},
                        new RowDefinition{ Height = new GridLength(0,GridUnitType.Auto)}
                    },
                ColumnDefinitions =
                    {
                        new ColumnDefinition{ Width = new GridLength(1,GridUnitType.Star)},
                        new ColumnDefinition{ Width = new GridLength(0,GridUnitType.Auto)}
                    }
            };


            //fundo da image
            {
                Image cartaoBackgorund = new Image()
                {
                    Aspect = Aspect.AspectFill,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Spanning all 3 rows and both columns makes the image cover the whole card behind
                // the later children.
                Grid.SetRowSpan(cartaoBackgorund, 3);
                Grid.SetColumnSpan(cartaoBackgorund, 2);

                cartaoBackgorund.SetBinding(Image.SourceProperty, "cartaoBackground");

                grid.Children.Add(cartaoBackgorund);
            }


            //LimiteTotal
            {
                Label LimiteTotal = new Label
                {
                    Margin = new Thickness(15, 10, 0, 0),
                    FontFamily = "PoppinsSemiBold",
                    FontSize = 15d,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(LimiteTotal, 0);
                Grid.SetColumnSpan(LimiteTotal, 2);

                LimiteTotal.SetBinding(Label.TextProperty, "LimiteTotal");
                // The colour's source is Parametros, not the card item, so every card shares the
                // header text colour.
                LimiteTotal.SetBinding(Label.TextColorProperty, new Binding("GridHeaderTextColor", source: GarroLor.Resources.Resources.Parametros));

                grid.Children.Add(LimiteTotal);

                //LimiteMes
                {
                    Label LimiteMes = new Label()
                    {
                        Margin = new Thickness(15, 10, 10, 0),
                        FontFamily = "PoppinsSemiBold",
                        FontSize = 15d,
                    };
                    // This label shares the star row with the card number. It has no
                    // VerticalOptions and the number is end-aligned, so this one sits at the top
                    // of that row and the number at the bottom.
                    Grid.SetRow(LimiteMes, 1);
                    Grid.SetColumnSpan(LimiteMes, 2);

                    LimiteMes.SetBinding(Label.TextProperty, "LimiteMes");
                    LimiteMes.SetBinding(Label.TextColorProperty, new Binding("GridHeaderTextColor", source: GarroLor.Resources.Resources.Parametros));

                    grid.Children.Add(LimiteMes);
                }
            }

            //Numero do cartao
            {
                Label numeroCartao = new Label()
                {
                    Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(15, 0, 0, 38) : new Thickness(15, 0, 0, 34),
                    Padding = new Thickness(5),
                    FontFamily = "PoppinsSemiBold",
                    FontSize = 18d,
                    VerticalOptions = LayoutOptions.End,
                };
                Grid.SetRow(numeroCartao, 1);
                Grid.SetColumnSpan(numeroCartao, 2);

                numeroCartao.SetBinding(Label.TextProperty, "numeroCartao");
                numeroCartao.SetBinding(Label.TextColorProperty, new Binding("GridHeaderTextColor", source: GarroLor.Resources.Resources.Parametros));

                grid.Children.Add(numeroCartao);
            }

            //Nome do cartao
            {
                Label nomeCartao = new Label()
                {
                    Margin = new Thickness(15, 0, 0, 5),
                    FontFamily = "PoppinsSemiBold",
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetRow(nomeCartao, 2);
                Grid.SetColumnSpan(nomeCartao, 2);

                nomeCartao.SetBinding(Label.TextProperty, "nomeCartao");
                nomeCartao.SetBinding(Label.TextColorProperty, new Binding("GridHeaderTextColor", source: GarroLor.Resources.Resources.Parametros));

                grid.Children.Add(nomeCartao);
            }

            // The request is fixed at 60 by 28 with AspectFit, so any logo is scaled to fit inside
            // that box without cropping, and the 10 right and bottom margins keep it off the
            // card's corner.
            Image cartaoBandeirImage = new Image()
            {
                Margin = new Thickness(0, 0, 10, 10),
                Aspect = Aspect.AspectFit,
                HeightRequest = 28d,
                WidthRequest = 60d,
            };
            Grid.SetRow(cartaoBandeirImage, 2);
            Grid.SetColumn(cartaoBandeirImage, 1);

            cartaoBandeirImage.SetBinding(Image.SourceProperty, "cartaoBandeira");

            grid.Children.Add(cartaoBandeirImage);

            // The card is requested at 300 by 180 with 15 corner radius. The 45 bottom margin
            // leaves extra space below each card.
            Xamarin.Forms.PancakeView.PancakeView cardViewbody = new Xamarin.Forms.PancakeView.PancakeView()
            {
                Margin = new Thickness(10, 10, 10, 45),
                WidthRequest = 300d,
                CornerRadius = 15,
                HeightRequest = 180d,
                Content = grid,
            };

            // The background colour shows only where the background image leaves the card
            // uncovered, for example while the image's bound source is null.
            cardViewbody.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ButtonBackgroundColor", source: GarroLor.Resources.Resources.Parametros));

            return cardViewbody;
        }
    }
}
