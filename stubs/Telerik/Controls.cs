// Stand-in for Telerik UI for Xamarin (paid, not served): buttons, entries, borders, busy indicator, check box, side drawer, popup, tab view, list picker.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.XamarinForms.Primitives.CheckBox;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    /// <summary>A button (Telerik's derives from Xamarin.Forms.Button): Clicked and Command as a Button's.</summary>
    public class RadButton : Button
    {
        /// <summary>
        /// These border and corner properties only store values; nothing in the stub reads them,
        /// whereas Telerik's button draws its border and rounded corners from them.
        /// </summary>
        public static readonly new BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(RadButton), default(Thickness));
        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(Thickness), typeof(RadButton), default(Thickness));
        public static readonly BindableProperty BorderRadiusProperty = BindableProperty.Create(nameof(BorderRadius), typeof(int), typeof(RadButton), 0);
        public static readonly BindableProperty HorizontalContentAlignmentProperty = BindableProperty.Create(nameof(HorizontalContentAlignment), typeof(LayoutOptions), typeof(RadButton), LayoutOptions.Center);
        public new Thickness CornerRadius { get => (Thickness)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Thickness BorderThickness { get => (Thickness)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
        public int BorderRadius { get => (int)GetValue(BorderRadiusProperty); set => SetValue(BorderRadiusProperty, value); }
        public LayoutOptions HorizontalContentAlignment { get => (LayoutOptions)GetValue(HorizontalContentAlignmentProperty); set => SetValue(HorizontalContentAlignmentProperty, value); }
    }

    /// <summary>A text entry; WatermarkText is its placeholder (the console host types into it by name or watermark).</summary>
    public class RadEntry : Entry
    {
        public static readonly BindableProperty WatermarkTextProperty = BindableProperty.Create(nameof(WatermarkText), typeof(string), typeof(RadEntry), null,
            propertyChanged: (b, o, n) => ((RadEntry)b).Placeholder = (string)n);
        public string WatermarkText { get => (string)GetValue(WatermarkTextProperty); set => SetValue(WatermarkTextProperty, value); }
    }

    /// <summary>A number entry with bounds.</summary>
    public class RadNumericInput : View
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double?), typeof(RadNumericInput), null, BindingMode.TwoWay,
            coerceValue: (b, v) => v is double d ? Math.Min(Math.Max(d, ((RadNumericInput)b).Minimum), ((RadNumericInput)b).Maximum) : v);
        public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(RadNumericInput), double.MinValue);
        public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(RadNumericInput), double.MaxValue);
        public double? Value { get => (double?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        /// <summary>The value as text, for the console host's type command.</summary>
        public string Text
        {
            get => Value?.ToString(System.Globalization.CultureInfo.CurrentCulture);
            set => Value = double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out var d) ? d : (double?)null;
        }
        public string Placeholder => null;
    }

    public class PickerPopupSelectorSettings : BindableObject
    {
        public static readonly BindableProperty AcceptCommandProperty = BindableProperty.Create(nameof(AcceptCommand), typeof(ICommand), typeof(PickerPopupSelectorSettings));
        public static readonly BindableProperty CancelCommandProperty = BindableProperty.Create(nameof(CancelCommand), typeof(ICommand), typeof(PickerPopupSelectorSettings));
        public ICommand AcceptCommand { get => (ICommand)GetValue(AcceptCommandProperty); set => SetValue(AcceptCommandProperty, value); }
        public ICommand CancelCommand { get => (ICommand)GetValue(CancelCommandProperty); set => SetValue(CancelCommandProperty, value); }
        /// <summary>
        /// The header and footer templates and IsPopupModal are stored but never read; no selector
        /// popup is drawn.
        /// </summary>
        public ControlTemplate HeaderTemplate { get; set; }
        public ControlTemplate FooterTemplate { get; set; }
        public bool IsPopupModal { get; set; }
    }

    /// <summary>
    /// A picker of ItemsSource items. The console host lists the items and picks one (SendItemTapped): it becomes SelectedItem,
    /// and if the selector popup is open, its AcceptCommand runs as the popup's OK does.
    /// </summary>
    public class RadListPicker : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadListPicker));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RadListPicker));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(RadListPicker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadListPicker)b).SelectionChanged?.Invoke(b, EventArgs.Empty));
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(RadListPicker));
        public static readonly BindableProperty SelectorSettingsProperty = BindableProperty.Create(nameof(SelectorSettings), typeof(PickerPopupSelectorSettings), typeof(RadListPicker), null,
            propertyChanged: (b, o, n) => { if (n is BindableObject s) s.BindingContext = ((BindableObject)b).BindingContext; });
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(RadListPicker), false, BindingMode.TwoWay);

        public RadListPicker() { ToggleCommand = new Command(() => IsOpen = !IsOpen); }
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public PickerPopupSelectorSettings SelectorSettings { get => (PickerPopupSelectorSettings)GetValue(SelectorSettingsProperty); set => SetValue(SelectorSettingsProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public ICommand ToggleCommand { get; }
        public ControlTemplate PlaceholderTemplate { get; set; }
        public DataTemplate SelectedItemTemplate { get; set; }
        public Style PlaceholderLabelStyle { get; set; }
        /// <summary>
        /// ItemLength, ItemSpacing and the placeholder and selected-item templates are stored only;
        /// nothing lays items out by them.
        /// </summary>
        public double ItemLength { get; set; }
        public double ItemSpacing { get; set; }
        public event EventHandler SelectionChanged;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (SelectorSettings != null) SelectorSettings.BindingContext = BindingContext;
        }

        /// <summary>A touch on an item (the console host's pick).</summary>
        public void SendItemTapped(object item)
        {
            SelectedItem = item;
            if (!IsOpen) return;
            IsOpen = false;
            var accept = SelectorSettings?.AcceptCommand;
            if (accept?.CanExecute(null) == true) accept.Execute(null);
        }
    }
}

namespace Telerik.XamarinForms.Primitives.CheckBox
{
    public class IsCheckedChangedEventArgs : EventArgs
    {
        public IsCheckedChangedEventArgs(bool? oldValue, bool? newValue) { OldValue = oldValue; NewValue = newValue; }
        public bool? OldValue { get; }
        public bool? NewValue { get; }
    }
}

namespace Telerik.XamarinForms.Primitives.Expander
{
    /// <summary>The expand/collapse glyph of a tree item (visual only).</summary>
    public class ExpandCollapseIndicator : View
    {
        /// <summary>
        /// Nothing is drawn for IsExpanded or FontSize; Telerik's indicator renders a glyph that
        /// turns with the expanded state.
        /// </summary>
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(ExpandCollapseIndicator), false);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(ExpandCollapseIndicator), -1.0);
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public TextAlignment VerticalTextAlignment { get; set; }
    }
}

namespace Telerik.XamarinForms.Primitives
{
    public enum AnimationType { Animation1, Animation2, Animation3, Animation4, Animation5, Animation6, Animation7, Animation8, Animation9, Animation10 }
    public enum SideDrawerLocation { Left, Top, Right, Bottom }
    public enum SideDrawerTransitionType { Fade, Push, Reveal, ReverseSlideOut, ScaleUp, SlideAlong, SlideInOnTop }
    public enum TabViewHeaderPosition { Top, Bottom }

    /// <summary>A border around its content (visual only).</summary>
    public class RadBorder : ContentView
    {
        /// <summary>
        /// The border colour, thickness and corner radius are stored but never used, so the content
        /// is shown with no border, unlike Telerik's RadBorder.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RadBorder), Color.Default);
        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(Thickness), typeof(RadBorder), default(Thickness));
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(RadBorder), default(Thickness));
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public Thickness BorderThickness { get => (Thickness)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
        public Thickness CornerRadius { get => (Thickness)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    /// <summary>Shows its content, with a busy animation while IsBusy (the console host waits while it is busy).</summary>
    public class RadBusyIndicator : ContentView
    {
        /// <summary>
        /// IsBusy and the animation properties only hold values: no busy animation is drawn and the
        /// content stays shown, whereas Telerik's indicator plays the chosen animation while busy.
        /// </summary>
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(RadBusyIndicator), false);
        public static readonly BindableProperty AnimationTypeProperty = BindableProperty.Create(nameof(AnimationType), typeof(AnimationType), typeof(RadBusyIndicator), AnimationType.Animation1);
        public static readonly BindableProperty AnimationContentColorProperty = BindableProperty.Create(nameof(AnimationContentColor), typeof(Color), typeof(RadBusyIndicator), Color.Default);
        public static readonly BindableProperty AnimationContentWidthRequestProperty = BindableProperty.Create(nameof(AnimationContentWidthRequest), typeof(double), typeof(RadBusyIndicator), -1.0);
        public static readonly BindableProperty AnimationContentHeightRequestProperty = BindableProperty.Create(nameof(AnimationContentHeightRequest), typeof(double), typeof(RadBusyIndicator), -1.0);
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public AnimationType AnimationType { get => (AnimationType)GetValue(AnimationTypeProperty); set => SetValue(AnimationTypeProperty, value); }
        public Color AnimationContentColor { get => (Color)GetValue(AnimationContentColorProperty); set => SetValue(AnimationContentColorProperty, value); }
        public double AnimationContentWidthRequest { get => (double)GetValue(AnimationContentWidthRequestProperty); set => SetValue(AnimationContentWidthRequestProperty, value); }
        public double AnimationContentHeightRequest { get => (double)GetValue(AnimationContentHeightRequestProperty); set => SetValue(AnimationContentHeightRequestProperty, value); }
    }

    /// <summary>A check box; a touch (the console host's tap) toggles it.</summary>
    public class RadCheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(RadCheckBox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadCheckBox)b).IsCheckedChanged?.Invoke(b, new IsCheckedChangedEventArgs((bool?)o, (bool?)n)));
        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public event EventHandler<IsCheckedChangedEventArgs> IsCheckedChanged;
        /// <summary>The box as the screen shows it.</summary>
        public string Text => IsChecked == true ? "[x]" : IsChecked == null ? "[-]" : "[ ]";
        public void SendTapped() { if (IsEnabled) IsChecked = IsChecked != true; }
    }

    /// <summary>Main content with a drawer shown beside it while IsOpen (the drawer's views are shown only then).</summary>
    [ContentProperty(nameof(MainContent))]
    public class RadSideDrawer : ContentView
    {
        /// <summary>
        /// Arrange always puts the drawer slot above the main content in a vertical stack, and
        /// shows it only while IsOpen.
        /// </summary>
        public static readonly BindableProperty MainContentProperty = BindableProperty.Create(nameof(MainContent), typeof(View), typeof(RadSideDrawer), null, propertyChanged: (b, o, n) => ((RadSideDrawer)b).Arrange());
        public static readonly BindableProperty DrawerContentProperty = BindableProperty.Create(nameof(DrawerContent), typeof(View), typeof(RadSideDrawer), null, propertyChanged: (b, o, n) => ((RadSideDrawer)b).Arrange());
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(RadSideDrawer), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadSideDrawer)b).Arrange());
        readonly StackLayout host = new StackLayout();
        readonly ContentView drawerSlot = new ContentView { IsVisible = false };
        public RadSideDrawer() { Content = host; }
        public View MainContent { get => (View)GetValue(MainContentProperty); set => SetValue(MainContentProperty, value); }
        public View DrawerContent { get => (View)GetValue(DrawerContentProperty); set => SetValue(DrawerContentProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        /// <summary>
        /// DrawerLocation, DrawerTransitionType, DrawerTransitionFadeOpacity and DrawerLength are
        /// never read, so there is no side placement, transition or sizing, all of which Telerik's
        /// drawer applies.
        /// </summary>
        public SideDrawerLocation DrawerLocation { get; set; }
        public SideDrawerTransitionType DrawerTransitionType { get; set; }
        public double DrawerTransitionFadeOpacity { get; set; }
        public double DrawerLength { get; set; }

        void Arrange()
        {
            drawerSlot.Content = DrawerContent;
            drawerSlot.IsVisible = IsOpen;
            host.Children.Clear();
            host.Children.Add(drawerSlot);
            if (MainContent != null) host.Children.Add(MainContent);
        }
    }

    /// <summary>
    /// A popup attached to a view (RadPopup.Popup); while IsOpen its content is shown by the console host above the page
    /// (as an overlay page), and back closes it.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class RadPopup : BindableObject
    {
        public static readonly BindableProperty PopupProperty = BindableProperty.CreateAttached("Popup", typeof(RadPopup), typeof(RadPopup), null,
            propertyChanged: (b, o, n) => { if (n is RadPopup p) { p.owner = b as Element; p.BindingContext = b.BindingContext; b.BindingContextChanged += (s, e) => p.BindingContext = b.BindingContext; } });
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(RadPopup), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadPopup)b).Show((bool)n));
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(RadPopup));
        public static RadPopup GetPopup(BindableObject b) => (RadPopup)b.GetValue(PopupProperty);
        public static void SetPopup(BindableObject b, RadPopup value) => b.SetValue(PopupProperty, value);

        Element owner;
        ContentPage page;
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        /// <summary>
        /// IsModal and OutsideBackgroundColor are stored but never read. An open popup closes only
        /// through IsOpen or the host's back, and no dimmed background is drawn.
        /// </summary>
        public bool IsModal { get; set; }
        public Color OutsideBackgroundColor { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (Content != null && page == null) Content.BindingContext = BindingContext;
            if (page != null) page.BindingContext = BindingContext;
        }

        void Show(bool open)
        {
            if (open)
            {
                if (page != null) return;
                page = new ContentPage { Title = (owner as Page)?.Title ?? "popup", Content = Content, BindingContext = BindingContext };
                ConsoleHost.Overlays.Add(page);
                var previous = ConsoleHost.OverlayBack;
                ConsoleHost.OverlayBack = top => { if (top == page) IsOpen = false; else if (previous != null) previous(top); else ConsoleHost.Overlays.Remove(top); };
            }
            else if (page != null)
            {
                ConsoleHost.Overlays.Remove(page);
                page.Content = null;
                page = null;
            }
        }
    }

    /// <summary>A tab's header (its Text is what the tab strip shows).</summary>
    public class TabViewHeaderItem : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TabViewHeaderItem));
        /// <summary>
        /// TextColor and ControlTemplate are not used; the tab strip shows each header as a plain
        /// Button with the Caption text.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TabViewHeaderItem), Color.Default);
        public static readonly BindableProperty ControlTemplateProperty = BindableProperty.Create(nameof(ControlTemplate), typeof(ControlTemplate), typeof(TabViewHeaderItem));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public ControlTemplate ControlTemplate { get => (ControlTemplate)GetValue(ControlTemplateProperty); set => SetValue(ControlTemplateProperty, value); }
    }

    /// <summary>One tab: a header and its content (shown while the tab is selected).</summary>
    [ContentProperty(nameof(Content))]
    public class TabViewItem : ContentView
    {
        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(TabViewItem));
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabViewItem), false);
        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(TabViewHeaderItem), typeof(TabViewItem));
        public TabViewHeaderItem Header { get => (TabViewHeaderItem)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
        internal string Caption => Header?.Text ?? HeaderText ?? StyleId;
    }

    /// <summary>Tabs: a strip of header buttons (tap one to select it) and the selected tab's content.</summary>
    [ContentProperty(nameof(Items))]
    public class RadTabView : ContentView
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(TabViewItem), typeof(RadTabView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadTabView)b).Arrange());
        readonly StackLayout host = new StackLayout();
        readonly StackLayout strip = new StackLayout { Orientation = StackOrientation.Horizontal };
        readonly StackLayout current = new StackLayout();
        readonly StackLayout others = new StackLayout { IsVisible = false };
        public RadTabView()
        {
            var items = new ObservableCollection<TabViewItem>();
            items.CollectionChanged += (s, e) =>
            {
                foreach (TabViewItem i in e.NewItems ?? new TabViewItem[0]) i.PropertyChanged += ItemChanged;
                foreach (TabViewItem i in e.OldItems ?? new TabViewItem[0]) { i.PropertyChanged -= ItemChanged; current.Children.Remove(i); others.Children.Remove(i); }
                if (SelectedItem != null && !Items.Contains(SelectedItem)) SelectedItem = null;
                Arrange();
            };
            Items = items;
            Content = host;
        }

        void ItemChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsEnabled) || e.PropertyName == nameof(IsVisible) || e.PropertyName == nameof(TabViewItem.HeaderText) || e.PropertyName == nameof(TabViewItem.Header)) Arrange();
        }

        public IList<TabViewItem> Items { get; }
        public TabViewItem SelectedItem { get => (TabViewItem)GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public TabViewHeaderPosition HeaderPosition { get; set; }
        /// <summary>
        /// IsContentPreserved is never read: unselected tabs always stay attached in the hidden
        /// others layout, whatever its value.
        /// </summary>
        public bool IsContentPreserved { get; set; }

        void Arrange()
        {
            var shown = Items.Where(i => i.IsVisible).ToList();
            var selected = SelectedItem != null && shown.Contains(SelectedItem) ? SelectedItem : shown.FirstOrDefault(i => i.IsEnabled);
            strip.Children.Clear();
            foreach (var item in shown)
            {
                var tab = item;
                var b = new Button { Text = tab.Caption, IsEnabled = tab.IsEnabled };
                b.Clicked += (s, e) => SelectedItem = tab;
                strip.Children.Add(b);
                tab.IsSelected = tab == selected;
            }
            foreach (var item in Items)
            {
                var target = item == selected ? current : others;
                if (item.Parent != target) { (item.Parent as StackLayout)?.Children.Remove(item); target.Children.Add(item); }
            }
            host.Children.Clear();
            if (HeaderPosition == TabViewHeaderPosition.Top) host.Children.Add(strip);
            host.Children.Add(current);
            host.Children.Add(others);
            if (HeaderPosition == TabViewHeaderPosition.Bottom) host.Children.Add(strip);
        }
    }
}
