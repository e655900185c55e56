// Stand-in for Xamarin.Forms (the UI framework and its renderer, not rebuilt): layouts and controls, holding their values for the console host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    internal static class BP
    {
        public static BindableProperty Create<TOwner, T>(string name, T defaultValue = default, BindingMode mode = BindingMode.OneWay,
            BindableProperty.BindingPropertyChangedDelegate changed = null)
            => BindableProperty.Create(name, typeof(T), typeof(TOwner), defaultValue, mode, propertyChanged: changed);
    }

    /// <summary>Children list that parents its items to an owner element.</summary>
    public class ElementCollection<T> : ObservableCollection<T> where T : Element
    {
        readonly Element owner;
        public ElementCollection(Element owner) { this.owner = owner; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); owner.AddLogicalChild(item); }
        protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); owner.RemoveLogicalChild(item); }
        protected override void SetItem(int index, T item) { owner.RemoveLogicalChild(this[index]); base.SetItem(index, item); owner.AddLogicalChild(item); }
        protected override void ClearItems() { var items = this.ToList(); base.ClearItems(); foreach (var i in items) owner.RemoveLogicalChild(i); }
    }

    public interface IViewContainer<T> where T : VisualElement { IList<T> Children { get; } }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BP.Create<Layout, Thickness>(nameof(Padding));
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsClippedToBounds { get; set; }
        /// <summary>
        /// An empty body in this stub, so nothing is measured or arranged. In Xamarin.Forms this
        /// invalidates the layout and lays out its children again.
        /// </summary>
        public void ForceLayout() { }
        /// <summary>
        /// Does nothing in this stub, so the order of the Children list stays as it is.
        /// Xamarin.Forms moves the child to the end of that list, which draws it above its
        /// siblings.
        /// </summary>
        public void RaiseChild(View view) { }
        /// <summary>
        /// Does nothing in this stub. Xamarin.Forms moves the child to the start of the children
        /// order, which draws it below its siblings.
        /// </summary>
        public void LowerChild(View view) { }
    }

    [ContentProperty(nameof(Children))]
    public abstract class Layout<T> : Layout, IViewContainer<T> where T : View
    {
        protected Layout() { Children = CreateChildren(); }
        internal virtual IList<T> CreateChildren() => new ElementCollection<T>(this);
        public IList<T> Children { get; }
    }

    public enum StackOrientation { Vertical, Horizontal }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BP.Create<StackLayout, StackOrientation>(nameof(Orientation));
        public static readonly BindableProperty SpacingProperty = BP.Create<StackLayout, double>(nameof(Spacing), 6.0);
        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public class AbsoluteLayout : Layout<View>
    {
        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout), default(Rectangle));
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout), AbsoluteLayoutFlags.None);
        public static void SetLayoutBounds(BindableObject b, Rectangle r) => b.SetValue(LayoutBoundsProperty, r);
        public static void SetLayoutFlags(BindableObject b, AbsoluteLayoutFlags f) => b.SetValue(LayoutFlagsProperty, f);
    }

    [Flags] public enum AbsoluteLayoutFlags { None = 0, XProportional = 1, YProportional = 2, WidthProportional = 4, HeightProportional = 8, PositionProportional = 3, SizeProportional = 12, All = 15 }

    public enum GridUnitType { Absolute, Star, Auto }
    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
        public bool IsStar => GridUnitType == GridUnitType.Star;
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
        public override string ToString() => IsAuto ? "Auto" : IsStar ? Value + "*" : Value.ToString();
    }

    public sealed class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BP.Create<RowDefinition, GridLength>(nameof(Height), GridLength.Star);
        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public sealed class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BP.Create<ColumnDefinition, GridLength>(nameof(Width), GridLength.Star);
        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    }
    public sealed class RowDefinitionCollection : List<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : List<ColumnDefinition> { }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty RowSpacingProperty = BP.Create<Grid, double>(nameof(RowSpacing), 6.0);
        public static readonly BindableProperty ColumnSpacingProperty = BP.Create<Grid, double>(nameof(ColumnSpacing), 6.0);

        internal override IList<View> CreateChildren() => new GridChildren(this);
        public new IGridList<View> Children => (IGridList<View>)base.Children;
        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

        public static int GetRow(BindableObject b) => (int)b.GetValue(RowProperty);
        public static int GetColumn(BindableObject b) => (int)b.GetValue(ColumnProperty);
        public static int GetRowSpan(BindableObject b) => (int)b.GetValue(RowSpanProperty);
        public static int GetColumnSpan(BindableObject b) => (int)b.GetValue(ColumnSpanProperty);
        public static void SetRow(BindableObject b, int value) => b.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject b, int value) => b.SetValue(ColumnProperty, value);
        public static void SetRowSpan(BindableObject b, int value) => b.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(BindableObject b, int value) => b.SetValue(ColumnSpanProperty, value);

        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);
            void Add(View view, int left, int right, int top, int bottom);
        }

        sealed class GridChildren : ElementCollection<View>, IGridList<View>
        {
            public GridChildren(Element owner) : base(owner) { }
            public void Add(View view, int left, int top) { SetColumn(view, left); SetRow(view, top); Add(view); }
            /// <summary>
            /// Here a span of zero or less is raised to 1 through Math.Max, and no argument is
            /// checked. Xamarin.Forms throws ArgumentOutOfRangeException when left or top is
            /// negative, or when right is not greater than left or bottom is not greater than top.
            /// </summary>
            public void Add(View view, int left, int right, int top, int bottom)
            { SetColumn(view, left); SetRow(view, top); SetColumnSpan(view, Math.Max(1, right - left)); SetRowSpan(view, Math.Max(1, bottom - top)); Add(view); }
        }
    }

    [ContentProperty(nameof(Content))]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BP.Create<ContentView, View>(nameof(Content), changed: (b, o, n) =>
        { ((Element)b).RemoveLogicalChild((Element)o); ((Element)b).AddLogicalChild((Element)n); });
        /// <summary>
        /// This stub only stores the template and never applies it to build the view's visual tree.
        /// Xamarin.Forms applies it.
        /// </summary>
        public static readonly BindableProperty ControlTemplateProperty = BP.Create<ContentView, ControlTemplate>(nameof(ControlTemplate));
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ControlTemplate ControlTemplate { get => (ControlTemplate)GetValue(ControlTemplateProperty); set => SetValue(ControlTemplateProperty, value); }
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BP.Create<Frame, Color>(nameof(BorderColor), Color.Default);
        public static readonly BindableProperty HasShadowProperty = BP.Create<Frame, bool>(nameof(HasShadow), true);
        public static readonly BindableProperty CornerRadiusProperty = BP.Create<Frame, float>(nameof(CornerRadius), -1f);
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }
    public enum ScrollToPosition { MakeVisible, Start, Center, End }
    public enum ScrollBarVisibility { Default, Always, Never }

    [ContentProperty(nameof(Content))]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BP.Create<ScrollView, View>(nameof(Content), changed: (b, o, n) =>
        { ((Element)b).RemoveLogicalChild((Element)o); ((Element)b).AddLogicalChild((Element)n); });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ScrollOrientation Orientation { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        /// <summary>
        /// Returns an already completed task without scrolling, and keeps no scroll position.
        /// Xamarin.Forms scrolls the content and completes the task once the scroll ends.
        /// </summary>
        public Task ScrollToAsync(double x, double y, bool animated) => Task.CompletedTask;
        /// <summary>
        /// Completes at once here without bringing the element into view. Xamarin.Forms scrolls
        /// until the element sits at the requested position.
        /// </summary>
        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated) => Task.CompletedTask;
    }

    public class RefreshView : ContentView
    {
        public static readonly BindableProperty IsRefreshingProperty = BP.Create<RefreshView, bool>(nameof(IsRefreshing), false, BindingMode.TwoWay);
        public static readonly BindableProperty CommandProperty = BP.Create<RefreshView, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Create<RefreshView, object>(nameof(CommandParameter));
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Color RefreshColor { get; set; }
        public event EventHandler Refreshing;
        internal void Refresh() { IsRefreshing = true; Refreshing?.Invoke(this, EventArgs.Empty); if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter); }
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = BP.Create<BoxView, Color>(nameof(Color), Color.Default);
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public CornerRadius CornerRadius { get; set; }
    }

    // ---------- text ----------

    public enum TextAlignment { Start, Center, End }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    [Flags] public enum TextDecorations { None = 0, Underline = 1, Strikethrough = 2 }
    public enum TextType { Text, Html }
    public enum TextTransform { None, Default, Lowercase, Uppercase }
    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }

    [ContentProperty(nameof(Text))]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BP.Create<Label, string>(nameof(Text));
        public static readonly BindableProperty FormattedTextProperty = BP.Create<Label, FormattedString>(nameof(FormattedText), changed: (b, o, n) =>
        { ((Element)b).RemoveLogicalChild((Element)o); ((Element)b).AddLogicalChild((Element)n); });
        public static readonly BindableProperty TextColorProperty = BP.Create<Label, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BP.Create<Label, double>(nameof(FontSize), -1.0);
        public static readonly BindableProperty FontAttributesProperty = BP.Create<Label, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty FontFamilyProperty = BP.Create<Label, string>(nameof(FontFamily));
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BP.Create<Label, TextAlignment>(nameof(HorizontalTextAlignment));
        public static readonly BindableProperty VerticalTextAlignmentProperty = BP.Create<Label, TextAlignment>(nameof(VerticalTextAlignment));
        public static readonly BindableProperty LineBreakModeProperty = BP.Create<Label, LineBreakMode>(nameof(LineBreakMode), LineBreakMode.WordWrap);
        public static readonly BindableProperty TextDecorationsProperty = BP.Create<Label, TextDecorations>(nameof(TextDecorations));
        public static readonly BindableProperty MaxLinesProperty = BP.Create<Label, int>(nameof(MaxLines), -1);
        public static readonly BindableProperty PaddingProperty = BP.Create<Label, Thickness>(nameof(Padding));
        public static readonly BindableProperty TextTypeProperty = BP.Create<Label, TextType>(nameof(TextType));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
        public int MaxLines { get => (int)GetValue(MaxLinesProperty); set => SetValue(MaxLinesProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public TextType TextType { get => (TextType)GetValue(TextTypeProperty); set => SetValue(TextTypeProperty, value); }
    }

    [ContentProperty(nameof(Spans))]
    public class FormattedString : Element
    {
        public FormattedString() { Spans = new ElementCollection<Span>(this); }
        public IList<Span> Spans { get; }
        public override string ToString() => string.Concat(Spans.Select(s => s.Text));
        public static implicit operator FormattedString(string text) { var f = new FormattedString(); f.Spans.Add(new Span { Text = text }); return f; }
    }

    [ContentProperty(nameof(Text))]
    public class Span : Element
    {
        public static readonly BindableProperty TextProperty = BP.Create<Span, string>(nameof(Text));
        public static readonly BindableProperty TextColorProperty = BP.Create<Span, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontAttributesProperty = BP.Create<Span, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty FontSizeProperty = BP.Create<Span, double>(nameof(FontSize), -1.0);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers { get; } = new List<IGestureRecognizer>();
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BP.Create<Button, string>(nameof(Text));
        public static readonly BindableProperty CommandProperty = BP.Create<Button, ICommand>(nameof(Command), changed: (b, o, n) => ((Button)b).CommandChanged((ICommand)o, (ICommand)n));
        public static readonly BindableProperty CommandParameterProperty = BP.Create<Button, object>(nameof(CommandParameter));
        public static readonly BindableProperty TextColorProperty = BP.Create<Button, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BP.Create<Button, double>(nameof(FontSize), -1.0);
        public static readonly BindableProperty FontAttributesProperty = BP.Create<Button, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty FontFamilyProperty = BP.Create<Button, string>(nameof(FontFamily));
        public static readonly BindableProperty ImageSourceProperty = BP.Create<Button, ImageSource>(nameof(ImageSource));
        public static readonly BindableProperty CornerRadiusProperty = BP.Create<Button, int>(nameof(CornerRadius), -1);
        public static readonly BindableProperty BorderColorProperty = BP.Create<Button, Color>(nameof(BorderColor), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = BP.Create<Button, double>(nameof(BorderWidth), -1.0);
        public static readonly BindableProperty PaddingProperty = BP.Create<Button, Thickness>(nameof(Padding));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public TextTransform TextTransform { get; set; }
        public event EventHandler Clicked;
        public event EventHandler Pressed;
        public event EventHandler Released;

        void CommandChanged(ICommand o, ICommand n)
        {
            if (o != null) o.CanExecuteChanged -= OnCanExecuteChanged;
            if (n != null) n.CanExecuteChanged += OnCanExecuteChanged;
        }
        /// <summary>
        /// An empty handler in this stub, so a change in the command's CanExecute leaves IsEnabled
        /// as it is, and CanClick checks it only at click time. Xamarin.Forms updates the button's
        /// enabled state when CanExecuteChanged is raised.
        /// </summary>
        void OnCanExecuteChanged(object s, EventArgs e) { }
        internal bool CanClick => IsEnabled && (Command == null || Command.CanExecute(CommandParameter));

        /// <summary>
        /// In this stub one call raises Pressed, then Clicked, then runs Command, then raises
        /// Released. Xamarin.Forms raises Pressed and Released from separate SendPressed and
        /// SendReleased calls, not from SendClicked.
        /// </summary>
        public void SendClicked()
        {
            if (!CanClick) return;
            Pressed?.Invoke(this, EventArgs.Empty);
            Clicked?.Invoke(this, EventArgs.Empty);
            Command?.Execute(CommandParameter);
            Released?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ImageButton : View
    {
        public static readonly BindableProperty SourceProperty = BP.Create<ImageButton, ImageSource>(nameof(Source));
        public static readonly BindableProperty CommandProperty = BP.Create<ImageButton, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Create<ImageButton, object>(nameof(CommandParameter));
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Aspect Aspect { get; set; }
        public Thickness Padding { get; set; }
        public Color BorderColor { get; set; }
        public double BorderWidth { get; set; }
        public int CornerRadius { get; set; }
        public event EventHandler Clicked;
        public void SendClicked() { if (!IsEnabled) return; Clicked?.Invoke(this, EventArgs.Empty); if (Command?.CanExecute(CommandParameter) ?? false) Command.Execute(CommandParameter); }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }
    public class Keyboard
    {
        readonly string name;
        Keyboard(string name) { this.name = name; }
        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Email { get; } = new Keyboard("Email");
        public static Keyboard Numeric { get; } = new Keyboard("Numeric");
        public static Keyboard Telephone { get; } = new Keyboard("Telephone");
        public static Keyboard Text { get; } = new Keyboard("Text");
        public static Keyboard Url { get; } = new Keyboard("Url");
        public static Keyboard Chat { get; } = new Keyboard("Chat");
        public static Keyboard Plain { get; } = new Keyboard("Plain");
        /// <summary>
        /// Ignores the flags and returns Default in this stub. Xamarin.Forms returns a custom
        /// keyboard that carries the given flags.
        /// </summary>
        public static Keyboard Create(KeyboardFlags flags) => Default;
        public override string ToString() => name;
    }

    [Flags] public enum KeyboardFlags { None = 0, CapitalizeSentence = 1, Spellcheck = 2, Suggestions = 4, CapitalizeWord = 8, CapitalizeCharacter = 16, CapitalizeNone = 32, All = -1 }
    public enum ReturnType { Default, Done, Go, Next, Search, Send }
    public enum ClearButtonVisibility { Never, WhileEditing }

    public abstract class InputView : View
    {
        public static readonly BindableProperty TextProperty = BP.Create<InputView, string>(nameof(Text), null, BindingMode.TwoWay,
            (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty PlaceholderProperty = BP.Create<InputView, string>(nameof(Placeholder));
        public static readonly BindableProperty PlaceholderColorProperty = BP.Create<InputView, Color>(nameof(PlaceholderColor), Color.Default);
        public static readonly BindableProperty TextColorProperty = BP.Create<InputView, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BP.Create<InputView, double>(nameof(FontSize), -1.0);
        public static readonly BindableProperty FontFamilyProperty = BP.Create<InputView, string>(nameof(FontFamily));
        public static readonly BindableProperty FontAttributesProperty = BP.Create<InputView, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty KeyboardProperty = BP.Create<InputView, Keyboard>(nameof(Keyboard), Keyboard.Default);
        public static readonly BindableProperty MaxLengthProperty = BP.Create<InputView, int>(nameof(MaxLength), int.MaxValue);
        public static readonly BindableProperty IsReadOnlyProperty = BP.Create<InputView, bool>(nameof(IsReadOnly));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
        public bool IsSpellCheckEnabled { get; set; }
        public bool IsTextPredictionEnabled { get; set; }
        public TextTransform TextTransform { get; set; }
        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class Entry : InputView
    {
        public static readonly BindableProperty IsPasswordProperty = BP.Create<Entry, bool>(nameof(IsPassword));
        public static readonly BindableProperty ReturnCommandProperty = BP.Create<Entry, ICommand>(nameof(ReturnCommand));
        public static readonly BindableProperty ReturnCommandParameterProperty = BP.Create<Entry, object>(nameof(ReturnCommandParameter));
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BP.Create<Entry, TextAlignment>(nameof(HorizontalTextAlignment));
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public ICommand ReturnCommand { get => (ICommand)GetValue(ReturnCommandProperty); set => SetValue(ReturnCommandProperty, value); }
        public object ReturnCommandParameter { get => GetValue(ReturnCommandParameterProperty); set => SetValue(ReturnCommandParameterProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get; set; }
        public ReturnType ReturnType { get; set; }
        public ClearButtonVisibility ClearButtonVisibility { get; set; }
        public int CursorPosition { get; set; }
        public int SelectionLength { get; set; }
        public event EventHandler Completed;
        public void SendCompleted() { Completed?.Invoke(this, EventArgs.Empty); if (ReturnCommand?.CanExecute(ReturnCommandParameter) ?? false) ReturnCommand.Execute(ReturnCommandParameter); }
    }

    public enum EditorAutoSizeOption { Disabled, TextChanges }

    public class Editor : InputView
    {
        public EditorAutoSizeOption AutoSize { get; set; }
        public event EventHandler Completed;
        public void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public class SearchBar : InputView
    {
        public static readonly BindableProperty SearchCommandProperty = BP.Create<SearchBar, ICommand>(nameof(SearchCommand));
        public static readonly BindableProperty SearchCommandParameterProperty = BP.Create<SearchBar, object>(nameof(SearchCommandParameter));
        public ICommand SearchCommand { get => (ICommand)GetValue(SearchCommandProperty); set => SetValue(SearchCommandProperty, value); }
        public object SearchCommandParameter { get => GetValue(SearchCommandParameterProperty); set => SetValue(SearchCommandParameterProperty, value); }
        public Color CancelButtonColor { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public event EventHandler SearchButtonPressed;
        public void OnSearchButtonPressed()
        {
            var p = SearchCommandParameter ?? Text;
            if (SearchCommand?.CanExecute(p) ?? false) SearchCommand.Execute(p);
            SearchButtonPressed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BP.Create<Switch, bool>(nameof(IsToggled), false, BindingMode.TwoWay,
            (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));
        public static readonly BindableProperty OnColorProperty = BP.Create<Switch, Color>(nameof(OnColor), Color.Default);
        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
        public Color OnColor { get => (Color)GetValue(OnColorProperty); set => SetValue(OnColorProperty, value); }
        public static readonly BindableProperty ThumbColorProperty = BP.Create<Switch, Color>(nameof(ThumbColor), Color.Default);
        public Color ThumbColor { get => (Color)GetValue(ThumbColorProperty); set => SetValue(ThumbColorProperty, value); }
        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public class CheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BP.Create<CheckBox, bool>(nameof(IsChecked), false, BindingMode.TwoWay,
            (b, o, n) => ((CheckBox)b).CheckedChanged?.Invoke(b, new CheckedChangedEventArgs((bool)n)));
        public static readonly BindableProperty ColorProperty = BP.Create<CheckBox, Color>(nameof(Color), Color.Default);
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
    }

    public class RadioButton : View
    {
        public static readonly BindableProperty IsCheckedProperty = BP.Create<RadioButton, bool>(nameof(IsChecked), false, BindingMode.TwoWay,
            (b, o, n) => ((RadioButton)b).OnCheckedChanged((bool)n));
        public static readonly BindableProperty ContentProperty = BP.Create<RadioButton, object>(nameof(Content));
        public static readonly BindableProperty ValueProperty = BP.Create<RadioButton, object>(nameof(Value));
        public static readonly BindableProperty GroupNameProperty = BP.Create<RadioButton, string>(nameof(GroupName));
        public static readonly BindableProperty TextColorProperty = BP.Create<RadioButton, Color>(nameof(TextColor), Color.Default);
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public string GroupName { get => (string)GetValue(GroupNameProperty); set => SetValue(GroupNameProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        void OnCheckedChanged(bool value)
        {
            if (value)
            {
                Element root = this; while (root.Parent != null && !(root is Page)) root = root.Parent;
                foreach (var other in Descendants(root).OfType<RadioButton>())
                    if (other != this && other.GroupName == GroupName && (GroupName != null || other.Parent == Parent)) other.IsChecked = false;
            }
            CheckedChanged?.Invoke(this, new CheckedChangedEventArgs(value));
        }
        static IEnumerable<Element> Descendants(Element e) => e.LogicalChildren.SelectMany(c => new[] { c }.Concat(Descendants(c)));
    }

    public class DateChangedEventArgs : EventArgs
    {
        public DateChangedEventArgs(DateTime oldDate, DateTime newDate) { OldDate = oldDate; NewDate = newDate; }
        public DateTime OldDate { get; }
        public DateTime NewDate { get; }
    }

    public class DatePicker : View
    {
        /// <summary>
        /// The date is stored exactly as given here, with no coercion. Xamarin.Forms coerces Date
        /// to its date part and clamps it between MinimumDate and MaximumDate.
        /// </summary>
        public static readonly BindableProperty DateProperty = BP.Create<DatePicker, DateTime>(nameof(Date), DateTime.Today, BindingMode.TwoWay,
            (b, o, n) => ((DatePicker)b).DateSelected?.Invoke(b, new DateChangedEventArgs((DateTime)o, (DateTime)n)));
        public static readonly BindableProperty FormatProperty = BP.Create<DatePicker, string>(nameof(Format), "d");
        public static readonly BindableProperty MinimumDateProperty = BP.Create<DatePicker, DateTime>(nameof(MinimumDate), new DateTime(1900, 1, 1));
        public static readonly BindableProperty MaximumDateProperty = BP.Create<DatePicker, DateTime>(nameof(MaximumDate), new DateTime(2100, 12, 31));
        public static readonly BindableProperty TextColorProperty = BP.Create<DatePicker, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BP.Create<DatePicker, double>(nameof(FontSize), -1.0);
        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
        public DateTime MaximumDate { get => (DateTime)GetValue(MaximumDateProperty); set => SetValue(MaximumDateProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public event EventHandler<DateChangedEventArgs> DateSelected;
    }

    public class Picker : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BP.Create<Picker, IList>(nameof(ItemsSource));
        /// <summary>
        /// This stub keeps any index, even one outside the list, and IndexChanged then maps it to a
        /// null SelectedItem. Xamarin.Forms coerces SelectedIndex into the range from -1 to the
        /// last item index.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BP.Create<Picker, int>(nameof(SelectedIndex), -1, BindingMode.TwoWay, (b, o, n) => ((Picker)b).IndexChanged());
        public static readonly BindableProperty SelectedItemProperty = BP.Create<Picker, object>(nameof(SelectedItem), null, BindingMode.TwoWay, (b, o, n) => ((Picker)b).ItemChanged());
        public static readonly BindableProperty TitleProperty = BP.Create<Picker, string>(nameof(Title));
        public static readonly BindableProperty TextColorProperty = BP.Create<Picker, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BP.Create<Picker, double>(nameof(FontSize), -1.0);
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public IList<string> Items { get; } = new List<string>();
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public BindingBase ItemDisplayBinding { get; set; }
        public event EventHandler SelectedIndexChanged;

        internal IList Options => ItemsSource ?? (IList)Items.ToList();
        internal string Display(object item)
        {
            if (item == null || !(ItemDisplayBinding is Binding b)) return item?.ToString();
            var p = BindingExpression.FindProperty(item.GetType(), b.Path);
            return p?.GetValue(item)?.ToString() ?? item.ToString();
        }
        bool syncing;
        void IndexChanged()
        {
            if (!syncing) { syncing = true; var o = Options; SelectedItem = SelectedIndex >= 0 && SelectedIndex < o.Count ? o[SelectedIndex] : null; syncing = false; }
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }
        void ItemChanged() { if (!syncing) { syncing = true; SelectedIndex = Options.IndexOf(SelectedItem); syncing = false; } }
    }

    public class ActivityIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = BP.Create<ActivityIndicator, bool>(nameof(IsRunning));
        public static readonly BindableProperty ColorProperty = BP.Create<ActivityIndicator, Color>(nameof(Color), Color.Default);
        public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class ProgressBar : View
    {
        /// <summary>
        /// The value is stored without clamping in this stub. Xamarin.Forms coerces Progress into
        /// the range 0 to 1.
        /// </summary>
        public static readonly BindableProperty ProgressProperty = BP.Create<ProgressBar, double>(nameof(Progress));
        public static readonly BindableProperty ProgressColorProperty = BP.Create<ProgressBar, Color>(nameof(ProgressColor), Color.Default);
        public double Progress { get => (double)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }
        public Color ProgressColor { get => (Color)GetValue(ProgressColorProperty); set => SetValue(ProgressColorProperty, value); }
        /// <summary>
        /// Sets Progress at once and ignores length and easing. Xamarin.Forms animates to the value
        /// over length milliseconds with the given easing.
        /// </summary>
        public Task<bool> ProgressTo(double value, uint length, Easing easing) { Progress = value; return Task.FromResult(true); }
    }

    // ---------- images ----------

    public enum Aspect { AspectFit, AspectFill, Fill }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BP.Create<Image, ImageSource>(nameof(Source));
        public static readonly BindableProperty AspectProperty = BP.Create<Image, Aspect>(nameof(Aspect));
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        /// <summary>
        /// Always false here. In Xamarin.Forms this reflects whether the source is still loading.
        /// </summary>
        public bool IsLoading => false;
    }
    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = _ => Task.FromResult(stream()) };
        /// <summary>
        /// Makes a file source named after the resource and ignores the assembly in this stub.
        /// Xamarin.Forms reads the embedded resource stream from the assembly.
        /// </summary>
        public static ImageSource FromResource(string resource, System.Reflection.Assembly sourceAssembly = null) => new FileImageSource { File = resource };
        public static implicit operator ImageSource(string source) => Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? FromUri(uri) : FromFile(source);
        public static implicit operator ImageSource(Uri uri) => FromUri(uri);
        /// <summary>
        /// Always false here, even for a FileImageSource with no File. Xamarin.Forms reports a file
        /// source as empty when its File is null or empty.
        /// </summary>
        public virtual bool IsEmpty => false;
    }

    public sealed class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = BP.Create<FileImageSource, string>(nameof(File));
        public string File { get => (string)GetValue(FileProperty); set => SetValue(FileProperty, value); }
        public static implicit operator FileImageSource(string file) => new FileImageSource { File = file };
        public static implicit operator string(FileImageSource file) => file?.File;
        public override string ToString() => File;
    }

    public sealed class UriImageSource : ImageSource
    {
        public static readonly BindableProperty UriProperty = BP.Create<UriImageSource, Uri>(nameof(Uri));
        public Uri Uri { get => (Uri)GetValue(UriProperty); set => SetValue(UriProperty, value); }
        public bool CachingEnabled { get; set; } = true;
        public TimeSpan CacheValidity { get; set; } = TimeSpan.FromDays(1);
        public override string ToString() => Uri?.ToString();
    }

    public class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }
        public override string ToString() => "(stream)";
    }

    public class FontImageSource : ImageSource
    {
        public static readonly BindableProperty GlyphProperty = BP.Create<FontImageSource, string>(nameof(Glyph));
        public static readonly BindableProperty ColorProperty = BP.Create<FontImageSource, Color>(nameof(Color), Color.Default);
        public static readonly BindableProperty FontFamilyProperty = BP.Create<FontImageSource, string>(nameof(FontFamily));
        public static readonly BindableProperty SizeProperty = BP.Create<FontImageSource, double>(nameof(Size), 30.0);
        public string Glyph { get => (string)GetValue(GlyphProperty); set => SetValue(GlyphProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public double Size { get => (double)GetValue(SizeProperty); set => SetValue(SizeProperty, value); }
        public override string ToString() => Glyph;
    }

    // ---------- web ----------
    public abstract class WebViewSource : BindableObject
    {
        public static implicit operator WebViewSource(string url) => new UrlWebViewSource { Url = url };
        public static implicit operator WebViewSource(Uri url) => new UrlWebViewSource { Url = url?.AbsoluteUri };
    }

    public class UrlWebViewSource : WebViewSource
    {
        public static readonly BindableProperty UrlProperty = BP.Create<UrlWebViewSource, string>(nameof(Url));
        public string Url { get => (string)GetValue(UrlProperty); set => SetValue(UrlProperty, value); }
        public override string ToString() => Url;
    }

    public class HtmlWebViewSource : WebViewSource
    {
        public static readonly BindableProperty HtmlProperty = BP.Create<HtmlWebViewSource, string>(nameof(Html));
        public static readonly BindableProperty BaseUrlProperty = BP.Create<HtmlWebViewSource, string>(nameof(BaseUrl));
        public string Html { get => (string)GetValue(HtmlProperty); set => SetValue(HtmlProperty, value); }
        public string BaseUrl { get => (string)GetValue(BaseUrlProperty); set => SetValue(BaseUrlProperty, value); }
        public override string ToString() => Html;
    }

    public enum WebNavigationEvent { Back = 1, Forward, NewPage, Refresh }
    public enum WebNavigationResult { Success = 1, Cancel, Timeout, Failure }

    public class WebNavigationEventArgs : EventArgs
    {
        protected WebNavigationEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url) { NavigationEvent = navigationEvent; Source = source; Url = url; }
        public WebNavigationEvent NavigationEvent { get; }
        public WebViewSource Source { get; }
        public string Url { get; }
    }

    public class WebNavigatingEventArgs : WebNavigationEventArgs
    {
        public WebNavigatingEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url) : base(navigationEvent, source, url) { }
        public bool Cancel { get; set; }
    }

    public class WebNavigatedEventArgs : WebNavigationEventArgs
    {
        public WebNavigatedEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url, WebNavigationResult result) : base(navigationEvent, source, url) { Result = result; }
        public WebNavigationResult Result { get; }
    }

    public class WebView : View
    {
        public static readonly BindableProperty SourceProperty = BP.Create<WebView, WebViewSource>(nameof(Source), changed: (b, o, n) => ((WebView)b).Load((WebViewSource)n));
        public WebViewSource Source { get => (WebViewSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public bool CanGoBack { get; private set; }
        /// <summary>
        /// Always false in this stub, and GoForward below does nothing, because no forward history
        /// is kept. Xamarin.Forms takes both from the platform web view.
        /// </summary>
        public bool CanGoForward => false;
        public event EventHandler<WebNavigatingEventArgs> Navigating;
        public event EventHandler<WebNavigatedEventArgs> Navigated;
        readonly Stack<WebViewSource> history = new Stack<WebViewSource>();
        internal override IEnumerable<BindableObject> ExtraInheritors() => Source == null ? base.ExtraInheritors() : base.ExtraInheritors().Append(Source);

        void Load(WebViewSource source)
        {
            if (source == null) return;
            var url = (source as UrlWebViewSource)?.Url ?? (source as HtmlWebViewSource)?.BaseUrl ?? "about:blank";
            // the page loads after the element is shown, as on the phone
            Device.BeginInvokeOnMainThread(() => Navigated?.Invoke(this, new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success)));
            // a page that posts its form when loaded (<body onload='document.forms[0].submit()'>) goes on to the form's action, as a browser does
            var m = System.Text.RegularExpressions.Regex.Match((source as HtmlWebViewSource)?.Html ?? "", @"onload=.document\.forms\[0\]\.submit\(\).*?<form[^>]*action=['""]([^'""]+)['""][^>]*>(.*?)</form>", System.Text.RegularExpressions.RegexOptions.Singleline);
            // No script runs in this stub, so a page moves on only when its HTML matches this one
            // form-submit pattern. Fields are read only where a name attribute is followed
            // directly by a value attribute. A Xamarin.Forms web view runs the page's scripts in
            // the platform browser engine.
            if (m.Success) Device.BeginInvokeOnMainThread(async () =>
            {
                var fields = System.Text.RegularExpressions.Regex.Matches(m.Groups[2].Value, @"name=['""]([^'""]*)['""] value=['""]([^'""]*)['""]")
                    .Cast<System.Text.RegularExpressions.Match>().Select(f => new KeyValuePair<string, string>(f.Groups[1].Value, f.Groups[2].Value));
                using (var http = new System.Net.Http.HttpClient())
                using (var response = await http.PostAsync(m.Groups[1].Value, new System.Net.Http.FormUrlEncodedContent(fields)))
                    Source = new HtmlWebViewSource { Html = await response.Content.ReadAsStringAsync(), BaseUrl = response.RequestMessage.RequestUri.ToString() };
            });
        }

        /// <summary>A link followed inside the page (the console host's tap on a link); returns false when the app cancelled it.</summary>
        public bool SendNavigating(string url)
        {
            var src = new UrlWebViewSource { Url = url };
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, src, url);
            Navigating?.Invoke(this, args);
            if (args.Cancel) return false;
            history.Push(Source); CanGoBack = true;
            SetValue(SourceProperty, src);
            return true;
        }

        public void GoBack() { if (history.Count > 0) { SetValue(SourceProperty, history.Pop()); CanGoBack = history.Count > 0; } }
        public void GoForward() { }
        public void Reload() => Load(Source);
        /// <summary>
        /// Returns null without running the script, and Eval below does nothing. Xamarin.Forms runs
        /// the script in the page and, for EvaluateJavaScriptAsync, returns its result.
        /// </summary>
        public Task<string> EvaluateJavaScriptAsync(string script) => Task.FromResult<string>(null);
        public void Eval(string script) { }
    }

    // ---------- gestures ----------

    public interface IGestureRecognizer { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BP.Create<TapGestureRecognizer, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Create<TapGestureRecognizer, object>(nameof(CommandParameter));
        public static readonly BindableProperty NumberOfTapsRequiredProperty = BP.Create<TapGestureRecognizer, int>(nameof(NumberOfTapsRequired), 1);
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int NumberOfTapsRequired { get => (int)GetValue(NumberOfTapsRequiredProperty); set => SetValue(NumberOfTapsRequiredProperty, value); }
        public event EventHandler Tapped;
        public void SendTapped(View sender)
        {
            if (Command?.CanExecute(CommandParameter) ?? false) Command.Execute(CommandParameter);
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
        }
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) { Parameter = parameter; }
        public object Parameter { get; }
    }

    public sealed class Easing
    {
        /// <summary>
        /// Every field here is a bare instance with no curve, and none of them can compute a value.
        /// In Xamarin.Forms each easing wraps a function that Ease applies to the animation's
        /// progress.
        /// </summary>
        public static readonly Easing Linear = new Easing(), SinIn = new Easing(), SinOut = new Easing(), SinInOut = new Easing(), CubicIn = new Easing(), CubicOut = new Easing(), CubicInOut = new Easing(), BounceIn = new Easing(), BounceOut = new Easing(), SpringIn = new Easing(), SpringOut = new Easing();
    }
}
