// Stand-in for Xamarin.CommunityToolkit (not served here): the members the app uses (C# markup, ObservableRangeCollection, Expander, ShadowEffect, toast).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>An ObservableCollection that adds or replaces many items with one change notification.</summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection() { }
        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection) { }

        public void AddRange(IEnumerable<T> collection, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Add)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            CheckReentrancy();
            var added = collection.ToList();
            if (added.Count == 0) return;
            int start = Count;
            foreach (var i in added) Items.Add(i);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(notificationMode == NotifyCollectionChangedAction.Reset
                ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)
                : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, start));
        }

        /// <summary>Clears the collection and adds the items, raising one Reset.</summary>
        public void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            CheckReentrancy();
            var items = collection.ToList();
            Items.Clear();
            foreach (var i in items) Items.Add(i);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class VisualElementExtensions
    {
        /// <summary>A toast: the console host shows it with the next screen.</summary>
        public static Task DisplayToastAsync(this VisualElement element, string message, int durationMilliseconds = 3000)
        {
            ConsoleHost.Notify(message);
            return Task.CompletedTask;
        }
    }
}

namespace Xamarin.CommunityToolkit.Behaviors
{
    internal static class NamespaceMarker { }
}

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>A drop shadow (visual only): the attached values are kept.</summary>
    public static class ShadowEffect
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.CreateAttached("Color", typeof(Color), typeof(ShadowEffect), Color.Default);
        public static readonly BindableProperty OpacityProperty = BindableProperty.CreateAttached("Opacity", typeof(double), typeof(ShadowEffect), 0.0);
        public static readonly BindableProperty RadiusProperty = BindableProperty.CreateAttached("Radius", typeof(double), typeof(ShadowEffect), -1.0);
        public static readonly BindableProperty OffsetXProperty = BindableProperty.CreateAttached("OffsetX", typeof(double), typeof(ShadowEffect), 0.0);
        public static readonly BindableProperty OffsetYProperty = BindableProperty.CreateAttached("OffsetY", typeof(double), typeof(ShadowEffect), 0.0);
        public static Color GetColor(BindableObject b) => (Color)b.GetValue(ColorProperty);
        public static void SetColor(BindableObject b, Color value) => b.SetValue(ColorProperty, value);
        public static double GetOpacity(BindableObject b) => (double)b.GetValue(OpacityProperty);
        public static void SetOpacity(BindableObject b, double value) => b.SetValue(OpacityProperty, value);
        public static double GetRadius(BindableObject b) => (double)b.GetValue(RadiusProperty);
        public static void SetRadius(BindableObject b, double value) => b.SetValue(RadiusProperty, value);
        public static double GetOffsetX(BindableObject b) => (double)b.GetValue(OffsetXProperty);
        public static void SetOffsetX(BindableObject b, double value) => b.SetValue(OffsetXProperty, value);
        public static double GetOffsetY(BindableObject b) => (double)b.GetValue(OffsetYProperty);
        public static void SetOffsetY(BindableObject b, double value) => b.SetValue(OffsetYProperty, value);
    }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>A header that can be touched to show or hide the content (the console host's tap on the header toggles it).</summary>
    [ContentProperty(nameof(Content))]
    public class Expander : ContentView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), null, propertyChanged: (b, o, n) => ((Expander)b).header.Content = (View)n);
        public static readonly new BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), null, propertyChanged: (b, o, n) => ((Expander)b).body.Content = (View)n);
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Expander)b).body.IsVisible = (bool)n);
        readonly ContentView header = new ContentView(), body = new ContentView { IsVisible = false };

        public Expander()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => { if (IsEnabled) { IsExpanded = !IsExpanded; Tapped?.Invoke(this, EventArgs.Empty); } };
            header.GestureRecognizers.Add(tap);
            base.Content = new StackLayout { Children = { header, body } };
        }

        public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public new View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
        public event EventHandler Tapped;
    }
}

namespace Xamarin.CommunityToolkit.Markup
{
    /// <summary>C# markup helpers: set grid cells, bindings, dynamic resources and text attributes fluently.</summary>
    public static class ViewExtensions
    {
        /// <summary>
        /// Only these six types have a default property in this stub, so the Bind overload that
        /// takes just a path throws for other views such as Slider. The toolkit's own table covers
        /// more types and maps Slider to its Value property.
        /// </summary>
        static readonly Dictionary<Type, BindableProperty> defaults = new Dictionary<Type, BindableProperty>
        {
            [typeof(Label)] = Label.TextProperty, [typeof(Image)] = Image.SourceProperty, [typeof(InputView)] = InputView.TextProperty,
            [typeof(Button)] = Button.CommandProperty, [typeof(Switch)] = Switch.IsToggledProperty, [typeof(ActivityIndicator)] = ActivityIndicator.IsRunningProperty,
        };

        static BindableProperty DefaultProperty(Type t)
        {
            for (; t != null; t = t.BaseType) if (defaults.TryGetValue(t, out var p)) return p;
            return null;
        }

        public static TView Bind<TView>(this TView view, BindableProperty targetProperty, string path = ".", BindingMode mode = BindingMode.Default, IValueConverter converter = null,
            object converterParameter = null, string stringFormat = null, object source = null, object targetNullValue = null, object fallbackValue = null) where TView : BindableObject
        {
            view.SetBinding(targetProperty, new Binding(path, mode, converter, converterParameter, stringFormat, source) { TargetNullValue = targetNullValue, FallbackValue = fallbackValue });
            return view;
        }

        /// <summary>Binds the view's default property (Label.Text, Image.Source, Entry.Text, ...).</summary>
        public static TView Bind<TView>(this TView view, string path = ".", BindingMode mode = BindingMode.Default, IValueConverter converter = null,
            object converterParameter = null, string stringFormat = null, object source = null, object targetNullValue = null, object fallbackValue = null) where TView : Element
        {
            var p = DefaultProperty(view.GetType()) ?? throw new ArgumentException($"No default bindable property is registered for {view.GetType()}");
            return view.Bind(p, path, mode, converter, converterParameter, stringFormat, source, targetNullValue, fallbackValue);
        }

        public static TView DynamicResource<TView>(this TView view, BindableProperty property, string key) where TView : Element
        {
            view.SetDynamicResource(property, key);
            return view;
        }

        public static TView Row<TView>(this TView view, int row) where TView : BindableObject { Grid.SetRow(view, row); return view; }
        public static TView Column<TView>(this TView view, int column) where TView : BindableObject { Grid.SetColumn(view, column); return view; }

        public static TView Size<TView>(this TView view, double size) where TView : VisualElement { view.WidthRequest = size; view.HeightRequest = size; return view; }
        public static TView Center<TView>(this TView view) where TView : View { view.HorizontalOptions = LayoutOptions.Center; view.VerticalOptions = LayoutOptions.Center; return view; }
        public static TView CenterVertical<TView>(this TView view) where TView : View { view.VerticalOptions = LayoutOptions.Center; return view; }

        public static TLabel Bold<TLabel>(this TLabel label) where TLabel : Label { label.FontAttributes |= FontAttributes.Bold; return label; }
        public static TLabel Italic<TLabel>(this TLabel label) where TLabel : Label { label.FontAttributes |= FontAttributes.Italic; return label; }
        public static TLabel FontSize<TLabel>(this TLabel label, double size) where TLabel : Label { label.FontSize = size; return label; }
        public static TLabel TextColor<TLabel>(this TLabel label, Color color) where TLabel : Label { label.TextColor = color; return label; }
    }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    /// <summary>The toolkit's initializer; nothing to initialize on the console host.</summary>
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}
