// Stand-in for Xamarin.Forms (the UI framework and its renderer, not rebuilt): Shell, its items, routes and URI navigation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public enum FlyoutBehavior { Disabled, Flyout, Locked }
    public enum FlyoutDisplayOptions { AsSingleItem, AsMultipleItems }
    public enum FlyoutHeaderBehavior { Default, Fixed, Scroll, CollapseOnScroll }
    public enum ShellNavigationSource { Unknown, Push, Pop, PopToRoot, Insert, Remove, ShellItemChanged, ShellSectionChanged, ShellContentChanged }
    public enum SearchBoxVisibility { Hidden, Collapsible, Expanded }
    public enum PresentationMode { NotAnimated = 0, Animated = 1, Modal = 2, ModalAnimated = 3, ModalNotAnimated = 2 }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class QueryPropertyAttribute : Attribute
    {
        public QueryPropertyAttribute(string name, string queryId) { Name = name; QueryId = queryId; }
        public string Name { get; }
        public string QueryId { get; }
    }

    public interface IQueryAttributable { void ApplyQueryAttributes(IDictionary<string, string> query); }

    public class ShellNavigationState
    {
        public ShellNavigationState() { }
        public ShellNavigationState(string location) { Location = new Uri(location, UriKind.RelativeOrAbsolute); }
        public ShellNavigationState(Uri location) { Location = location; }
        public Uri Location { get; set; }
        public static implicit operator ShellNavigationState(string value) => new ShellNavigationState(value);
        public static implicit operator ShellNavigationState(Uri uri) => new ShellNavigationState(uri);
        public override string ToString() => Location?.ToString();
    }

    public class ShellNavigatingEventArgs : EventArgs
    {
        public ShellNavigatingEventArgs(ShellNavigationState current, ShellNavigationState target, ShellNavigationSource source, bool canCancel)
        { Current = current; Target = target; Source = source; CanCancel = canCancel; }
        public ShellNavigationState Current { get; }
        public ShellNavigationState Target { get; }
        public ShellNavigationSource Source { get; }
        public bool CanCancel { get; }
        public bool Cancelled { get; private set; }
        public bool Cancel() { if (!CanCancel) return false; Cancelled = true; return true; }
        public ShellNavigatingDeferral GetDeferral() => new ShellNavigatingDeferral();
    }

    /// <summary>
    /// Complete does nothing here, and no navigation in this stub waits for a deferral, whereas
    /// Xamarin.Forms holds a deferred navigation until Complete is called.
    /// </summary>
    public sealed class ShellNavigatingDeferral { public void Complete() { } }

    public class ShellNavigatedEventArgs : EventArgs
    {
        public ShellNavigatedEventArgs(ShellNavigationState previous, ShellNavigationState current, ShellNavigationSource source) { Previous = previous; Current = current; Source = source; }
        public ShellNavigationState Previous { get; }
        public ShellNavigationState Current { get; }
        public ShellNavigationSource Source { get; }
    }

    public static class Routing
    {
        public static readonly BindableProperty RouteProperty = BindableProperty.CreateAttached("Route", typeof(string), typeof(Routing), null,
            defaultValueCreator: b => "D_FAULT_" + b.GetType().Name + (++count));
        static int count;
        static readonly Dictionary<string, Func<Element>> routes = new Dictionary<string, Func<Element>>(StringComparer.Ordinal);

        public static void RegisterRoute(string route, Type type)
        {
            ValidateRoute(route);
            routes[route] = () => (Element)Activator.CreateInstance(type);
        }
        public static void RegisterRoute(string route, RouteFactory factory) { ValidateRoute(route); routes[route] = factory.GetOrCreate; }
        public static void UnRegisterRoute(string route) => routes.Remove(route);
        public static string GetRoute(BindableObject obj) => (string)obj.GetValue(RouteProperty);
        public static void SetRoute(BindableObject obj, string value) => obj.SetValue(RouteProperty, value);
        public static string FormatRoute(string route) => route;
        internal static bool IsRegistered(string route) => routes.ContainsKey(route);
        internal static bool IsImplicit(string route) => route != null && route.StartsWith("D_FAULT_");

        static void ValidateRoute(string route)
        {
            if (string.IsNullOrWhiteSpace(route)) throw new ArgumentNullException(nameof(route), "Route cannot be an empty string");
        }

        internal static Element Create(string route)
        {
            if (!routes.TryGetValue(route, out var f)) return null;
            var e = f();
            if (e != null) SetRoute(e, route);
            return e;
        }
    }

    public abstract class RouteFactory { public abstract Element GetOrCreate(); }

    public class BaseShellItem : NavigableElement
    {
        public static readonly BindableProperty TitleProperty = BP.Create<BaseShellItem, string>(nameof(Title));
        public static readonly BindableProperty IconProperty = BP.Create<BaseShellItem, ImageSource>(nameof(Icon));
        public static readonly BindableProperty IsEnabledProperty = BP.Create<BaseShellItem, bool>(nameof(IsEnabled), true);
        public static readonly BindableProperty IsVisibleProperty = BP.Create<BaseShellItem, bool>(nameof(IsVisible), true);
        public static readonly BindableProperty FlyoutIconProperty = BP.Create<BaseShellItem, ImageSource>(nameof(FlyoutIcon));
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource Icon { get => (ImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }
        public ImageSource FlyoutIcon { get => (ImageSource)GetValue(FlyoutIconProperty); set => SetValue(FlyoutIconProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool FlyoutItemIsVisible { get => Shell.GetFlyoutItemIsVisible(this); set => Shell.SetFlyoutItemIsVisible(this, value); }
        public bool IsChecked { get; internal set; }
        public string Route { get => Routing.GetRoute(this); set => Routing.SetRoute(this, value); }
        internal Shell Shell { get { for (Element e = this; e != null; e = e.Parent) if (e is Shell s) return s; return null; } }
    }

    public class NavigableElement : Element
    {
        public INavigation Navigation => (this as BaseShellItem)?.Shell?.ShellNavigation;
        public IList<string> StyleClass { get; set; }
        public Style Style { get; set; }
    }

    [ContentProperty(nameof(Content))]
    public class ShellContent : BaseShellItem
    {
        public static readonly BindableProperty ContentProperty = BP.Create<ShellContent, object>(nameof(Content), changed: (b, o, n) =>
        { ((Element)b).RemoveLogicalChild(o as Element); ((Element)b).AddLogicalChild(n as Element); });
        public static readonly BindableProperty ContentTemplateProperty = BP.Create<ShellContent, DataTemplate>(nameof(ContentTemplate));
        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
        public IList<MenuItem> MenuItems { get; } = new List<MenuItem>();

        /// <summary>The page, made from the template the first time it is shown.</summary>
        public Page Page
        {
            get
            {
                if (Content is Page p) return p;
                if (ContentTemplate != null) { var made = ContentTemplate.CreateContent() as Page; Content = made; return made; }
                return null;
            }
        }

        public static implicit operator ShellContent(TemplatedPage page) => new ShellContent { Content = page };
        public static implicit operator ShellContent(ContentPage page) => new ShellContent { Content = page };
    }

    public class ShellGroupItem : BaseShellItem
    {
        public FlyoutDisplayOptions FlyoutDisplayOptions { get; set; }
    }

    [ContentProperty(nameof(Items))]
    public class ShellSection : ShellGroupItem
    {
        internal readonly List<Page> Stack = new List<Page> { null };
        public ShellSection() { Items = new ShellElementCollection<ShellContent>(this); }
        public IList<ShellContent> Items { get; }
        public ShellContent CurrentItem { get; set; }
        public IReadOnlyList<Page> Stack_ => Stack;
        internal ShellContent Current => CurrentItem ?? Items.FirstOrDefault();
        internal Page ShownPage => Stack.LastOrDefault() ?? Current?.Page;
        public static implicit operator ShellSection(ShellContent content)
        {
            var s = new ShellSection { Route = "D_FAULT_ShellSection" + content.Route };
            s.Items.Add(content);
            s.SetBinding(TitleProperty, new Binding(nameof(Title), source: content));
            s.SetBinding(IconProperty, new Binding(nameof(Icon), source: content));
            return s;
        }
        public static implicit operator ShellSection(TemplatedPage page) => (ShellContent)page;
        public static implicit operator ShellSection(ContentPage page) => (ShellContent)page;
    }

    public class Tab : ShellSection { }

    [ContentProperty(nameof(Items))]
    public class ShellItem : ShellGroupItem
    {
        public ShellItem() { Items = new ShellElementCollection<ShellSection>(this); }
        public IList<ShellSection> Items { get; }
        public ShellSection CurrentItem { get; set; }
        internal ShellSection Current => CurrentItem ?? Items.FirstOrDefault();
        public static implicit operator ShellItem(ShellSection section)
        {
            var i = new ShellItem { Route = "D_FAULT_ShellItem" + section.Route };
            i.Items.Add(section);
            i.SetBinding(TitleProperty, new Binding(nameof(Title), source: section));
            i.SetBinding(IconProperty, new Binding(nameof(Icon), source: section));
            return i;
        }
        public static implicit operator ShellItem(ShellContent content) => (ShellSection)content;
        public static implicit operator ShellItem(TemplatedPage page) => (ShellSection)(ShellContent)page;
        public static implicit operator ShellItem(ContentPage page) => (ShellSection)(ShellContent)page;
        public static implicit operator ShellItem(MenuItem menuItem) => new MenuShellItem(menuItem);
    }

    public class FlyoutItem : ShellItem { }
    public class TabBar : ShellItem { }

    /// <summary>A MenuItem placed in the flyout.</summary>
    public sealed class MenuShellItem : ShellItem
    {
        internal MenuShellItem(MenuItem menuItem) { MenuItem = menuItem; AddLogicalChild(menuItem); SetBinding(TitleProperty, new Binding(nameof(MenuItem.Text), source: menuItem)); }
        public MenuItem MenuItem { get; }
    }

    /// <summary>The items of a shell element, parented to it.</summary>
    public sealed class ShellElementCollection<T> : ElementCollection<T> where T : Element
    {
        public ShellElementCollection(Element owner) : base(owner) { }
    }

    public class BackButtonBehavior : BindableObject
    {
        public static readonly BindableProperty CommandProperty = BP.Create<BackButtonBehavior, ICommand>(nameof(Command));
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get; set; }
        public ImageSource IconOverride { get; set; }
        public bool IsEnabled { get; set; } = true;
        public string TextOverride { get; set; }
        public bool IsVisible { get; set; } = true;
    }

    public class SearchHandler : Element
    {
        public static readonly BindableProperty QueryProperty = BP.Create<SearchHandler, string>(nameof(Query), null, BindingMode.TwoWay, (b, o, n) => ((SearchHandler)b).OnQueryChanged((string)o, (string)n));
        public static readonly BindableProperty ItemsSourceProperty = BP.Create<SearchHandler, IEnumerable>(nameof(ItemsSource));
        public static readonly BindableProperty ItemTemplateProperty = BP.Create<SearchHandler, DataTemplate>(nameof(ItemTemplate));
        public static readonly BindableProperty PlaceholderProperty = BP.Create<SearchHandler, string>(nameof(Placeholder));
        public static readonly BindableProperty CommandProperty = BP.Create<SearchHandler, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Create<SearchHandler, object>(nameof(CommandParameter));
        public static readonly BindableProperty SelectedItemProperty = BP.Create<SearchHandler, object>(nameof(SelectedItem));
        public static readonly BindableProperty ShowsResultsProperty = BP.Create<SearchHandler, bool>(nameof(ShowsResults));
        public static readonly BindableProperty SearchBoxVisibilityProperty = BP.Create<SearchHandler, SearchBoxVisibility>(nameof(SearchBoxVisibility), SearchBoxVisibility.Expanded);
        public static readonly BindableProperty DisplayMemberNameProperty = BP.Create<SearchHandler, string>(nameof(DisplayMemberName));
        public static readonly BindableProperty IsSearchEnabledProperty = BP.Create<SearchHandler, bool>(nameof(IsSearchEnabled), true);
        internal readonly ItemViewCache Cache;
        public SearchHandler() { Cache = new ItemViewCache(this); }
        public string Query { get => (string)GetValue(QueryProperty); set => SetValue(QueryProperty, value); }
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set { Cache.Clear(); SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public object SelectedItem => GetValue(SelectedItemProperty);
        public bool ShowsResults { get => (bool)GetValue(ShowsResultsProperty); set => SetValue(ShowsResultsProperty, value); }
        public SearchBoxVisibility SearchBoxVisibility { get => (SearchBoxVisibility)GetValue(SearchBoxVisibilityProperty); set => SetValue(SearchBoxVisibilityProperty, value); }
        public string DisplayMemberName { get => (string)GetValue(DisplayMemberNameProperty); set => SetValue(DisplayMemberNameProperty, value); }
        public bool IsSearchEnabled { get => (bool)GetValue(IsSearchEnabledProperty); set => SetValue(IsSearchEnabledProperty, value); }
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }
        public Color PlaceholderColor { get; set; }
        public Keyboard Keyboard { get; set; }
        public ImageSource QueryIcon { get; set; }
        public ImageSource ClearIcon { get; set; }

        protected virtual void OnQueryChanged(string oldValue, string newValue) { }
        protected virtual void OnQueryConfirmed() { }
        protected virtual void OnItemSelected(object item) { }
        protected virtual void OnClearPressed() { }

        /// <summary>The user picked a result (the console host's pick).</summary>
        public void SendItemSelected(object item) { SetValue(SelectedItemProperty, item); OnItemSelected(item); }
        /// <summary>The user pressed search (the console host's tap).</summary>
        public void SendQueryConfirmed() { OnQueryConfirmed(); if (Command?.CanExecute(CommandParameter ?? Query) ?? false) Command.Execute(CommandParameter ?? Query); }
    }

    [ContentProperty(nameof(Items))]
    public class Shell : Page
    {
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(Shell), null,
            propertyChanged: (b, o, n) => { if (b is Element e) { e.RemoveLogicalChild(o as Element); e.AddLogicalChild(n as Element); } });
        public static readonly BindableProperty SearchHandlerProperty = BindableProperty.CreateAttached("SearchHandler", typeof(SearchHandler), typeof(Shell), null,
            propertyChanged: (b, o, n) => { if (b is Element e) { e.RemoveLogicalChild(o as Element); e.AddLogicalChild(n as Element); } });
        public static readonly BindableProperty NavBarIsVisibleProperty = BindableProperty.CreateAttached("NavBarIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty NavBarHasShadowProperty = BindableProperty.CreateAttached("NavBarHasShadow", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty TabBarIsVisibleProperty = BindableProperty.CreateAttached("TabBarIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty FlyoutBehaviorProperty = BindableProperty.CreateAttached("FlyoutBehavior", typeof(FlyoutBehavior), typeof(Shell), FlyoutBehavior.Flyout);
        public static readonly BindableProperty FlyoutItemIsVisibleProperty = BindableProperty.CreateAttached("FlyoutItemIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty BackButtonBehaviorProperty = BindableProperty.CreateAttached("BackButtonBehavior", typeof(BackButtonBehavior), typeof(Shell), null);
        public static readonly BindableProperty PresentationModeProperty = BindableProperty.CreateAttached("PresentationMode", typeof(PresentationMode), typeof(Shell), PresentationMode.Animated);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.CreateAttached("BackgroundColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty ForegroundColorProperty = BindableProperty.CreateAttached("ForegroundColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TitleColorProperty = BindableProperty.CreateAttached("TitleColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty DisabledColorProperty = BindableProperty.CreateAttached("DisabledColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty UnselectedColorProperty = BindableProperty.CreateAttached("UnselectedColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TabBarBackgroundColorProperty = BindableProperty.CreateAttached("TabBarBackgroundColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TabBarForegroundColorProperty = BindableProperty.CreateAttached("TabBarForegroundColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TabBarUnselectedColorProperty = BindableProperty.CreateAttached("TabBarUnselectedColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TabBarTitleColorProperty = BindableProperty.CreateAttached("TabBarTitleColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TabBarDisabledColorProperty = BindableProperty.CreateAttached("TabBarDisabledColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty FlyoutBackgroundColorProperty = BP.Create<Shell, Color>(nameof(FlyoutBackgroundColor), Color.Default);
        public static readonly BindableProperty FlyoutIsPresentedProperty = BP.Create<Shell, bool>(nameof(FlyoutIsPresented), false, BindingMode.TwoWay);
        public static readonly BindableProperty FlyoutHeaderProperty = BP.Create<Shell, object>(nameof(FlyoutHeader), changed: (b, o, n) =>
        { ((Element)b).RemoveLogicalChild(o as Element); ((Element)b).AddLogicalChild(n as Element); });
        public static readonly BindableProperty FlyoutFooterProperty = BP.Create<Shell, object>(nameof(FlyoutFooter), changed: (b, o, n) =>
        { ((Element)b).RemoveLogicalChild(o as Element); ((Element)b).AddLogicalChild(n as Element); });
        public static readonly BindableProperty FlyoutHeaderTemplateProperty = BP.Create<Shell, DataTemplate>(nameof(FlyoutHeaderTemplate));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(Shell), null);
        public static readonly BindableProperty MenuItemTemplateProperty = BindableProperty.CreateAttached("MenuItemTemplate", typeof(DataTemplate), typeof(Shell), null);
        public static readonly BindableProperty CurrentItemProperty = BP.Create<Shell, ShellItem>(nameof(CurrentItem), null, BindingMode.TwoWay);

        internal readonly ShellNavigationImpl ShellNavigation;
        ShellNavigationState currentState = new ShellNavigationState("//");

        public Shell()
        {
            Items = new ShellElementCollection<ShellItem>(this);
            ShellNavigation = new ShellNavigationImpl(this);
        }

        public static Shell Current => Application.Current?.MainPage as Shell;
        public IList<ShellItem> Items { get; }
        public ShellItem CurrentItem
        {
            get => (ShellItem)GetValue(CurrentItemProperty) ?? Items.FirstOrDefault(i => !(i is MenuShellItem));
            set => SetValue(CurrentItemProperty, value);
        }
        public ShellNavigationState CurrentState => new ShellNavigationState(BuildLocation());
        public Page CurrentPage => CurrentItem?.Current?.ShownPage;
        internal ShellSection CurrentSection => CurrentItem?.Current;
        internal override Page ShownPage => CurrentPage ?? this;

        public bool FlyoutIsPresented { get => (bool)GetValue(FlyoutIsPresentedProperty); set => SetValue(FlyoutIsPresentedProperty, value); }
        public FlyoutBehavior FlyoutBehavior { get => (FlyoutBehavior)GetValue(FlyoutBehaviorProperty); set => SetValue(FlyoutBehaviorProperty, value); }
        public Color FlyoutBackgroundColor { get => (Color)GetValue(FlyoutBackgroundColorProperty); set => SetValue(FlyoutBackgroundColorProperty, value); }
        public object FlyoutHeader { get => GetValue(FlyoutHeaderProperty); set => SetValue(FlyoutHeaderProperty, value); }
        public object FlyoutFooter { get => GetValue(FlyoutFooterProperty); set => SetValue(FlyoutFooterProperty, value); }
        public DataTemplate FlyoutHeaderTemplate { get => (DataTemplate)GetValue(FlyoutHeaderTemplateProperty); set => SetValue(FlyoutHeaderTemplateProperty, value); }
        public DataTemplate FlyoutFooterTemplate { get; set; }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate MenuItemTemplate { get => (DataTemplate)GetValue(MenuItemTemplateProperty); set => SetValue(MenuItemTemplateProperty, value); }
        public FlyoutHeaderBehavior FlyoutHeaderBehavior { get; set; }
        public ImageSource FlyoutIcon { get; set; }
        public ImageSource FlyoutBackgroundImage { get; set; }
        public event EventHandler<ShellNavigatingEventArgs> Navigating;
        public event EventHandler<ShellNavigatedEventArgs> Navigated;

        public static View GetTitleView(BindableObject b) => (View)b.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject b, View value) => b.SetValue(TitleViewProperty, value);
        public static SearchHandler GetSearchHandler(BindableObject b) => (SearchHandler)b.GetValue(SearchHandlerProperty);
        public static void SetSearchHandler(BindableObject b, SearchHandler value) => b.SetValue(SearchHandlerProperty, value);
        public static bool GetNavBarIsVisible(BindableObject b) => (bool)b.GetValue(NavBarIsVisibleProperty);
        public static void SetNavBarIsVisible(BindableObject b, bool value) => b.SetValue(NavBarIsVisibleProperty, value);
        public static void SetNavBarHasShadow(BindableObject b, bool value) => b.SetValue(NavBarHasShadowProperty, value);
        public static bool GetTabBarIsVisible(BindableObject b) => (bool)b.GetValue(TabBarIsVisibleProperty);
        public static void SetTabBarIsVisible(BindableObject b, bool value) => b.SetValue(TabBarIsVisibleProperty, value);
        public static FlyoutBehavior GetFlyoutBehavior(BindableObject b) => (FlyoutBehavior)b.GetValue(FlyoutBehaviorProperty);
        public static void SetFlyoutBehavior(BindableObject b, FlyoutBehavior value) => b.SetValue(FlyoutBehaviorProperty, value);
        public static bool GetFlyoutItemIsVisible(BindableObject b) => (bool)b.GetValue(FlyoutItemIsVisibleProperty);
        public static void SetFlyoutItemIsVisible(BindableObject b, bool value) => b.SetValue(FlyoutItemIsVisibleProperty, value);
        public static BackButtonBehavior GetBackButtonBehavior(BindableObject b) => (BackButtonBehavior)b.GetValue(BackButtonBehaviorProperty);
        public static void SetBackButtonBehavior(BindableObject b, BackButtonBehavior value) => b.SetValue(BackButtonBehaviorProperty, value);
        public static void SetPresentationMode(BindableObject b, PresentationMode value) => b.SetValue(PresentationModeProperty, value);
        public static void SetBackgroundColor(BindableObject b, Color value) => b.SetValue(BackgroundColorProperty, value);
        public static void SetForegroundColor(BindableObject b, Color value) => b.SetValue(ForegroundColorProperty, value);
        public static void SetTitleColor(BindableObject b, Color value) => b.SetValue(TitleColorProperty, value);
        public static void SetTabBarBackgroundColor(BindableObject b, Color value) => b.SetValue(TabBarBackgroundColorProperty, value);

        protected virtual void OnNavigating(ShellNavigatingEventArgs args) => Navigating?.Invoke(this, args);
        protected virtual void OnNavigated(ShellNavigatedEventArgs args) => Navigated?.Invoke(this, args);

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true) return true;
            if ((CurrentSection?.Stack.Count ?? 0) > 1) { _ = ShellNavigation.PopAsync(); return true; }
            return false;
        }

        string RouteOf(BaseShellItem e) => e == null || Routing.IsImplicit(e.Route) ? null : e.Route;

        string BuildLocation()
        {
            var item = CurrentItem; var section = item?.Current; var content = section?.Current;
            var parts = new[] { RouteOf(item), RouteOf(section), RouteOf(content) }.Where(p => p != null)
                .Concat((section?.Stack ?? new List<Page>()).Skip(1).Select(p => Routing.GetRoute(p)));
            return "//" + string.Join("/", parts);
        }

        /// <summary>Asks the app (OnNavigating) whether a navigation to <paramref name="target"/> may go ahead.</summary>
        internal bool Propose(string target, ShellNavigationSource source)
        {
            var args = new ShellNavigatingEventArgs(CurrentState, new ShellNavigationState(target), source, true);
            OnNavigating(args);
            return !args.Cancelled;
        }

        internal void Done(ShellNavigationState previous, ShellNavigationSource source)
        {
            Application.Current?.UpdateVisiblePage();
            OnNavigated(new ShellNavigatedEventArgs(previous, CurrentState, source));
        }

        public Task GoToAsync(ShellNavigationState state) => GoToAsync(state, true);

        /// <summary>
        /// The animate flag is ignored here: the stacks change at once and the returned task has
        /// already finished, whereas Xamarin.Forms uses the flag to animate the page change.
        /// </summary>
        public async Task GoToAsync(ShellNavigationState state, bool animate)
        {
            var text = state?.Location?.OriginalString ?? throw new ArgumentNullException(nameof(state));
            string query = null;
            var q = text.IndexOf('?');
            if (q >= 0) { query = text.Substring(q + 1); text = text.Substring(0, q); }
            var previous = CurrentState;
            bool absolute = text.StartsWith("//") || text.StartsWith("/");
            var segments = text.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            // resolve the target first, to tell OnNavigating where we go
            ShellItem item = CurrentItem; ShellSection section = item?.Current; ShellContent content = section?.Current;
            var pops = 0;
            var pushRoutes = new List<string>();
            if (absolute)
            {
                var found = FindShellTarget(segments, out var used);
                if (found.content == null) throw new ArgumentException($"unable to figure out route for: {state.Location}", nameof(state));
                (item, section, content) = found;
                pushRoutes.AddRange(segments.Skip(used));
            }
            else
            {
                foreach (var seg in segments)
                {
                    if (seg == "..") { if (pushRoutes.Count > 0) pushRoutes.RemoveAt(pushRoutes.Count - 1); else pops++; }
                    else if (seg != ".") pushRoutes.Add(seg);
                }
                if (pops == 0 && pushRoutes.Count == 1 && !Probe(pushRoutes[0]) && FindShellTarget(pushRoutes, out var used1).content != null)
                { (item, section, content) = FindShellTarget(pushRoutes, out _); pushRoutes.Clear(); absolute = true; }
            }
            foreach (var r in pushRoutes) if (!Probe(r)) throw new ArgumentException($"unable to figure out route for: {state.Location}", nameof(state));

            var targetText = absolute ? "//" + string.Join("/", new[] { RouteOf(item), RouteOf(section), RouteOf(content) }.Where(p => p != null).Concat(pushRoutes))
                : previous.Location.OriginalString.TrimEnd('/') + (pushRoutes.Count > 0 ? "/" + string.Join("/", pushRoutes) : "");
            if (query != null) targetText += "?" + query;
            var source = absolute ? ShellNavigationSource.ShellItemChanged : pushRoutes.Count > 0 ? ShellNavigationSource.Push : ShellNavigationSource.Pop;
            if (!Propose(targetText, source)) return;

            Page last = null;
            if (absolute)
            {
                var oldSection = CurrentSection;
                if (oldSection != null) ShellNavigation.ClearStack(oldSection);
                ShellNavigation.ClearStack(section);
                section.CurrentItem = content;
                item.CurrentItem = section;
                CurrentItem = item;
                last = content.Page;
            }
            else
            {
                for (int i = 0; i < pops; i++) ShellNavigation.PopCore();
                last = CurrentPage;
            }
            foreach (var r in pushRoutes)
            {
                var page = Routing.Create(r) as Page ?? throw new ArgumentException($"route {r} does not make a page");
                ShellNavigation.PushCore(page);
                last = page;
            }
            if (last != null && query != null) ApplyQuery(last, query);
            Done(previous, source);
            await Task.CompletedTask;
        }

        static bool Probe(string route) => Routing.IsRegistered(route);

        /// <summary>Finds the shell item/section/content named by the leading routes of an absolute URI; levels with implicit routes,
        /// levels before the first match, and default children after it may be skipped.</summary>
        (ShellItem item, ShellSection section, ShellContent content) FindShellTarget(IList<string> segs, out int used)
        {
            used = 0;
            (ShellItem, ShellSection, ShellContent) best = default;
            foreach (var item in Items.Where(i => !(i is MenuShellItem)))
                foreach (var section in item.Items)
                    foreach (var content in section.Items)
                    {
                        var chain = new BaseShellItem[] { item, section, content };
                        var isDefault = new[] { true, item.Items.FirstOrDefault() == section, section.Items.FirstOrDefault() == content };
                        int s = 0; bool ok = true;
                        for (int c = 0; c < 3 && ok; c++)
                        {
                            if (s < segs.Count && chain[c].Route == segs[s]) s++;
                            else ok = s == 0 || Routing.IsImplicit(chain[c].Route) || isDefault[c];
                        }
                        if (ok && s > used) { used = s; best = (item, section, content); }
                    }
            return best;
        }

        static void ApplyQuery(Page page, string query)
        {
            var dict = new Dictionary<string, string>();
            foreach (var pair in query.Split('&'))
            {
                if (pair.Length == 0) continue;
                var kv = pair.Split(new[] { '=' }, 2);
                dict[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
            }
            foreach (var target in new object[] { page, page.BindingContext }.Where(t => t != null).Distinct())
            {
                if (target is IQueryAttributable qa) qa.ApplyQueryAttributes(dict);
                foreach (var attr in target.GetType().GetCustomAttributes<QueryPropertyAttribute>(true))
                {
                    if (!dict.TryGetValue(attr.QueryId, out var value)) continue;
                    var prop = target.GetType().GetProperty(attr.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (prop != null && prop.CanWrite) prop.SetValue(target, BindableObject.ConvertTo(value, prop.PropertyType));
                }
            }
        }

        /// <summary>Taps a flyout entry (ShellContent/item by title, or a MenuItem).</summary>
        public async Task SelectFlyoutEntry(BaseShellItem entry)
        {
            FlyoutIsPresented = false;
            if (entry is MenuShellItem m) { m.MenuItem.Activate(); return; }
            ShellContent content = entry as ShellContent ?? (entry as ShellSection)?.Current ?? (entry as ShellItem)?.Current?.Current;
            var section = content?.Parent as ShellSection; var item = section?.Parent as ShellItem;
            if (content == null || section == null || item == null) return;
            var previous = CurrentState;
            var target = "//" + string.Join("/", new[] { RouteOf(item), RouteOf(section), RouteOf(content) }.Where(p => p != null));
            if (!Propose(target, ShellNavigationSource.ShellItemChanged)) return;
            ShellNavigation.ClearStack(CurrentSection);
            section.CurrentItem = content; item.CurrentItem = section; CurrentItem = item;
            Done(previous, ShellNavigationSource.ShellItemChanged);
            await Task.CompletedTask;
        }

        /// <summary>The entries the flyout shows.</summary>
        public IEnumerable<BaseShellItem> FlyoutEntries()
        {
            foreach (var item in Items)
            {
                if (!item.FlyoutItemIsVisible || !item.IsVisible) continue;
                if (item is MenuShellItem || item.FlyoutDisplayOptions == FlyoutDisplayOptions.AsSingleItem && !(item is TabBar)) { yield return item; continue; }
                if (item is TabBar) continue;
                foreach (var s in item.Items.Where(s => s.FlyoutItemIsVisible))
                    if (s.FlyoutDisplayOptions == FlyoutDisplayOptions.AsMultipleItems) foreach (var c in s.Items.Where(c => c.FlyoutItemIsVisible)) yield return c;
                    else yield return s;
            }
        }

        internal sealed class ShellNavigationImpl : NavigationImpl
        {
            readonly Shell shell;
            public ShellNavigationImpl(Shell shell) : base(shell, null) { this.shell = shell; }
            ShellSection Section => shell.CurrentSection ?? throw new InvalidOperationException("Shell has no items");
            public override IReadOnlyList<Page> NavigationStack => Section.Stack.ToList();

            internal void ClearStack(ShellSection s)
            {
                if (s == null) return;
                while (s.Stack.Count > 1) { var p = s.Stack[s.Stack.Count - 1]; s.Stack.RemoveAt(s.Stack.Count - 1); s.RemoveLogicalChild(p); }
            }
            internal void PushCore(Page page) { Section.Stack.Add(page); Section.AddLogicalChild(page); }
            internal Page PopCore()
            {
                var st = Section.Stack;
                if (st.Count <= 1) return null;
                var p = st[st.Count - 1]; st.RemoveAt(st.Count - 1); Section.RemoveLogicalChild(p);
                return p;
            }

            /// <summary>
            /// As in GoToAsync, the animated flag is ignored here and the returned task has already
            /// finished, whereas Xamarin.Forms animates the push or pop when the flag is true.
            /// </summary>
            public override Task PushAsync(Page page, bool animated)
            {
                var previous = shell.CurrentState;
                if (!shell.Propose(previous.Location.OriginalString.TrimEnd('/') + "/" + Routing.GetRoute(page), ShellNavigationSource.Push)) return Task.CompletedTask;
                PushCore(page);
                shell.Done(previous, ShellNavigationSource.Push);
                return Task.CompletedTask;
            }

            public override Task<Page> PopAsync(bool animated)
            {
                var previous = shell.CurrentState;
                if (Section.Stack.Count <= 1) return Task.FromResult<Page>(null);
                if (!shell.Propose("..", ShellNavigationSource.Pop)) return Task.FromResult<Page>(null);
                var p = PopCore();
                shell.Done(previous, ShellNavigationSource.Pop);
                return Task.FromResult(p);
            }

            public override Task PopToRootAsync(bool animated)
            {
                var previous = shell.CurrentState;
                if (Section.Stack.Count <= 1) return Task.CompletedTask;
                if (!shell.Propose("//" , ShellNavigationSource.PopToRoot)) return Task.CompletedTask;
                ClearStack(Section);
                shell.Done(previous, ShellNavigationSource.PopToRoot);
                return Task.CompletedTask;
            }

            public override void InsertPageBefore(Page page, Page before)
            {
                var i = Section.Stack.IndexOf(before);
                if (i < 1) throw new ArgumentException("before must be in the navigation stack");
                Section.Stack.Insert(i, page); Section.AddLogicalChild(page);
            }

            public override void RemovePage(Page page)
            {
                if (Section.Stack.Remove(page)) Section.RemoveLogicalChild(page);
                Application.Current?.UpdateVisiblePage();
            }
        }
    }
}
