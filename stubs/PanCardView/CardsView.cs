// Stand-in for CardsView (assembly PanCardView, namespaces PanCardView and PanCardView.Controls), which NuGet does not
// serve here. Nothing is drawn: a CardsView shows, as its Content, the view built from ItemTemplate for the item at
// SelectedIndex (BindingContext = that item), rebuilt when the items, the template or the index change.
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace PanCardView
{
    public class CardsView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(CardsView), null, propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CardsView), null, propertyChanged: (b, o, n) => ((CardsView)b).ShowCurrent());
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CardsView), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CardsView)b).ShowCurrent());
        /// <summary>
        /// IsCyclical is only stored here. Nothing here moves SelectedIndex except code that sets
        /// it, so there is never a wrap from the last card to the first. In PanCardView a swipe
        /// changes SelectedIndex, and when IsCyclical is true a swipe past either end wraps around.
        /// </summary>
        public static readonly BindableProperty IsCyclicalProperty = BindableProperty.Create(nameof(IsCyclical), typeof(bool), typeof(CardsView), true);

        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public bool IsCyclical { get => (bool)GetValue(IsCyclicalProperty); set => SetValue(IsCyclicalProperty, value); }
        public object SelectedItem => ItemsSource != null && SelectedIndex >= 0 && SelectedIndex < ItemsSource.Count ? ItemsSource[SelectedIndex] : null;

        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (CardsView)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection) oldCollection.CollectionChanged -= view.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection) newCollection.CollectionChanged += view.OnCollectionChanged;
            view.ShowCurrent();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowCurrent();

        void ShowCurrent()
        {
            var item = SelectedItem;
            if (item == null || ItemTemplate == null) { Content = null; return; }
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            var view = (View)template.CreateContent();
            view.BindingContext = item;
            Content = view;
        }
    }

    public class CoverFlowView : CardsView
    {
        public static readonly BindableProperty PositionShiftValueProperty = BindableProperty.Create(nameof(PositionShiftValue), typeof(double), typeof(CoverFlowView), 0d);

        public double PositionShiftValue { get => (double)GetValue(PositionShiftValueProperty); set => SetValue(PositionShiftValueProperty, value); }
    }
}

namespace PanCardView.Controls
{
    public class CircleFrame : Frame
    {
        public CircleFrame()
        {
            HasShadow = false;
            Padding = 0;
        }
    }
}
