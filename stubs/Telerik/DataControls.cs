// Stand-in for Telerik UI for Xamarin (paid, not served): RadListView and RadTreeView, shown by the console host as item lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.DataControls.TreeView;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls.ListView
{
    /// <summary>
    /// Console imitations of Telerik's RadListView and RadTreeView built on the Xamarin.Forms
    /// SelectableItemsView: each flattens its source into one list of rows and sets that list as
    /// the base ItemsSource. The list's rows are sorted items, with group header rows when grouped.
    /// The tree's rows come from expanded nodes only. A pick on a row clears the base selection at
    /// once and becomes the control's own events. The touching flag keeps that clearing from
    /// re-entering the handler. The list keeps its own SelectedItems collection.
    /// </summary>
    public enum SelectionMode { None, Single, Multiple }
    public enum LoadOnDemandMode { Automatic, Manual }

    /// <summary>An item template's root: a cell holding the item's view.</summary>
    public class ListViewTemplateCell : ViewCell { }

    public class ItemTapEventArgs : EventArgs
    {
        public ItemTapEventArgs(object item) { Item = item; }
        public object Item { get; }
    }

    public class PullToRefreshRequestedEventArgs : EventArgs { }

    /// <summary>An item's swipe is starting (no swipe gesture on the console host).</summary>
    public class ItemSwipeStartingEventArgs : EventArgs
    {
        public object Item { get; set; }
        public bool Cancel { get; set; }
    }

    public abstract class SortDescriptorBase { public SortOrder SortOrder { get; set; } }
    public class PropertySortDescriptor : SortDescriptorBase { public string PropertyName { get; set; } }
    public abstract class GroupDescriptorBase { public SortOrder SortOrder { get; set; } }
    public class DelegateGroupDescriptor : GroupDescriptorBase { public Func<object, object> KeyExtractor { get; set; } }

    /// <summary>A group header row's binding context (its text is the group key).</summary>
    public class GroupHeaderContext
    {
        public object Key { get; internal set; }
        public int Level { get; internal set; }
        public bool IsExpanded { get; internal set; } = true;
        public IReadOnlyList<object> Items { get; internal set; }
        public override string ToString() => Key?.ToString();
    }
}

namespace Telerik.XamarinForms.DataControls
{
    /// <summary>
    /// Shows ItemsSource (sorted and grouped by its descriptors) with ItemTemplate or ItemTemplateSelector. A touch on an item
    /// (the console host's pick) lands on the item's tap gesture if its view has one; otherwise it raises ItemTapped and selects
    /// the item as SelectionMode says (SelectionChanged). Scrolling to the end (the host's more) raises LoadOnDemand.
    /// </summary>
    public class RadListView : SelectableItemsView
    {
        public static readonly new BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadListView), null,
            propertyChanged: (b, o, n) => ((RadListView)b).SourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly new BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RadListView), null, propertyChanged: (b, o, n) => ((RadListView)b).Templates());
        public static readonly BindableProperty ItemTemplateSelectorProperty = BindableProperty.Create(nameof(ItemTemplateSelector), typeof(DataTemplateSelector), typeof(RadListView), null, propertyChanged: (b, o, n) => ((RadListView)b).Templates());
        public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(RadListView), null, propertyChanged: (b, o, n) => ((RadListView)b).Templates());
        public static readonly new BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(ListView.SelectionMode), typeof(RadListView), ListView.SelectionMode.Single);
        public static readonly new BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(RadListView), null, BindingMode.TwoWay);
        public static readonly BindableProperty IsLoadOnDemandEnabledProperty = BindableProperty.Create(nameof(IsLoadOnDemandEnabled), typeof(bool), typeof(RadListView), false, propertyChanged: (b, o, n) => ((RadListView)b).Threshold());
        public static readonly BindableProperty LoadOnDemandBufferItemsCountProperty = BindableProperty.Create(nameof(LoadOnDemandBufferItemsCount), typeof(int), typeof(RadListView), 10, propertyChanged: (b, o, n) => ((RadListView)b).Threshold());
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(RadListView), false);
        public static readonly BindableProperty IsPullToRefreshActiveProperty = BindableProperty.Create(nameof(IsPullToRefreshActive), typeof(bool), typeof(RadListView), false, BindingMode.TwoWay);
        public static readonly BindableProperty ItemSwipeContentTemplateProperty = BindableProperty.Create(nameof(ItemSwipeContentTemplate), typeof(DataTemplate), typeof(RadListView));

        readonly ObservableCollection<object> selected = new ObservableCollection<object>();
        bool touching;

        public RadListView()
        {
            base.SelectionMode = Xamarin.Forms.SelectionMode.Single; // the console host's pick lands here, see Touched
            ((SelectableItemsView)this).SelectionChanged += Touched;
            RemainingItemsThresholdReached += (s, e) => { if (IsLoadOnDemandEnabled) LoadOnDemand?.Invoke(this, EventArgs.Empty); };
            selected.CollectionChanged += (s, e) => SelectionChanged?.Invoke(this, e);
            var groups = new ObservableCollection<GroupDescriptorBase>(); groups.CollectionChanged += (s, e) => Rebuild(); GroupDescriptors = groups;
            var sorts = new ObservableCollection<SortDescriptorBase>(); sorts.CollectionChanged += (s, e) => Rebuild(); SortDescriptors = sorts;
            Templates();
        }

        public new IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public new DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplateSelector ItemTemplateSelector { get => (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); set => SetValue(ItemTemplateSelectorProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public new ListView.SelectionMode SelectionMode { get => (ListView.SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public new object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public new ObservableCollection<object> SelectedItems => selected;
        public bool IsLoadOnDemandEnabled { get => (bool)GetValue(IsLoadOnDemandEnabledProperty); set => SetValue(IsLoadOnDemandEnabledProperty, value); }
        public int LoadOnDemandBufferItemsCount { get => (int)GetValue(LoadOnDemandBufferItemsCountProperty); set => SetValue(LoadOnDemandBufferItemsCountProperty, value); }
        /// <summary>
        /// LoadOnDemandMode is stored but read nowhere in this stub, so loading happens only
        /// through the scroll threshold. In Telerik, Manual mode shows a load-more button instead
        /// of loading automatically.
        /// </summary>
        public LoadOnDemandMode LoadOnDemandMode { get; set; }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool IsPullToRefreshActive { get => (bool)GetValue(IsPullToRefreshActiveProperty); set => SetValue(IsPullToRefreshActiveProperty, value); }
        /// <summary>
        /// IsItemSwipeEnabled, SwipeOffset, SwipeThreshold and ItemSwipeContentTemplate have no
        /// effect in this stub, and ItemSwipeStarting is never raised. Telerik lets an item be
        /// swiped aside to show that template.
        /// </summary>
        public bool IsItemSwipeEnabled { get; set; }
        public Thickness SwipeOffset { get; set; }
        public double SwipeThreshold { get; set; }
        public DataTemplate ItemSwipeContentTemplate { get => (DataTemplate)GetValue(ItemSwipeContentTemplateProperty); set => SetValue(ItemSwipeContentTemplateProperty, value); }
        /// <summary>
        /// IsGroupHeaderSticky is only stored here, while Telerik keeps the current group's header
        /// pinned at the top of the list when it is true.
        /// </summary>
        public bool IsGroupHeaderSticky { get; set; }
        public IList<GroupDescriptorBase> GroupDescriptors { get; }
        public IList<SortDescriptorBase> SortDescriptors { get; }

        public event EventHandler<ItemTapEventArgs> ItemTapped;
        public event EventHandler<ItemSwipeStartingEventArgs> ItemSwipeStarting;
        public new event EventHandler<NotifyCollectionChangedEventArgs> SelectionChanged;
        public event EventHandler LoadOnDemand;
        public event EventHandler<PullToRefreshRequestedEventArgs> RefreshRequested;

        /// <summary>A pull-to-refresh gesture (for the host or a test): raises RefreshRequested until EndRefresh.</summary>
        public void SendRefreshRequested()
        {
            if (!IsPullToRefreshEnabled) return;
            IsPullToRefreshActive = true;
            RefreshRequested?.Invoke(this, new PullToRefreshRequestedEventArgs());
        }

        public void EndRefresh(bool scrollToTop = false) => IsPullToRefreshActive = false;

        void Threshold() => RemainingItemsThreshold = IsLoadOnDemandEnabled ? Math.Max(0, LoadOnDemandBufferItemsCount) : -1;

        void SourceChanged(IEnumerable o, IEnumerable n)
        {
            if (o is INotifyCollectionChanged oc) oc.CollectionChanged -= SourceCollectionChanged;
            if (n is INotifyCollectionChanged nc) nc.CollectionChanged += SourceCollectionChanged;
            Rebuild();
        }

        void SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Device.BeginInvokeOnMainThread(Rebuild);

        /// <summary>The rows shown: the source sorted, and grouped under header rows when there are group descriptors.</summary>
        void Rebuild()
        {
            var items = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            // Only PropertySortDescriptor entries are applied in this stub; any other descriptor
            // kind in SortDescriptors is skipped, whereas Telerik applies every sort descriptor it
            // is given.
            foreach (var sd in SortDescriptors.OfType<PropertySortDescriptor>().Reverse())
            {
                Func<object, object> key = x => x?.GetType().GetProperty(sd.PropertyName)?.GetValue(x);
                items = (sd.SortOrder == SortOrder.Ascending ? items.OrderBy(key, Comparer<object>.Default) : items.OrderByDescending(key, Comparer<object>.Default)).ToList();
            }
            // Only the first DelegateGroupDescriptor that has a KeyExtractor groups the rows, so
            // further group descriptors give no nested groups. Telerik adds one nested group level
            // per descriptor.
            var gd = GroupDescriptors.OfType<DelegateGroupDescriptor>().FirstOrDefault(g => g.KeyExtractor != null);
            if (gd == null) { base.ItemsSource = items; return; }
            var groups = items.GroupBy(gd.KeyExtractor).ToList();
            var ordered = gd.SortOrder == SortOrder.Ascending ? groups.OrderBy(g => g.Key, Comparer<object>.Default) : groups.OrderByDescending(g => g.Key, Comparer<object>.Default);
            var rows = new List<object>();
            foreach (var g in ordered) { rows.Add(new GroupHeaderContext { Key = g.Key, Items = g.ToList() }); rows.AddRange(g); }
            base.ItemsSource = rows;
        }

        void Templates() => base.ItemTemplate = new RowTemplates(this);

        sealed class RowTemplates : DataTemplateSelector
        {
            static readonly DataTemplate Header = new DataTemplate(() => { var l = new Label(); l.SetBinding(Label.TextProperty, "Key", stringFormat: "[{0}]"); return l; });
            readonly RadListView owner;
            public RowTemplates(RadListView owner) { this.owner = owner; }
            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
                => item is GroupHeaderContext ? owner.GroupHeaderTemplate ?? Header : owner.ItemTemplateSelector?.SelectTemplate(item, container) ?? owner.ItemTemplate;
        }

        void Touched(object sender, Xamarin.Forms.SelectionChangedEventArgs e)
        {
            var item = e.CurrentSelection.FirstOrDefault();
            if (item == null || touching) return;
            touching = true;
            try { ClearValue(SelectableItemsView.SelectedItemProperty); } finally { touching = false; }
            if (item is GroupHeaderContext) return;
            var view = GetShownItems().FirstOrDefault(s => Equals(s.Item, item))?.View;
            if (Gestures.FireFirstTap(view)) return;
            ItemTapped?.Invoke(this, new ItemTapEventArgs(item));
            switch (SelectionMode)
            {
                case ListView.SelectionMode.Single:
                    if (selected.Count == 1 && Equals(selected[0], item)) break;
                    if (selected.Count == 0) selected.Add(item); else { while (selected.Count > 1) selected.RemoveAt(1); selected[0] = item; }
                    SelectedItem = item;
                    break;
                case ListView.SelectionMode.Multiple:
                    if (!selected.Remove(item)) selected.Add(item);
                    SelectedItem = selected.LastOrDefault();
                    break;
            }
        }
    }

    internal static class Gestures
    {
        /// <summary>Fires the tap gesture nearest the root of an item's view (breadth first); false if it has none.</summary>
        public static bool FireFirstTap(Element root)
        {
            var queue = new Queue<Element>();
            if (root != null) queue.Enqueue(root);
            while (queue.Count > 0)
            {
                var e = queue.Dequeue();
                if (e is VisualElement ve && !ve.IsVisible) continue;
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is var taps && taps.Count > 0) { foreach (var t in taps) t.SendTapped(v); return true; }
                foreach (var c in e.LogicalChildren) queue.Enqueue(c);
            }
            return false;
        }
    }

    public class TreeViewDescriptor : BindableObject
    {
        public Type TargetType { get; set; }
        public string DisplayMemberPath { get; set; }
        public string ItemsSourcePath { get; set; }
        public DataTemplate ItemTemplate { get; set; }
    }

    /// <summary>
    /// A tree of ItemsSource items (children by the descriptors' ItemsSourcePath), shown as rows of TreeViewDataItem
    /// (Header, Level, IsExpanded); roots first, collapsed. A touch (the host's pick) toggles a row open and raises ItemTapped.
    /// </summary>
    public class RadTreeView : SelectableItemsView
    {
        public static readonly new BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadTreeView), null,
            propertyChanged: (b, o, n) => ((RadTreeView)b).Rebuild());
        readonly HashSet<object> expanded = new HashSet<object>();
        bool touching;

        public RadTreeView()
        {
            base.SelectionMode = Xamarin.Forms.SelectionMode.Single;
            ((SelectableItemsView)this).SelectionChanged += Touched;
            var d = new ObservableCollection<TreeViewDescriptor>(); d.CollectionChanged += (s, e) => Rebuild(); Descriptors = d;
            base.ItemTemplate = new RowTemplates(this);
        }

        public new IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public IList<TreeViewDescriptor> Descriptors { get; }
        public event EventHandler<TreeViewItemEventArgs> ItemTapped;

        TreeViewDescriptor DescriptorFor(object item) => Descriptors.FirstOrDefault(d => d.TargetType?.IsInstanceOfType(item) ?? true);

        void Rebuild()
        {
            var rows = new List<TreeViewDataItem>();
            void Add(IEnumerable items, int level)
            {
                if (items == null) return;
                foreach (var item in items.Cast<object>().ToList())
                {
                    var d = DescriptorFor(item);
                    var children = d?.ItemsSourcePath == null ? null : item?.GetType().GetProperty(d.ItemsSourcePath)?.GetValue(item) as IEnumerable;
                    var header = d?.DisplayMemberPath == null ? item : item?.GetType().GetProperty(d.DisplayMemberPath)?.GetValue(item);
                    var open = expanded.Contains(item);
                    rows.Add(new TreeViewDataItem(item, Convert.ToString(header, CultureInfo.CurrentCulture), level, open, children?.Cast<object>().Any() == true));
                    if (open) Add(children, level + 1);
                }
            }
            Add(ItemsSource, 0);
            base.ItemsSource = rows;
        }

        sealed class RowTemplates : DataTemplateSelector
        {
            static readonly DataTemplate Plain = new DataTemplate(() => { var l = new Label(); l.SetBinding(Label.TextProperty, "Header"); return l; });
            readonly RadTreeView owner;
            public RowTemplates(RadTreeView owner) { this.owner = owner; }
            protected override DataTemplate OnSelectTemplate(object row, BindableObject container) => owner.DescriptorFor(((TreeViewDataItem)row).Item)?.ItemTemplate ?? Plain;
        }

        void Touched(object sender, Xamarin.Forms.SelectionChangedEventArgs e)
        {
            if (touching || !(e.CurrentSelection.FirstOrDefault() is TreeViewDataItem row)) return;
            touching = true;
            try { ClearValue(SelectableItemsView.SelectedItemProperty); } finally { touching = false; }
            if (row.HasChildren) { if (!expanded.Remove(row.Item)) expanded.Add(row.Item); Rebuild(); }
            ItemTapped?.Invoke(this, new TreeViewItemEventArgs(row.Item));
        }
    }
}

namespace Telerik.XamarinForms.DataControls.TreeView
{
    /// <summary>A tree row's binding context.</summary>
    public class TreeViewDataItem
    {
        public TreeViewDataItem(object item, string header, int level, bool isExpanded, bool hasChildren) { Item = item; Header = header; Level = level; IsExpanded = isExpanded; HasChildren = hasChildren; }
        public object Item { get; }
        public string Header { get; }
        public int Level { get; }
        public bool IsExpanded { get; }
        public bool HasChildren { get; }
        public bool IsChecked { get; set; }
        public bool IsCheckBoxVisible => false;
        public override string ToString() => Header;
    }

    public class TreeViewItemEventArgs : EventArgs
    {
        public TreeViewItemEventArgs(object item) { Item = item; }
        public object Item { get; }
    }

    /// <summary>A tree row's text.</summary>
    public class ItemText : Label { }

    /// <summary>Indents a row by its level.</summary>
    public class LevelToMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => new Thickness((value is int l ? l : 0) * 20, 0, 0, 0);
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}

// Namespaces the app's files name in a using directive without using any of their types.
namespace Telerik.XamarinForms.DataControls.ListView.Commands { internal static class NamespaceMarker { } }
namespace Telerik.XamarinForms.DataControls.ExpanderView { internal static class NamespaceMarker { } }
