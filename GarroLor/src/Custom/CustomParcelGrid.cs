/*
 * Renders a collection of Parcelamento items as a three-column table of installment count,
 * installment value and total, inside a vertically scrolling view that becomes this grid's only
 * child. Each assignment of ItemsSource clears the children and rebuilds the whole table. Rows are
 * shaded alternately, and the three cells in a row are built the same way, differing only in the
 * text field shown and the column.
 */
using GarroLor.Models;
using GarroLor.Resources;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace GarroLor.Custom
{
    public class CustomParcelGrid : Grid
    {
        /// <summary>
        /// The rebuild runs only when a different collection object is assigned. Although the type
        /// is ObservableCollection, no CollectionChanged handler is attached, so adding or removing
        /// items in the same instance leaves the table unchanged.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(propertyName: "ItemsSource", returnType: typeof(ObservableCollection<Parcelamento>), declaringType: typeof(CustomParcelGrid), defaultValue: null, propertyChanged: (bindable, oldValue, newValue) => ((CustomParcelGrid)bindable).OnItemsSourceChanged());

        public ObservableCollection<Parcelamento> ItemsSource
        {
            get => ((ObservableCollection<Parcelamento>)GetValue(ItemsSourceProperty));
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Each call clears the ScrollView of the previous call and, when a collection is set,
        /// appends a new one to Children.
        /// </summary>
        private void OnItemsSourceChanged()
        {
            // Clearing comes before the null check, so setting ItemsSource to null empties the
            // control rather than keeping the old table.
            Children.Clear();

            if (ItemsSource == null)
                return;

            Grid gridMaster = new Grid();
            // Star weights of 1:2:2 give the first column a fifth of the width and the other two
            // columns two fifths each; at 500 units wide that is 100, 200 and 200.
            ColumnDefinition colFirst = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
            ColumnDefinition colSecond = new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) };
            ColumnDefinition colThird = new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) };
            gridMaster.ColumnDefinitions.Add(colFirst);
            gridMaster.ColumnDefinitions.Add(colSecond);
            gridMaster.ColumnDefinitions.Add(colThird);

            // Rows Definition
            for (int i = 0; i < (ItemsSource.Count - 1); i++)
            {
                var rowDefinition = new RowDefinition();
                rowDefinition.Height = new GridLength(35);
                gridMaster.RowDefinitions.Add(rowDefinition);
            }

            int index = 0;
            string hexcolor = string.Empty;
            // A single ColorTypeConverter is reused for every cell; it parses color strings in the
            // same formats XAML accepts.
            var converter = new ColorTypeConverter();
            // An empty collection skips this loop, leaving an empty grid inside the scroll view.
            for (int i = 0; i < ItemsSource.Count; i++)
            {
                // Even rows get the first color and odd rows the white one, so row 0 is shaded,
                // row 1 white and row 2 shaded again.
                hexcolor = i % 2 == 0 ? "#f5f5f5" : "#ffffff";
                // index advances in step with i, so it always equals i here.
                Parcelamento itemToAdd = ItemsSource[index];

                #region QtdeParcelas

                // Item 1
                StackLayout layout1 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = ((Color)converter.ConvertFromInvariantString(hexcolor)),
                    Margin = 0,
                    Padding = new Thickness(5.0),
                    Children = {
                    new StackLayout{
                        // The inner layout centers the label in its cell and carries the same row
                        // color as the outer one, so the padding around the text is shaded too.
                        HorizontalOptions = LayoutOptions.CenterAndExpand ,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        BackgroundColor = ((Color)converter.ConvertFromInvariantString(hexcolor)),
                        Padding = new Thickness (5.0),
                        Children = {
                            new Label { Text = itemToAdd.QtdeParcelas, FontAttributes = FontAttributes.None, HorizontalTextAlignment = TextAlignment.Center }
                        }
                    }
                }
                };

                // Column and row come from the loop counter: the item at position i fills row i,
                // columns 0 to 2.
                gridMaster.Children.Add(layout1, 0, i);

                #endregion

                #region ValorParcela

                // Item 2
                StackLayout layout2 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = ((Color)converter.ConvertFromInvariantString(hexcolor)),
                    Margin = 0,
                    Padding = new Thickness(5.0),
                    Children = {
                        new StackLayout{
                            HorizontalOptions = LayoutOptions.CenterAndExpand ,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            BackgroundColor = ((Color)converter.ConvertFromInvariantString(hexcolor)),
                            Padding = new Thickness (5.0),
                            Children = {
                                new Label { Text = itemToAdd.ValorParcela, FontAttributes = FontAttributes.None, HorizontalTextAlignment = TextAlignment.Center }
                            }
                        }
                    }
                };

                gridMaster.Children.Add(layout2, 1, i);

                #endregion

                #region ValorTotalParcelado

                // Item 3
                StackLayout layout3 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = ((Color)converter.ConvertFromInvariantString(hexcolor)),
                    Margin = 0,
                    Padding = new Thickness(5.0),
                    Children = {
                    new StackLayout{
                        HorizontalOptions = LayoutOptions.CenterAndExpand ,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        BackgroundColor = ((Color)converter.ConvertFromInvariantString(hexcolor)),
                        Padding = new Thickness (5.0),
                        Children = {
                            new Label { Text = itemToAdd.ValorTotalParcelado, FontAttributes = FontAttributes.None, HorizontalTextAlignment = TextAlignment.Center }
                        }
                    }
                }
                };

                gridMaster.Children.Add(layout3, 2, i);

                #endregion

                index++;

            }

            // Only vertical scrolling is enabled, so a long list scrolls while the three columns
            // keep the control's width. The background comes from the shared page background color
            // parameter.
            ScrollView scrollview = new ScrollView
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalScrollBarVisibility = ScrollBarVisibility.Default,
                VerticalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = ((Color)converter.ConvertFromInvariantString(GarroLor.Resources.Resources.Parametros.ContentPageBackgroundColor)),
                Content = gridMaster,
            };

            Children.Add(scrollview);

        }


    }
}
