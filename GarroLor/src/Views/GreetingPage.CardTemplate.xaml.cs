/*
 * Builds in code the view for one card entry: a rounded PancakeView holding a grid of three rows
 * and two columns. A full-bleed image sits beneath labels for two limit texts, a masked card
 * number and the card name, plus a brand image. All of these bind to the binding context the
 * returned view receives. The card background and text colours bind to the shared Parametros
 * object, so they follow changes made there. FindConverter supplies the inverse-boolean converter,
 * checking page resources before application resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace GarroLor.Views
{
    public partial class GreetingPage : ContentPage
    {
        /// <summary>
        /// Each call returns a new, separate element tree. No binding context is set here, so the
        /// context-relative bindings resolve against whatever context the view inherits.
        /// </summary>
        private View CreateCardTemplate()
        {
            var parametros = GarroLor.Resources.Resources.Parametros;
            // The platform is checked once here and reused for the masked number's margin and font
            // size.
            bool isIos = Device.RuntimePlatform == Device.iOS;

            var card = new PancakeView
            {
                CornerRadius = new CornerRadius(15)
            };
            // Bindings with an explicit source, like this one, read from Parametros and ignore the
            // binding context.
            card.SetBinding(VisualElement.BackgroundColorProperty, new Binding("GreetingBackgroundColorDark", source: parametros));

            var grid = new Grid { RowSpacing = 0 };
            // Only the middle row is Star, so it takes all leftover height, while the first and
            // last rows size to their content.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var background = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The image spans all three rows and both columns. It is added first, so every later
            // child draws on top of it.
            Grid.SetRowSpan(background, 3);
            Grid.SetColumnSpan(background, 2);
            background.SetBinding(Image.SourceProperty, new Binding("cartaoBackground"));
            grid.Children.Add(background);

            var limiteTotal = new Label
            {
                Margin = new Thickness(15, 10, 0, 0),
                FontFamily = "PoppinsSemiBold",
                FontSize = 15,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(limiteTotal, 0);
            Grid.SetColumnSpan(limiteTotal, 2);
            // The limit labels show only while TemMensagem is false, because the converter inverts
            // the boolean.
            limiteTotal.SetBinding(VisualElement.IsVisibleProperty, new Binding("TemMensagem", converter: FindConverter("cvtInverseBoolean")));
            limiteTotal.SetBinding(Label.TextProperty, new Binding("LimiteTotal"));
            limiteTotal.SetBinding(Label.TextColorProperty, new Binding("GridHeaderTextColor", source: parametros));
            grid.Children.Add(limiteTotal);

            var limiteMes = new Label
            {
                Margin = new Thickness(15, 10, 10, 0),
                FontFamily = "PoppinsSemiBold",
                FontSize = 15
            };
            Grid.SetRow(limiteMes, 1);
            Grid.SetColumnSpan(limiteMes, 2);
            limiteMes.SetBinding(VisualElement.IsVisibleProperty, new Binding("TemMensagem", converter: FindConverter("cvtInverseBoolean")));
            limiteMes.SetBinding(Label.TextProperty, new Binding("LimiteMes"));
            limiteMes.SetBinding(Label.TextColorProperty, new Binding("GridHeaderTextColor", source: parametros));
            grid.Children.Add(limiteMes);

            // Row 1 holds both limiteMes and this label. End alignment pins the masked number to
            // the bottom of that row. On iOS it sits 38 units up with font size 18; elsewhere it
            // sits 34 units up with size 15.
            var cartaoMask = new Label
            {
                Margin = isIos ? new Thickness(15, 0, 0, 38) : new Thickness(15, 0, 0, 34),
                Padding = new Thickness(5),
                FontFamily = "PoppinsSemiBold",
                FontSize = isIos ? 18 : 15,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(cartaoMask, 1);
            Grid.SetColumnSpan(cartaoMask, 2);
            cartaoMask.SetBinding(Label.TextProperty, new Binding("cartaoMask"));
            cartaoMask.SetBinding(Label.TextColorProperty, new Binding("GridHeaderTextColor", source: parametros));
            grid.Children.Add(cartaoMask);

            var nomeCartao = new Label
            {
                Margin = new Thickness(9, 0, 0, 5),
                FontFamily = "PoppinsSemiBold",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(nomeCartao, 2);
            // The name spans both columns, so it shares row 2 with the brand image. That image is
            // added later and draws over the name's right end.
            Grid.SetColumnSpan(nomeCartao, 2);
            nomeCartao.SetBinding(Label.TextProperty, new Binding("nomeCartao"));
            nomeCartao.SetBinding(Label.TextColorProperty, new Binding("GridHeaderTextColor", source: parametros));
            grid.Children.Add(nomeCartao);

            var bandeira = new Image
            {
                Margin = new Thickness(0, 0, 10, 10),
                Aspect = Aspect.AspectFit,
                HeightRequest = 35,
                WidthRequest = 60
            };
            Grid.SetRow(bandeira, 2);
            // Column 1 is Auto, so its width comes from this image: a 60 WidthRequest plus a 10
            // right margin, about 70 units.
            Grid.SetColumn(bandeira, 1);
            bandeira.SetBinding(Image.SourceProperty, new Binding("cartaoBandeira"));
            grid.Children.Add(bandeira);

            card.Content = grid;
            return card;
        }

        private IValueConverter FindConverter(string key)
        {
            // If the key is not in the page dictionary, the application dictionary's indexer is
            // used. That indexer throws when the key is absent there too. Either cast throws if
            // the stored value is not an IValueConverter.
            if (Resources != null && Resources.TryGetValue(key, out var converter))
                return (IValueConverter)converter;
            return (IValueConverter)Application.Current.Resources[key];
        }
    }
}
