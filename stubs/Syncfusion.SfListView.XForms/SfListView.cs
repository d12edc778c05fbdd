// Stand-in for Syncfusion's SfListView (assembly Syncfusion.SfListView.XForms, namespaces Syncfusion.ListView.XForms,
// Syncfusion.DataSource, Syncfusion.DataSource.Extensions), which NuGet does not serve here. Nothing is drawn: the
// list builds one child view per item from ItemTemplate (BindingContext = the item), rebuilt whenever ItemsSource or
// its collection changes, so the templates' bindings run; TapItem does what a tap on an item does.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum AutoFitMode { None, Height, DynamicHeight }
    public enum SelectionMode { None, Single, SingleDeselect, Multiple }

    public class ItemTappedEventArgs : System.EventArgs
    {
        public object ItemData { get; internal set; }
    }

    public class SfListView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null, propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null, propertyChanged: (b, o, n) => ((SfListView)b).Rebuild());
        /// <summary>
        /// ItemSize, ItemSpacing and AutoFitMode are only stored. Nothing here measures or lays out
        /// by them, unlike the library.
        /// </summary>
        public static readonly BindableProperty ItemSizeProperty = BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfListView), 40d);
        public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(nameof(ItemSpacing), typeof(Thickness), typeof(SfListView), default(Thickness));
        public static readonly BindableProperty AutoFitModeProperty = BindableProperty.Create(nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.None);
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single);
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(SfListView));

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
        public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public ICommand TapCommand { get => (ICommand)GetValue(TapCommandProperty); set => SetValue(TapCommandProperty, value); }
        public global::Syncfusion.DataSource.DataSource DataSource { get; } = new global::Syncfusion.DataSource.DataSource();

        /// <summary>What a tap on the item's view does: runs TapCommand with the item in ItemTappedEventArgs.ItemData.</summary>
        public void TapItem(object item)
        {
            var args = new ItemTappedEventArgs { ItemData = item };
            // A tap here only runs the command and never selects the item, whatever SelectionMode
            // says, unlike the library.
            if (TapCommand?.CanExecute(args) == true)
                TapCommand.Execute(args);
        }

        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var listView = (SfListView)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection) oldCollection.CollectionChanged -= listView.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection) newCollection.CollectionChanged += listView.OnCollectionChanged;
            listView.Rebuild();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        void Rebuild()
        {
            Children.Clear();
            DataSource.DisplayItems.Clear();
            if (ItemsSource != null)
                DataSource.DisplayItems.AddRange(ItemsSource.Cast<object>());
            if (ItemTemplate == null)
                return;
            foreach (var item in DataSource.DisplayItems)
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var content = template.CreateContent();
                var view = content is ViewCell cell ? cell.View : (View)content;
                view.BindingContext = item;
                Children.Add(view);
            }
        }
    }
}

namespace Syncfusion.DataSource
{
    public class DataSource
    {
        public DisplayItems DisplayItems { get; } = new DisplayItems();
    }

    /// <summary>The items in the order the list shows them.</summary>
    public class DisplayItems : System.Collections.Generic.List<object> { }
}

namespace Syncfusion.DataSource.Extensions
{
    // The app only names this namespace in a using line; a namespace needs a type to exist.
    public static class FunctionalExtensions { }
}
