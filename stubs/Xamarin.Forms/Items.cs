// Stand-in for Xamarin.Forms (the UI framework and its renderer, not rebuilt): templates, item views (ListView, CollectionView, CarouselView), cells, tables and bindable layouts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class ElementTemplate : Internals.IDataTemplate
    {
        Func<object> loadTemplate;
        readonly List<(BindableProperty p, object v, bool binding)> values = new List<(BindableProperty, object, bool)>();
        internal ElementTemplate() { }
        internal ElementTemplate(Func<object> loadTemplate) { this.loadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate)); }
        internal ElementTemplate(Type type) : this(() => Activator.CreateInstance(type)) { }
        internal Func<object> LoadTemplate => loadTemplate;
        Func<object> Internals.IDataTemplate.LoadTemplate { get => loadTemplate; set => loadTemplate = value; }

        public object CreateContent()
        {
            if (this is DataTemplateSelector) throw new InvalidOperationException("Cannot call CreateContent directly on a DataTemplateSelector");
            var content = loadTemplate?.Invoke();
            if (content is BindableObject b)
                foreach (var (p, v, binding) in values) { if (binding) b.SetBinding(p, (BindingBase)v); else b.SetValue(p, v); }
            return content;
        }

        public void SetBinding(BindableProperty property, BindingBase binding) => values.Add((property, binding, true));
        public void SetValue(BindableProperty property, object value) => values.Add((property, value, false));
    }

    public class DataTemplate : ElementTemplate
    {
        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate) { }
        public DataTemplate(Type type) : base(type) { }
        /// <summary>
        /// This stub never reads these two dictionaries: CreateContent applies only what was passed
        /// to SetBinding and SetValue. In Xamarin.Forms, bindings and values held by a DataTemplate
        /// are applied to every content it creates.
        /// </summary>
        public IDictionary<BindableProperty, BindingBase> Bindings { get; } = new Dictionary<BindableProperty, BindingBase>();
        public IDictionary<BindableProperty, object> Values { get; } = new Dictionary<BindableProperty, object>();

        /// <summary>The template for an item (a selector picks one), its content made with the item as binding context.</summary>
        internal static Element Materialize(DataTemplate template, object item, BindableObject container)
        {
            if (template is DataTemplateSelector sel) template = sel.SelectTemplate(item, container);
            if (template == null) return null;
            var content = template.CreateContent() as Element;
            if (content != null) content.BindingContext = item;
            return content;
        }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            var t = OnSelectTemplate(item, container);
            if (t is DataTemplateSelector) throw new NotSupportedException("DataTemplateSelector.OnSelectTemplate must not return another DataTemplateSelector");
            return t;
        }
        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public class ControlTemplate : ElementTemplate
    {
        public ControlTemplate() { }
        public ControlTemplate(Func<object> createTemplate) : base(createTemplate) { }
        public ControlTemplate(Type type) : base(type) { }
    }

    public class ContentPresenter : Layout
    {
        public static readonly BindableProperty ContentProperty = BP.Create<ContentPresenter, View>(nameof(Content), changed: (b, o, n) =>
        { ((Element)b).RemoveLogicalChild((Element)o); ((Element)b).AddLogicalChild((Element)n); });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    /// <summary>The views made from an item template, one per item, kept while the item stays in the source.</summary>
    internal sealed class ItemViewCache
    {
        readonly Element owner;
        readonly Dictionary<object, Element> views = new Dictionary<object, Element>();
        public ItemViewCache(Element owner) { this.owner = owner; }

        /// <summary>The view for an item; <paramref name="context"/>, when given, binds it instead of the key (a group header binds to its group).</summary>
        public Element Get(object item, DataTemplate template, object context = null)
        {
            var key = item ?? this;
            lock (views)
            {
                if (views.TryGetValue(key, out var v)) return v;
                v = DataTemplate.Materialize(template, context ?? item, owner);
                views[key] = v;
                if (v != null) owner.AddLogicalChild(v);
                return v;
            }
        }

        public void Clear()
        {
            List<Element> old;
            lock (views) { old = views.Values.Where(v => v != null).ToList(); views.Clear(); }
            foreach (var v in old) owner.RemoveLogicalChild(v);
        }
    }

    /// <summary>An item in an item view: the group it is in (if grouped), the item, its shown view.</summary>
    public sealed class ShownItem
    {
        public object Group, Item;
        public Element View;
        public bool IsGroupHeader;
    }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BP.Create<ItemsView, IEnumerable>(nameof(ItemsSource), changed: (b, o, n) => ((ItemsView)b).SourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BP.Create<ItemsView, DataTemplate>(nameof(ItemTemplate), changed: (b, o, n) => ((ItemsView)b).Cache.Clear());
        public static readonly BindableProperty EmptyViewProperty = BP.Create<ItemsView, object>(nameof(EmptyView));
        public static readonly BindableProperty EmptyViewTemplateProperty = BP.Create<ItemsView, DataTemplate>(nameof(EmptyViewTemplate));
        public static readonly BindableProperty RemainingItemsThresholdProperty = BP.Create<ItemsView, int>(nameof(RemainingItemsThreshold), -1);
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandProperty = BP.Create<ItemsView, ICommand>(nameof(RemainingItemsThresholdReachedCommand));
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandParameterProperty = BP.Create<ItemsView, object>(nameof(RemainingItemsThresholdReachedCommandParameter));

        internal readonly ItemViewCache Cache;
        protected ItemsView() { Cache = new ItemViewCache(this); }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
        public DataTemplate EmptyViewTemplate { get => (DataTemplate)GetValue(EmptyViewTemplateProperty); set => SetValue(EmptyViewTemplateProperty, value); }
        public int RemainingItemsThreshold { get => (int)GetValue(RemainingItemsThresholdProperty); set => SetValue(RemainingItemsThresholdProperty, value); }
        public ICommand RemainingItemsThresholdReachedCommand { get => (ICommand)GetValue(RemainingItemsThresholdReachedCommandProperty); set => SetValue(RemainingItemsThresholdReachedCommandProperty, value); }
        public object RemainingItemsThresholdReachedCommandParameter { get => GetValue(RemainingItemsThresholdReachedCommandParameterProperty); set => SetValue(RemainingItemsThresholdReachedCommandParameterProperty, value); }
        public ItemSizingStrategy ItemSizingStrategy { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        public ItemsUpdatingScrollMode ItemsUpdatingScrollMode { get; set; }
        public event EventHandler RemainingItemsThresholdReached;
        public event EventHandler<ItemsViewScrolledEventArgs> Scrolled;
        public event EventHandler<ScrollToRequestEventArgs> ScrollToRequested;

        internal virtual bool Grouped => false;
        internal virtual DataTemplate GroupHeaderTemplate_ => null;

        void SourceChanged(IEnumerable o, IEnumerable n)
        {
            if (o is INotifyCollectionChanged oc) oc.CollectionChanged -= OnCollectionChanged;
            if (n is INotifyCollectionChanged nc) nc.CollectionChanged += OnCollectionChanged;
            Cache.Clear();
            if (this is CarouselView cv && cv.CurrentItem == null && n?.Cast<object>().FirstOrDefault() is object first) cv.CurrentItem = first; // shows its first item, as Xamarin.Forms does
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) { if (e.Action == NotifyCollectionChangedAction.Reset || e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace) Cache.Clear(); }

        /// <summary>The items as shown: group headers (when grouped) and items with their views.</summary>
        public IList<ShownItem> GetShownItems()
        {
            var list = new List<ShownItem>();
            var src = ItemsSource;
            if (src == null) return list;
            foreach (var entry in src.Cast<object>().ToList())
            {
                if (Grouped && entry is IEnumerable group && !(entry is string))
                {
                    list.Add(new ShownItem { Group = entry, Item = entry, IsGroupHeader = true, View = GroupHeaderTemplate_ == null ? null : Cache.Get(new GroupKey(entry), GroupHeaderTemplate_, entry) });
                    foreach (var item in group.Cast<object>().ToList()) list.Add(new ShownItem { Group = entry, Item = item, View = Cache.Get(item, ItemTemplate) });
                }
                else list.Add(new ShownItem { Item = entry, View = Cache.Get(entry, ItemTemplate) });
            }
            return list;
        }

        sealed class GroupKey
        {
            readonly object group;
            public GroupKey(object g) { group = g; }
            public override bool Equals(object obj) => obj is GroupKey k && ReferenceEquals(k.group, group);
            public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(group);
        }

        /// <summary>Raised by the console host when the user scrolls to the end of the list.</summary>
        public void SendRemainingItemsThresholdReached()
        {
            RemainingItemsThresholdReached?.Invoke(this, EventArgs.Empty);
            var cmd = RemainingItemsThresholdReachedCommand;
            if (cmd?.CanExecute(RemainingItemsThresholdReachedCommandParameter) ?? false) cmd.Execute(RemainingItemsThresholdReachedCommandParameter);
        }

        public void SendScrolled(ItemsViewScrolledEventArgs e) => Scrolled?.Invoke(this, e);

        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
            => OnScrollToRequested(new ScrollToRequestEventArgs(index, groupIndex, position, animate));
        public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
            => OnScrollToRequested(new ScrollToRequestEventArgs(item, group, position, animate));
        protected virtual void OnScrollToRequested(ScrollToRequestEventArgs e) => ScrollToRequested?.Invoke(this, e);
    }

    public enum ItemSizingStrategy { MeasureAllItems, MeasureFirstItem }
    public enum ItemsUpdatingScrollMode { KeepItemsInView, KeepScrollOffset, KeepLastItemInView }
    public enum ScrollToMode { Element, Position }

    public class ItemsViewScrolledEventArgs : EventArgs
    {
        public double HorizontalDelta { get; set; }
        public double VerticalDelta { get; set; }
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }
        public int FirstVisibleItemIndex { get; set; }
        public int CenterItemIndex { get; set; }
        public int LastVisibleItemIndex { get; set; }
    }

    public class ScrollToRequestEventArgs : EventArgs
    {
        public ScrollToRequestEventArgs(int index, int groupIndex, ScrollToPosition position, bool isAnimated) { Mode = ScrollToMode.Position; Index = index; GroupIndex = groupIndex; ScrollToPosition = position; IsAnimated = isAnimated; }
        public ScrollToRequestEventArgs(object item, object group, ScrollToPosition position, bool isAnimated) { Mode = ScrollToMode.Element; Item = item; Group = group; ScrollToPosition = position; IsAnimated = isAnimated; }
        public ScrollToMode Mode { get; }
        public int Index { get; }
        public int GroupIndex { get; }
        public object Item { get; }
        public object Group { get; }
        public ScrollToPosition ScrollToPosition { get; }
        public bool IsAnimated { get; }
    }

    public enum ItemsLayoutOrientation { Vertical, Horizontal }
    public enum SnapPointsAlignment { Start, Center, End }
    public enum SnapPointsType { None, Mandatory, MandatorySingle }

    public interface IItemsLayout { }
    public abstract class ItemsLayout : BindableObject, IItemsLayout
    {
        protected ItemsLayout(ItemsLayoutOrientation orientation) { Orientation = orientation; }
        public ItemsLayoutOrientation Orientation { get; }
        public SnapPointsAlignment SnapPointsAlignment { get; set; }
        public SnapPointsType SnapPointsType { get; set; }
    }

    public class LinearItemsLayout : ItemsLayout
    {
        public LinearItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }
        public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout Horizontal = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
        /// <summary>
        /// Both carousel layouts keep the default snap settings here (no snapping, start
        /// alignment); in Xamarin.Forms they use single mandatory snapping with center alignment.
        /// </summary>
        public static readonly IItemsLayout CarouselVertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout CarouselDefault = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
        public double ItemSpacing { get; set; }
    }

    public class GridItemsLayout : ItemsLayout
    {
        public GridItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }
        public GridItemsLayout(int span, ItemsLayoutOrientation orientation) : base(orientation) { Span = span; }
        public int Span { get; set; } = 1;
        public double VerticalItemSpacing { get; set; }
        public double HorizontalItemSpacing { get; set; }
    }

    public enum SelectionMode { None, Single, Multiple }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IReadOnlyList<object> previousSelection, IReadOnlyList<object> currentSelection) { PreviousSelection = previousSelection; CurrentSelection = currentSelection; }
        public IReadOnlyList<object> PreviousSelection { get; }
        public IReadOnlyList<object> CurrentSelection { get; }
    }

    public class SelectableItemsView : ItemsView
    {
        public static readonly BindableProperty SelectionModeProperty = BP.Create<SelectableItemsView, SelectionMode>(nameof(SelectionMode));
        public static readonly BindableProperty SelectedItemProperty = BP.Create<SelectableItemsView, object>(nameof(SelectedItem), null, BindingMode.TwoWay,
            (b, o, n) => ((SelectableItemsView)b).OnSelected(o, n));
        public static readonly BindableProperty SelectionChangedCommandProperty = BP.Create<SelectableItemsView, ICommand>(nameof(SelectionChangedCommand));
        public static readonly BindableProperty SelectionChangedCommandParameterProperty = BP.Create<SelectableItemsView, object>(nameof(SelectionChangedCommandParameter));
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        /// <summary>
        /// This is a plain list here: adding to or removing from it directly raises no
        /// SelectionChanged, which only ToggleSelection raises. In Xamarin.Forms, SelectedItems is
        /// a bindable property and changing the selected-items collection raises SelectionChanged.
        /// </summary>
        public IList<object> SelectedItems { get; set; } = new List<object>();
        public ICommand SelectionChangedCommand { get => (ICommand)GetValue(SelectionChangedCommandProperty); set => SetValue(SelectionChangedCommandProperty, value); }
        public object SelectionChangedCommandParameter { get => GetValue(SelectionChangedCommandParameterProperty); set => SetValue(SelectionChangedCommandParameterProperty, value); }
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        void OnSelected(object old, object now)
        {
            var prev = old == null ? new object[0] : new[] { old };
            var cur = now == null ? new object[0] : new[] { now };
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(prev, cur));
            var p = SelectionChangedCommandParameter;
            if (SelectionChangedCommand?.CanExecute(p) ?? false) SelectionChangedCommand.Execute(p);
        }

        /// <summary>Selects an item in Multiple mode (the console host's pick).</summary>
        public void ToggleSelection(object item)
        {
            var prev = SelectedItems.ToList();
            if (!SelectedItems.Remove(item)) SelectedItems.Add(item);
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(prev, SelectedItems.ToList()));
            if (SelectionChangedCommand?.CanExecute(SelectionChangedCommandParameter) ?? false) SelectionChangedCommand.Execute(SelectionChangedCommandParameter);
        }
    }

    public class GroupableItemsView : SelectableItemsView
    {
        public static readonly BindableProperty IsGroupedProperty = BP.Create<GroupableItemsView, bool>(nameof(IsGrouped));
        public static readonly BindableProperty GroupHeaderTemplateProperty = BP.Create<GroupableItemsView, DataTemplate>(nameof(GroupHeaderTemplate));
        public bool IsGrouped { get => (bool)GetValue(IsGroupedProperty); set => SetValue(IsGroupedProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public DataTemplate GroupFooterTemplate { get; set; }
        internal override bool Grouped => IsGrouped;
        internal override DataTemplate GroupHeaderTemplate_ => GroupHeaderTemplate;
    }

    public class StructuredItemsView : GroupableItemsView
    {
        public static readonly BindableProperty ItemsLayoutProperty = BP.Create<StructuredItemsView, IItemsLayout>(nameof(ItemsLayout), LinearItemsLayout.Vertical);
        public IItemsLayout ItemsLayout { get => (IItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        public object Header { get; set; }
        public DataTemplate HeaderTemplate { get; set; }
        public object Footer { get; set; }
        public DataTemplate FooterTemplate { get; set; }
    }

    public class CollectionView : StructuredItemsView { }

    public class CurrentItemChangedEventArgs : EventArgs
    {
        internal CurrentItemChangedEventArgs(object previous, object current) { PreviousItem = previous; CurrentItem = current; }
        public object PreviousItem { get; }
        public object CurrentItem { get; }
    }

    public class PositionChangedEventArgs : EventArgs
    {
        internal PositionChangedEventArgs(int previous, int current) { PreviousPosition = previous; CurrentPosition = current; }
        public int PreviousPosition { get; }
        public int CurrentPosition { get; }
    }

    public class CarouselView : ItemsView
    {
        public static readonly BindableProperty PositionProperty = BP.Create<CarouselView, int>(nameof(Position), 0, BindingMode.TwoWay, (b, o, n) => ((CarouselView)b).PositionSet((int)o, (int)n));
        public static readonly BindableProperty CurrentItemProperty = BP.Create<CarouselView, object>(nameof(CurrentItem), null, BindingMode.TwoWay, (b, o, n) => ((CarouselView)b).ItemSet(o, n));
        public static readonly BindableProperty IsSwipeEnabledProperty = BP.Create<CarouselView, bool>(nameof(IsSwipeEnabled), true);
        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        public bool IsSwipeEnabled { get => (bool)GetValue(IsSwipeEnabledProperty); set => SetValue(IsSwipeEnabledProperty, value); }
        public bool Loop { get; set; }
        public bool IsBounceEnabled { get; set; }
        public bool IsScrollAnimated { get; set; }
        public Thickness PeekAreaInsets { get; set; }
        public IItemsLayout ItemsLayout { get; set; } = LinearItemsLayout.CarouselDefault;
        /// <summary>
        /// This stub only stores the indicator; nothing keeps its Position or Count in step with
        /// the carousel. Xamarin.Forms links a set IndicatorView to the carousel's items and
        /// position.
        /// </summary>
        public IndicatorView IndicatorView { get; set; }
        public event EventHandler<CurrentItemChangedEventArgs> CurrentItemChanged;
        public event EventHandler<PositionChangedEventArgs> PositionChanged;
        bool syncing;

        IList Items => ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        void PositionSet(int o, int n)
        {
            if (!syncing) { syncing = true; var items = Items; CurrentItem = n >= 0 && n < items.Count ? items[n] : null; syncing = false; }
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(o, n));
        }

        void ItemSet(object o, object n)
        {
            if (!syncing) { syncing = true; var i = Items.IndexOf(n); if (i >= 0) Position = i; syncing = false; }
            CurrentItemChanged?.Invoke(this, new CurrentItemChangedEventArgs(o, n));
        }

        protected override void OnScrollToRequested(ScrollToRequestEventArgs e)
        {
            base.OnScrollToRequested(e);
            if (e.Mode == ScrollToMode.Element) CurrentItem = e.Item; else Position = e.Index;
        }
    }

    public class IndicatorView : View
    {
        public int Position { get; set; }
        public int Count { get; set; }
    }

    // ---------- ListView and cells ----------

    public enum ListViewSelectionMode { None, Single }
    public enum SeparatorVisibility { Default, None }
    public enum ListViewCachingStrategy { RetainElement, RecycleElement, RecycleElementAndDataTemplate }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public class ItemVisibilityEventArgs : EventArgs
    {
        public ItemVisibilityEventArgs(object item, int itemIndex) { Item = item; ItemIndex = itemIndex; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class ListView : ItemsView
    {
        public static readonly BindableProperty SelectedItemProperty = BP.Create<ListView, object>(nameof(SelectedItem), null, BindingMode.OneWayToSource,
            (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n, ((ListView)b).IndexOf(n))));
        public static readonly BindableProperty IsRefreshingProperty = BP.Create<ListView, bool>(nameof(IsRefreshing), false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = BP.Create<ListView, ICommand>(nameof(RefreshCommand));
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BP.Create<ListView, bool>(nameof(IsPullToRefreshEnabled));
        public static readonly BindableProperty IsGroupingEnabledProperty = BP.Create<ListView, bool>(nameof(IsGroupingEnabled));
        public static readonly BindableProperty GroupHeaderTemplateProperty = BP.Create<ListView, DataTemplate>(nameof(GroupHeaderTemplate));
        public static readonly BindableProperty HasUnevenRowsProperty = BP.Create<ListView, bool>(nameof(HasUnevenRows));
        public static readonly BindableProperty RowHeightProperty = BP.Create<ListView, int>(nameof(RowHeight), -1);
        public static readonly BindableProperty HeaderProperty = BP.Create<ListView, object>(nameof(Header));
        public static readonly BindableProperty FooterProperty = BP.Create<ListView, object>(nameof(Footer));

        public ListView() { }
        public ListView(ListViewCachingStrategy strategy) { CachingStrategy = strategy; }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ListViewSelectionMode SelectionMode { get; set; } = ListViewSelectionMode.Single;
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool IsGroupingEnabled { get => (bool)GetValue(IsGroupingEnabledProperty); set => SetValue(IsGroupingEnabledProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public BindingBase GroupDisplayBinding { get; set; }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public DataTemplate HeaderTemplate { get; set; }
        public DataTemplate FooterTemplate { get; set; }
        public SeparatorVisibility SeparatorVisibility { get; set; }
        public Color SeparatorColor { get; set; }
        public Color RefreshControlColor { get; set; }
        public ListViewCachingStrategy CachingStrategy { get; }
        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;
        public event EventHandler Refreshing;

        internal override bool Grouped => IsGroupingEnabled;
        internal override DataTemplate GroupHeaderTemplate_ => GroupHeaderTemplate;
        int IndexOf(object item) => GetShownItems().Where(i => !i.IsGroupHeader).Select(i => i.Item).ToList().IndexOf(item);

        public void BeginRefresh() { IsRefreshing = true; Refreshing?.Invoke(this, EventArgs.Empty); if (RefreshCommand?.CanExecute(null) ?? false) RefreshCommand.Execute(null); }
        public void EndRefresh() => IsRefreshing = false;
        /// <summary>
        /// This overload has an empty body here, so it raises no event and changes nothing; in
        /// Xamarin.Forms it asks the renderer to scroll the list to the item.
        /// </summary>
        public void ScrollTo(object item, ScrollToPosition position, bool animated) { }

        /// <summary>A tap on an item (the console host's pick): selects it and raises ItemTapped.</summary>
        public void SendItemTapped(object group, object item, int index)
        {
            if (SelectionMode != ListViewSelectionMode.None) SetValueCore(SelectedItemProperty, item, false);
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(group, item, index));
        }
    }

    public abstract class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BP.Create<Cell, bool>(nameof(IsEnabled), true);
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Height { get; set; } = -1;
        public IList<MenuItem> ContextActions { get; } = new List<MenuItem>();
        public event EventHandler Tapped;
        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        protected virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);
        public void SendTapped() => OnTapped();
        protected virtual void OnAppearing() => Appearing?.Invoke(this, EventArgs.Empty);
    }

    [ContentProperty(nameof(View))]
    public class ViewCell : Cell
    {
        View view;
        public View View { get => view; set { RemoveLogicalChild(view); view = value; AddLogicalChild(value); } }
    }

    public class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = BP.Create<TextCell, string>(nameof(Text));
        public static readonly BindableProperty DetailProperty = BP.Create<TextCell, string>(nameof(Detail));
        public static readonly BindableProperty TextColorProperty = BP.Create<TextCell, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty DetailColorProperty = BP.Create<TextCell, Color>(nameof(DetailColor), Color.Default);
        public static readonly BindableProperty CommandProperty = BP.Create<TextCell, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Create<TextCell, object>(nameof(CommandParameter));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Detail { get => (string)GetValue(DetailProperty); set => SetValue(DetailProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color DetailColor { get => (Color)GetValue(DetailColorProperty); set => SetValue(DetailColorProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        protected override void OnTapped() { base.OnTapped(); if (Command?.CanExecute(CommandParameter) ?? false) Command.Execute(CommandParameter); }
    }

    public class SwitchCell : Cell
    {
        public static readonly BindableProperty OnProperty = BP.Create<SwitchCell, bool>(nameof(On), false, BindingMode.TwoWay,
            (b, o, n) => ((SwitchCell)b).OnChanged?.Invoke(b, new ToggledEventArgs((bool)n)));
        public static readonly BindableProperty TextProperty = BP.Create<SwitchCell, string>(nameof(Text));
        public static readonly BindableProperty OnColorProperty = BP.Create<SwitchCell, Color>(nameof(OnColor), Color.Default);
        public bool On { get => (bool)GetValue(OnProperty); set => SetValue(OnProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color OnColor { get => (Color)GetValue(OnColorProperty); set => SetValue(OnColorProperty, value); }
        public event EventHandler<ToggledEventArgs> OnChanged;
        protected override void OnTapped() { base.OnTapped(); On = !On; }
    }

    public enum TableIntent { Menu, Settings, Form, Data }

    /// <summary>A titled list of elements (TableRoot holds sections, TableSection holds cells).</summary>
    public abstract class TableSectionBase<T> : Element, IList<T> where T : Element
    {
        readonly ElementCollection<T> items;
        protected TableSectionBase() { items = new ElementCollection<T>(this); }
        protected TableSectionBase(string title) : this() { Title = title; }
        public static readonly BindableProperty TitleProperty = BP.Create<TableSectionBase<T>, string>(nameof(Title));
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Color TextColor { get; set; }
        public T this[int index] { get => items[index]; set => items[index] = value; }
        public int Count => items.Count;
        public bool IsReadOnly => false;
        public void Add(T item) => items.Add(item);
        public void Add(IEnumerable<T> many) { foreach (var i in many) items.Add(i); }
        public void Clear() => items.Clear();
        public bool Contains(T item) => items.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        public int IndexOf(T item) => items.IndexOf(item);
        public void Insert(int index, T item) => items.Insert(index, item);
        public bool Remove(T item) => items.Remove(item);
        public void RemoveAt(int index) => items.RemoveAt(index);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class TableSection : TableSectionBase<Cell>
    {
        public TableSection() { }
        public TableSection(string title) : base(title) { }
    }

    public sealed class TableRoot : TableSectionBase<TableSection>
    {
        public TableRoot() { }
        public TableRoot(string title) : base(title) { }
    }

    [ContentProperty(nameof(Root))]
    public class TableView : View
    {
        TableRoot root;
        public TableView() { Root = new TableRoot(); }
        public TableView(TableRoot root) { Root = root; }
        public TableRoot Root { get => root; set { RemoveLogicalChild(root); root = value; AddLogicalChild(value); } }
        public TableIntent Intent { get; set; }
        public bool HasUnevenRows { get; set; }
        public int RowHeight { get; set; } = -1;
    }

    // ---------- bindable layouts and swipe ----------

    public static class BindableLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(Layout), null, propertyChanged: (b, o, n) => Rebuild(b, o as IEnumerable, n as IEnumerable));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(Layout), null, propertyChanged: (b, o, n) => Rebuild(b, null, null));
        public static readonly BindableProperty ItemTemplateSelectorProperty = BindableProperty.CreateAttached("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(Layout), null, propertyChanged: (b, o, n) => Rebuild(b, null, null));
        public static readonly BindableProperty EmptyViewProperty = BindableProperty.CreateAttached("EmptyView", typeof(object), typeof(Layout), null, propertyChanged: (b, o, n) => Rebuild(b, null, null));
        static readonly BindableProperty HandlerProperty = BindableProperty.CreateAttached("BindableLayoutHandler", typeof(NotifyCollectionChangedEventHandler), typeof(Layout), null);

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);
        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);
        public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);
        public static DataTemplateSelector GetItemTemplateSelector(BindableObject b) => (DataTemplateSelector)b.GetValue(ItemTemplateSelectorProperty);
        public static void SetItemTemplateSelector(BindableObject b, DataTemplateSelector value) => b.SetValue(ItemTemplateSelectorProperty, value);
        public static object GetEmptyView(BindableObject b) => b.GetValue(EmptyViewProperty);
        public static void SetEmptyView(BindableObject b, object value) => b.SetValue(EmptyViewProperty, value);

        static void Rebuild(BindableObject b, IEnumerable oldSource, IEnumerable newSource)
        {
            if (!(b is Layout<View> layout)) return;
            if (oldSource is INotifyCollectionChanged oc && b.GetValue(HandlerProperty) is NotifyCollectionChangedEventHandler oldH) oc.CollectionChanged -= oldH;
            if (newSource is INotifyCollectionChanged nc)
            {
                NotifyCollectionChangedEventHandler h = (s, e) => Device.BeginInvokeOnMainThread(() => Rebuild(b, null, null));
                nc.CollectionChanged += h;
                b.SetValue(HandlerProperty, h);
            }
            layout.Children.Clear();
            var src = GetItemsSource(b);
            var template = (DataTemplate)GetItemTemplateSelector(b) ?? GetItemTemplate(b);
            var items = src?.Cast<object>().ToList() ?? new List<object>();
            if (items.Count == 0 && GetEmptyView(b) is View empty) { layout.Children.Add(empty); return; }
            foreach (var item in items)
            {
                var view = template == null ? new Label { Text = item?.ToString() } : DataTemplate.Materialize(template, item, layout) as View;
                if (view != null) { view.BindingContext = item; layout.Children.Add(view); }
            }
        }
    }

    public enum SwipeMode { Reveal, Execute }

    public class SwipeItem : MenuItem
    {
        public static readonly BindableProperty BackgroundColorProperty = BP.Create<SwipeItem, Color>(nameof(BackgroundColor), Color.Default);
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public bool IsVisible { get; set; } = true;
        public event EventHandler<EventArgs> Invoked;
        internal override void Activate() { base.Activate(); Invoked?.Invoke(this, EventArgs.Empty); }
    }

    [ContentProperty(nameof(Items))]
    public class SwipeItems : Element, IEnumerable<SwipeItem>
    {
        public SwipeItems() { Items = new ElementCollection<SwipeItem>(this); }
        public IList<SwipeItem> Items { get; }
        public SwipeMode Mode { get; set; }
        public void Add(SwipeItem item) => Items.Add(item);
        public IEnumerator<SwipeItem> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SwipeView : ContentView
    {
        SwipeItems left, right;
        public SwipeItems LeftItems { get => left; set { RemoveLogicalChild(left); left = value; AddLogicalChild(value); } }
        public SwipeItems RightItems { get => right; set { RemoveLogicalChild(right); right = value; AddLogicalChild(value); } }
        public SwipeItems TopItems { get; set; }
        public SwipeItems BottomItems { get; set; }
        /// <summary>
        /// Empty in this stub, so open swipe items are never closed by this call; in Xamarin.Forms
        /// it asks the renderer to close the open swipe items.
        /// </summary>
        public void Close(bool animated = true) { }
    }
}
