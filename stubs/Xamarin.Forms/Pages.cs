// Stand-in for Xamarin.Forms (the UI framework and its renderer, not rebuilt): the application, pages, menu items, navigation stacks and alerts.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    /// <summary>
    /// Imitates the Xamarin.Forms application, page, navigation, menu-item and alert types for a
    /// console host. Navigation methods edit plain page lists. Once SendStart has run,
    /// Application.UpdateVisiblePage fires Appearing and Disappearing whenever the page on screen
    /// changes. Alerts are not shown as native dialogs as in Xamarin.Forms: each one is queued as a
    /// PendingAlert, which the host lists and answers with button text.
    /// </summary>
    public enum OSAppTheme { Unspecified, Light, Dark }

    public class AppThemeChangedEventArgs : EventArgs
    {
        public AppThemeChangedEventArgs(OSAppTheme appTheme) { RequestedTheme = appTheme; }
        public OSAppTheme RequestedTheme { get; }
    }

    public class Application : Element
    {
        static Application current;
        Page mainPage;
        ResourceDictionary resources;
        OSAppTheme userTheme;
        internal readonly List<Page> Modals = new List<Page>();
        internal bool Started;
        Page visiblePage;

        public Application() { current = this; NavigationProxy = new NavigationImpl(this, null); }

        public static Application Current { get => current; set => current = value; }
        internal NavigationImpl NavigationProxy { get; }
        internal ResourceDictionary ResourcesIfAny => resources;
        public ResourceDictionary Resources
        {
            get { if (resources == null) Resources = new ResourceDictionary(); return resources; }
            set { resources = value; if (value != null) value.Changed += (s, e) => RefreshAll(); RefreshAll(); }
        }
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        /// <summary>
        /// Completes at once and stores nothing, unlike Xamarin.Forms, which persists Properties so
        /// they are there after a restart.
        /// </summary>
        public Task SavePropertiesAsync() => Task.CompletedTask;

        public Page MainPage
        {
            get => mainPage;
            set
            {
                if (mainPage == value) return;
                OnPropertyChanging();
                if (mainPage != null) RemoveLogicalChild(mainPage);
                mainPage = value;
                if (value != null) AddLogicalChild(value);
                OnPropertyChanged();
                UpdateVisiblePage();
            }
        }

        /// <summary>
        /// With no user theme set, this stub always reports Light, whereas Xamarin.Forms reports
        /// the device's current theme.
        /// </summary>
        public OSAppTheme RequestedTheme => userTheme != OSAppTheme.Unspecified ? userTheme : OSAppTheme.Light;
        public OSAppTheme UserAppTheme
        {
            get => userTheme;
            set { if (userTheme == value) return; userTheme = value; OnPropertyChanged(); RequestedThemeChanged?.Invoke(this, new AppThemeChangedEventArgs(RequestedTheme)); }
        }
        public event EventHandler<AppThemeChangedEventArgs> RequestedThemeChanged;
        public event EventHandler<ModalPushedEventArgs> ModalPushed;
        public event EventHandler<ModalPoppedEventArgs> ModalPopped;

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }
        protected virtual void OnAppLinkRequestReceived(Uri uri) { }

        /// <summary>What the platform head does when the app starts (the console host calls it).</summary>
        public void SendStart() { OnStart(); Started = true; UpdateVisiblePage(); }
        public void SendSleep() => OnSleep();
        public void SendResume() => OnResume();
        public void SendOnAppLinkRequestReceived(Uri uri) => OnAppLinkRequestReceived(uri);

        void RefreshAll()
        {
            RefreshResources();
            foreach (var m in Modals.ToList()) m.RefreshResources();
        }

        internal void RaiseModalPushed(Page p) => ModalPushed?.Invoke(this, new ModalPushedEventArgs(p));
        internal void RaiseModalPopped(Page p) => ModalPopped?.Invoke(this, new ModalPoppedEventArgs(p));

        /// <summary>The page on the screen: the top modal, else the main page's shown page.</summary>
        public Page VisiblePage => (Modals.LastOrDefault() ?? mainPage)?.ShownPage;

        /// <summary>Fires Disappearing/Appearing when the page on the screen changes.</summary>
        internal void UpdateVisiblePage()
        {
            if (!Started) return;
            var now = VisiblePage;
            if (now == visiblePage) return;
            var old = visiblePage;
            visiblePage = now;
            old?.SendDisappearing();
            now?.SendAppearing();
        }
    }

    public class ModalPushedEventArgs : EventArgs { public ModalPushedEventArgs(Page modal) { Modal = modal; } public Page Modal { get; } }
    public class ModalPoppedEventArgs : EventArgs { public ModalPoppedEventArgs(Page modal) { Modal = modal; } public Page Modal { get; } }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BP.Create<Page, string>(nameof(Title));
        public static readonly BindableProperty IsBusyProperty = BP.Create<Page, bool>(nameof(IsBusy));
        public static readonly BindableProperty IconImageSourceProperty = BP.Create<Page, ImageSource>(nameof(IconImageSource));
        public static readonly BindableProperty PaddingProperty = BP.Create<Page, Thickness>(nameof(Padding));
        public static readonly BindableProperty BackgroundImageSourceProperty = BP.Create<Page, ImageSource>(nameof(BackgroundImageSource));

        NavigationImpl ownNavigation;
        bool sized;

        public Page()
        {
            ToolbarItems = new ElementCollection<ToolbarItem>(this);
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public ImageSource BackgroundImageSource { get => (ImageSource)GetValue(BackgroundImageSourceProperty); set => SetValue(BackgroundImageSourceProperty, value); }
        public IList<ToolbarItem> ToolbarItems { get; }
        public bool IsAppearing { get; private set; }
        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        public event EventHandler LayoutChanged;

        /// <summary>The page this one shows (itself; containers show their current child).</summary>
        internal virtual Page ShownPage => this;

        internal NavigationImpl NavigationProxy
        {
            get
            {
                for (Element e = this; e != null; e = e.Parent)
                {
                    if (e is NavigationPage np) return np.OwnNavigation;
                    if (e is ShellSection ss) return ss.Shell?.ShellNavigation;
                    if (e is Shell sh) return sh.ShellNavigation;
                }
                return ownNavigation ?? (ownNavigation = new NavigationImpl(this, null));
            }
        }

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;
        protected virtual void LayoutChildren(double x, double y, double width, double height) { }
        /// <summary>
        /// Empty here; in Xamarin.Forms this makes the page lay out its children again.
        /// </summary>
        public void ForceLayout() { }
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        public void SendAppearing()
        {
            if (IsAppearing) return;
            IsAppearing = true;
            if (!sized) { sized = true; Allocate(ConsoleHost.ScreenWidth, ConsoleHost.ScreenHeight); }
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        public void SendDisappearing()
        {
            if (!IsAppearing) return;
            IsAppearing = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        public Task DisplayAlert(string title, string message, string cancel) => Alerts.Show(title, message, null, cancel);
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => Alerts.Show(title, message, accept, cancel);
        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) => Alerts.ShowSheet(title, cancel, destruction, buttons);
        /// <summary>
        /// The prompt ignores maxLength and keyboard, and initialValue is passed on but never
        /// stored in the PendingAlert, so unlike Xamarin.Forms the answer does not start from that
        /// text.
        /// </summary>
        public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null,
            int maxLength = -1, Keyboard keyboard = default, string initialValue = "") => Alerts.ShowPrompt(title, message, accept, cancel, placeholder, initialValue);
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BP.Create<ContentPage, View>(nameof(Content), changed: (b, o, n) =>
        { ((Element)b).RemoveLogicalChild((Element)o); ((Element)b).AddLogicalChild((Element)n); });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ControlTemplate ControlTemplate { get; set; }
    }

    public class TemplatedPage : Page { public ControlTemplate ControlTemplate { get; set; } }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty BackButtonTitleProperty = BindableProperty.CreateAttached("BackButtonTitle", typeof(string), typeof(NavigationPage), null);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage), null);
        public static readonly BindableProperty BarBackgroundColorProperty = BP.Create<NavigationPage, Color>(nameof(BarBackgroundColor), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BP.Create<NavigationPage, Color>(nameof(BarTextColor), Color.Default);

        internal readonly List<Page> Stack = new List<Page>();
        internal NavigationImpl OwnNavigation { get; }

        public NavigationPage() { OwnNavigation = new NavigationImpl(this, Stack); }
        public NavigationPage(Page root) : this() { Stack.Add(root); AddLogicalChild(root); }

        public Page RootPage => Stack.FirstOrDefault();
        public Page CurrentPage => Stack.LastOrDefault();
        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        internal override Page ShownPage => CurrentPage?.ShownPage ?? this;
        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;
        public event EventHandler<NavigationEventArgs> PoppedToRoot;

        public Task PushAsync(Page page) => OwnNavigation.PushAsync(page);
        /// <summary>
        /// The animated flag is ignored by each push and pop overload here; Xamarin.Forms uses it
        /// to decide whether the transition is animated.
        /// </summary>
        public Task PushAsync(Page page, bool animated) => OwnNavigation.PushAsync(page);
        public Task<Page> PopAsync() => OwnNavigation.PopAsync();
        public Task<Page> PopAsync(bool animated) => OwnNavigation.PopAsync();
        public Task PopToRootAsync() => OwnNavigation.PopToRootAsync();
        public Task PopToRootAsync(bool animated) => OwnNavigation.PopToRootAsync();

        internal void RaisePushed(Page p) => Pushed?.Invoke(this, new NavigationEventArgs(p));
        internal void RaisePopped(Page p) => Popped?.Invoke(this, new NavigationEventArgs(p));
        internal void RaisePoppedToRoot(Page p) => PoppedToRoot?.Invoke(this, new NavigationEventArgs(p));

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true) return true;
            if (Stack.Count > 1) { _ = OwnNavigation.PopAsync(); return true; }
            return false;
        }

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static void SetHasBackButton(Page page, bool value) => page.SetValue(HasBackButtonProperty, value);
        public static bool GetHasBackButton(Page page) => (bool)page.GetValue(HasBackButtonProperty);
        public static void SetBackButtonTitle(BindableObject page, string value) => page.SetValue(BackButtonTitleProperty, value);
        public static void SetTitleView(BindableObject bindable, View value) => bindable.SetValue(TitleViewProperty, value);
        public static View GetTitleView(BindableObject bindable) => (View)bindable.GetValue(TitleViewProperty);
    }

    public class NavigationEventArgs : EventArgs { public NavigationEventArgs(Page page) { Page = page; } public Page Page { get; } }

    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        void InsertPageBefore(Page page, Page before);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        void RemovePage(Page page);
    }

    /// <summary>A navigation stack (NavigationPage, Shell section) plus the app's modal stack.</summary>
    internal class NavigationImpl : INavigation
    {
        readonly Element owner;
        readonly List<Page> stack;
        public NavigationImpl(Element owner, List<Page> stack) { this.owner = owner; this.stack = stack; }

        static Application App => Application.Current;
        public IReadOnlyList<Page> ModalStack => App?.Modals.ToList() ?? new List<Page>();
        public virtual IReadOnlyList<Page> NavigationStack => stack?.ToList() ?? new List<Page>();
        protected List<Page> Stack => stack ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        protected virtual Element StackOwner => owner;

        public Task PushAsync(Page page) => PushAsync(page, true);
        public virtual Task PushAsync(Page page, bool animated)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            if (Stack.Contains(page)) throw new InvalidOperationException("Page must not already have a parent.");
            Stack.Add(page);
            StackOwner.AddLogicalChild(page);
            (owner as NavigationPage)?.RaisePushed(page);
            App?.UpdateVisiblePage();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);
        public virtual Task<Page> PopAsync(bool animated)
        {
            if (Stack.Count <= 1) return Task.FromResult<Page>(null);
            var page = Stack[Stack.Count - 1];
            Stack.RemoveAt(Stack.Count - 1);
            StackOwner.RemoveLogicalChild(page);
            (owner as NavigationPage)?.RaisePopped(page);
            App?.UpdateVisiblePage();
            return Task.FromResult(page);
        }

        public Task PopToRootAsync() => PopToRootAsync(true);
        public virtual Task PopToRootAsync(bool animated)
        {
            while (Stack.Count > 1) { var p = Stack[Stack.Count - 1]; Stack.RemoveAt(Stack.Count - 1); StackOwner.RemoveLogicalChild(p); }
            (owner as NavigationPage)?.RaisePoppedToRoot(Stack.FirstOrDefault());
            App?.UpdateVisiblePage();
            return Task.CompletedTask;
        }

        public virtual void InsertPageBefore(Page page, Page before)
        {
            var i = Stack.IndexOf(before);
            if (i < 0) throw new ArgumentException("before must be in the navigation stack");
            Stack.Insert(i, page);
            StackOwner.AddLogicalChild(page);
        }

        public virtual void RemovePage(Page page)
        {
            if (Stack.Remove(page)) StackOwner.RemoveLogicalChild(page);
            App?.UpdateVisiblePage();
        }

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        public virtual Task PushModalAsync(Page page, bool animated)
        {
            var app = App ?? throw new InvalidOperationException("No Application");
            app.Modals.Add(page);
            page.Parent = app;
            app.RaiseModalPushed(page);
            app.UpdateVisiblePage();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public virtual Task<Page> PopModalAsync(bool animated)
        {
            var app = App;
            if (app == null || app.Modals.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var page = app.Modals[app.Modals.Count - 1];
            app.Modals.RemoveAt(app.Modals.Count - 1);
            app.UpdateVisiblePage();
            page.Parent = null;
            app.RaiseModalPopped(page);
            return Task.FromResult(page);
        }
    }

    // ---------- menu items ----------

    public class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = BP.Create<MenuItem, string>(nameof(Text));
        public static readonly BindableProperty CommandProperty = BP.Create<MenuItem, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Create<MenuItem, object>(nameof(CommandParameter));
        public static readonly BindableProperty IconImageSourceProperty = BP.Create<MenuItem, ImageSource>(nameof(IconImageSource));
        public static readonly BindableProperty IsEnabledProperty = BP.Create<MenuItem, bool>(nameof(IsEnabled), true);
        public static readonly BindableProperty IsDestructiveProperty = BP.Create<MenuItem, bool>(nameof(IsDestructive));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public bool IsDestructive { get => (bool)GetValue(IsDestructiveProperty); set => SetValue(IsDestructiveProperty, value); }
        public IList<string> StyleClass { get; set; }
        public event EventHandler Clicked;
        protected virtual void OnClicked() => Clicked?.Invoke(this, EventArgs.Empty);
        internal virtual void Activate()
        {
            if (!IsEnabled) return;
            OnClicked();
            if (Command?.CanExecute(CommandParameter) ?? false) Command.Execute(CommandParameter);
        }
    }

    public enum ToolbarItemOrder { Default, Primary, Secondary }

    public class ToolbarItem : MenuItem
    {
        public ToolbarItem() { }
        public ToolbarItem(string name, string icon, Action activated, ToolbarItemOrder order = ToolbarItemOrder.Default, int priority = 0)
        { Text = name; if (icon != null) IconImageSource = icon; if (activated != null) Clicked += (s, e) => activated(); Order = order; Priority = priority; }
        public ToolbarItemOrder Order { get; set; }
        public int Priority { get; set; }
    }

    // ---------- alerts (shown and answered by the console host) ----------

    public sealed class PendingAlert
    {
        public string Title, Message, Accept, Cancel, Destruction, Placeholder;
        public string[] Buttons = new string[0];
        public bool IsPrompt, IsSheet;
        internal TaskCompletionSource<string> Result = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

        public IEnumerable<string> AllButtons => new[] { Accept, Destruction }.Concat(Buttons).Concat(new[] { Cancel }).Where(b => b != null);

        public override string ToString()
        {
            var kind = IsPrompt ? "PROMPT" : IsSheet ? "ACTIONS" : "ALERT";
            var msg = string.IsNullOrEmpty(Message) ? "" : ": " + Message;
            var hint = IsPrompt ? $" (answer <text>{(Placeholder != null ? ", " + Placeholder : "")})" : "";
            return $"{kind} {Title}{msg} [{string.Join("] [", AllButtons)}]{hint}";
        }

        /// <summary>Answers with a button text (or, for a prompt, the text typed); false if it matches no button.</summary>
        public bool Answer(string text)
        {
            text = text?.Trim() ?? "";
            if (IsPrompt)
            {
                if (Cancel != null && string.Equals(text, Cancel, StringComparison.OrdinalIgnoreCase)) Result.TrySetResult(null);
                else Result.TrySetResult(text);
                return true;
            }
            var b = AllButtons.FirstOrDefault(x => string.Equals(x, text, StringComparison.OrdinalIgnoreCase));
            if (b == null) return false;
            Result.TrySetResult(b);
            return true;
        }
    }

    public static class Alerts
    {
        static readonly List<PendingAlert> pending = new List<PendingAlert>();
        public static IReadOnlyList<PendingAlert> Pending { get { lock (pending) return pending.ToList(); } }

        static Task<string> Add(PendingAlert a)
        {
            lock (pending) pending.Add(a);
            a.Result.Task.ContinueWith(_ => { lock (pending) pending.Remove(a); }, TaskContinuationOptions.ExecuteSynchronously);
            return a.Result.Task;
        }

        /// <summary>
        /// Each alert waits in Pending until the console host calls Answer, instead of appearing as
        /// a native dialog; the result is true only when the chosen button equals a non-null accept
        /// text.
        /// </summary>
        internal static async Task<bool> Show(string title, string message, string accept, string cancel)
            => await Add(new PendingAlert { Title = title, Message = message, Accept = accept, Cancel = cancel }) == accept && accept != null;
        internal static Task<string> ShowSheet(string title, string cancel, string destruction, string[] buttons)
            => Add(new PendingAlert { Title = title, Cancel = cancel, Destruction = destruction, Buttons = buttons ?? new string[0], IsSheet = true });
        internal static Task<string> ShowPrompt(string title, string message, string accept, string cancel, string placeholder, string initial)
            => Add(new PendingAlert { Title = title, Message = message, Accept = accept, Cancel = cancel, Placeholder = placeholder, IsPrompt = true });
    }
}
