// Stand-in for Xamarin.Forms (the UI framework and its renderer, not rebuilt): the console host, standing for the phone's screen and touch.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    /// <summary>Runs an app in the console: renders the page on the screen as text and reads touch commands, one per line.</summary>
    public static class ConsoleHost
    {
        public static double ScreenWidth { get; set; } = 360;
        public static double ScreenHeight { get; set; } = 640;
        /// <summary>How long a command may keep the app busy before the screen is shown anyway (QR_HOST_TIMEOUT seconds).</summary>
        public static TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(double.TryParse(Environment.GetEnvironmentVariable("QR_HOST_TIMEOUT"), NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? s : 30);
        /// <summary>Raised by the scan command: a code read by the camera (the scanner view stand-in listens).</summary>
        public static event Action<string> Scanned;
        /// <summary>Raised by the push command: a push message's text (the push notification stand-in listens).</summary>
        public static event Action<string> Pushed;
        /// <summary>Pages shown above everything (popups); the popup stand-in adds and removes them.</summary>
        public static IList<Page> Overlays { get; } = new List<Page>();
        /// <summary>What back does to the top overlay (default: removes it).</summary>
        public static Action<Page> OverlayBack { get; set; }
        /// <summary>More busy checks (true while the app is working and the screen should wait).</summary>
        public static IList<Func<bool>> BusyChecks { get; } = new List<Func<bool>>();

        static readonly List<string> notes = new List<string>();
        static HostContext context;
        static TextWriter log = Console.Out;

        /// <summary>Shows a short message (toast, snackbar, opened link) with the next screen.</summary>
        public static void Notify(string message) { lock (notes) notes.Add(message); }

        public static void Run(Application app) => Run(() => app, Console.In, Console.Out);
        public static void Run(Func<Application> createApp) => Run(createApp, Console.In, Console.Out);
        public static void Run(Application app, TextReader input, TextWriter output) => Run(() => app, input, output);

        /// <summary>Creates and starts the app on the host's main loop, then obeys commands until quit or end of input.</summary>
        public static void Run(Func<Application> createApp, TextReader input, TextWriter output)
        {
            log = output;
            var previous = SynchronizationContext.Current;
            context = new HostContext();
            SynchronizationContext.SetSynchronizationContext(context);
            Device.MainContext = context;
            Device.MainThreadId = Thread.CurrentThread.ManagedThreadId;
            bool echo = input != Console.In || Console.IsInputRedirected;
            try
            {
                Application app = null;
                context.Post(_ => { app = createApp(); app.SendStart(); }, null);
                Pump();
                if (app == null) { output.WriteLine("The app did not start."); return; }
                output.Write(Render(app));
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    if (echo) output.WriteLine("> " + line);
                    if (line == "quit" || line == "exit") break;
                    context.Post(_ => Execute(app, line, output), null);
                    Pump();
                    output.Write(Render(app, line == "show flyout"));
                }
                app.SendSleep();
            }
            finally
            {
                Device.MainContext = null;
                SynchronizationContext.SetSynchronizationContext(previous);
                output.Flush();
            }
        }

        // ---------- the main loop ----------

        sealed class HostContext : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback cb, object state)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
            public int Outstanding;
            public long LastActivity = Stopwatch.GetTimestamp();
            public override void Post(SendOrPostCallback d, object state) { queue.Add((d, state)); Touch(); }
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread.ManagedThreadId == Device.MainThreadId) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    Post(_ => { try { d(state); } catch (Exception ex) { error = ex; } finally { done.Set(); } }, null);
                    done.Wait();
                    if (error != null) throw error;
                }
            }
            public override void OperationStarted() => Interlocked.Increment(ref Outstanding);
            public override void OperationCompleted() => Interlocked.Decrement(ref Outstanding);
            public override SynchronizationContext CreateCopy() => this;
            public void Touch() => Interlocked.Exchange(ref LastActivity, Stopwatch.GetTimestamp());
            public bool TryTake(out (SendOrPostCallback cb, object state) item, int ms) => queue.TryTake(out item, ms);
            public double QuietMs => (Stopwatch.GetTimestamp() - Interlocked.Read(ref LastActivity)) * 1000.0 / Stopwatch.Frequency;
        }

        /// <summary>Runs posted work until the app is idle (nothing queued, no async handler running, nothing busy) or the timeout.</summary>
        static void Pump()
        {
            var sw = Stopwatch.StartNew();
            var busyCheckedAt = -1000L;
            bool busy = false;
            while (sw.Elapsed < Timeout)
            {
                if (context.TryTake(out var item, 20))
                {
                    try { item.cb(item.state); }
                    catch (Exception ex) { Report(ex); }
                    context.Touch();
                    continue;
                }
                var quiet = context.QuietMs;
                if (Alerts.Pending.Count > 0 && quiet >= 50) return;
                if (sw.ElapsedMilliseconds - busyCheckedAt >= 100) { busy = IsBusy(); busyCheckedAt = sw.ElapsedMilliseconds; }
                if (!busy && context.Outstanding <= 0 && quiet >= 150) return;
                if (!busy && quiet >= 2500) return;
            }
            log.WriteLine($"(still busy after {Timeout.TotalSeconds:0} s)");
        }

        static void Report(Exception ex)
        {
            while (ex is TargetInvocationException || ex is AggregateException && ex.InnerException != null) ex = ex.InnerException;
            log.WriteLine($"ERROR {ex.GetType().Name}: {ex.Message}");
            if (Environment.GetEnvironmentVariable("QR_HOST_TRACE") == "1") log.WriteLine(ex.StackTrace);
        }

        static bool IsBusy()
        {
            try
            {
                var app = Application.Current;
                if (app == null) return false;
                if (BusyChecks.Any(c => c())) return true;
                var page = app.VisiblePage;
                for (Element e = page; e != null; e = e.Parent) if (e is Page p && p.IsBusy) return true;
                return Overlays.Concat(new[] { page }).Where(p => p != null).Any(p => Visible(p).Any(IsRunning));
            }
            catch (InvalidOperationException) { return true; }
        }

        static bool IsRunning(Element e)
        {
            if (e is ActivityIndicator ai) return ai.IsRunning;
            if (e is Page) return false;
            var p = e.GetType().GetProperty("IsBusy", typeof(bool));
            return p != null && (bool)p.GetValue(e);
        }

        // ---------- rendering ----------

        /// <summary>The screen as text: title, the visible elements, pending alerts and messages.</summary>
        public static string Render(Application app, bool showFlyout = false)
        {
            for (int attempt = 0; ; attempt++)
            {
                try { return RenderCore(app, showFlyout); }
                catch (InvalidOperationException) when (attempt < 3) { Thread.Sleep(20); }
            }
        }

        static string RenderCore(Application app, bool showFlyout)
        {
            var sb = new StringBuilder();
            var page = app.VisiblePage;
            var shell = app.MainPage as Shell;
            sb.Append("== ").Append(page?.Title ?? "(no page)");
            if (page != null) sb.Append(" (").Append(page.GetType().Name).Append(')');
            if (page != null && page.IsBusy) sb.Append(" [busy]");
            sb.AppendLine(" ==");
            if (shell != null && app.Modals.Count == 0)
            {
                sb.AppendLine("  flyout: " + string.Join(" | ", shell.FlyoutEntries().Select(x => x.Title)));
                if (showFlyout || shell.FlyoutIsPresented)
                {
                    if (shell.FlyoutHeader is Element h) RenderTree(h, sb, 2);
                    if (shell.FlyoutFooter is Element f) RenderTree(f, sb, 2);
                }
            }
            if (page != null)
            {
                var tv = Shell.GetTitleView(page) ?? NavigationPage.GetTitleView(page);
                if (tv != null && tv.IsVisible) { sb.AppendLine("  title:"); RenderTree(tv, sb, 2); }
                var toolbar = ToolbarOf(page).ToList();
                if (toolbar.Count > 0) sb.AppendLine("  toolbar: " + string.Join(" ", toolbar.Select(t => "[" + (t.Text ?? t.IconImageSource?.ToString()) + "]")));
                var sh = Shell.GetSearchHandler(page);
                if (sh != null && sh.SearchBoxVisibility != SearchBoxVisibility.Hidden)
                {
                    sb.AppendLine($"  {Name(sh)}SearchHandler \"{sh.Query}\" placeholder=\"{sh.Placeholder}\"");
                    RenderItems(sh.ItemsSource, sh.ItemTemplate, sh.Cache, sb, 3);
                }
                RenderTree(page, sb, 1);
            }
            foreach (var o in Overlays.ToList()) { sb.AppendLine($"  -- {o.Title ?? o.GetType().Name} (popup) --"); RenderTree(o, sb, 2); }
            foreach (var a in Alerts.Pending) sb.AppendLine("  " + a);
            lock (notes) { foreach (var n in notes) sb.AppendLine("  * " + n); notes.Clear(); }
            return sb.ToString();
        }

        static IEnumerable<ToolbarItem> ToolbarOf(Page page)
        {
            for (Element e = page; e != null; e = e.Parent)
                if (e is Page p) foreach (var t in p.ToolbarItems) yield return t;
        }

        static string Name(Element e) => e.StyleId != null ? e.StyleId + " " : "";

        /// <summary>The children shown on screen, in order (visible only).</summary>
        internal static IEnumerable<Element> Children(Element e)
        {
            switch (e)
            {
                case ItemsView _: return Enumerable.Empty<Element>();
                case TableView _: return Enumerable.Empty<Element>();
                case Shell _: return Enumerable.Empty<Element>();
                case Page p when !(p is ContentPage): return Enumerable.Empty<Element>();
                case Picker _: return Enumerable.Empty<Element>();
            }
            return e.LogicalChildren.Where(c => !(c is Page) && !(c is ToolbarItem) && !(c is SearchHandler) && !(c is ImageSource) && !(c is SwipeItems)
                && (c != Shell.GetTitleView(e)));
        }

        static bool IsShown(Element e) => !(e is VisualElement v) || v.IsVisible;

        /// <summary>The visible elements of a tree, in render order.</summary>
        internal static IEnumerable<Element> Visible(Element root)
        {
            if (!IsShown(root)) yield break;
            yield return root;
            foreach (var c in Children(root))
                foreach (var d in Visible(c)) yield return d;
        }

        static void RenderTree(Element e, StringBuilder sb, int indent)
        {
            if (!IsShown(e)) return;
            var line = Describe(e);
            if (line != null) sb.Append(' ', indent * 2).AppendLine(line);
            var next = line != null ? indent + 1 : indent;
            switch (e)
            {
                case ItemsView iv: RenderItemsView(iv, sb, next); break;
                case TableView tv:
                    int n = 0;
                    foreach (var sec in tv.Root)
                    {
                        if (!string.IsNullOrEmpty(sec.Title)) sb.Append(' ', next * 2).AppendLine("[" + sec.Title + "]");
                        foreach (var cell in sec) sb.Append(' ', next * 2).AppendLine($"{++n}. {Flatten(cell)}");
                    }
                    break;
                case Picker pk:
                    var opts = pk.Options;
                    for (int i = 0; i < opts.Count; i++) sb.Append(' ', next * 2).AppendLine($"{i + 1}. {pk.Display(opts[i])}{(i == pk.SelectedIndex ? " (selected)" : "")}");
                    break;
            }
            if (!(e is ItemsView) && !(e is TableView) && GenericItems(e) is IEnumerable items && !(e is Picker))
                RenderItems(items, e.GetType().GetProperty("ItemTemplate")?.GetValue(e) as DataTemplate, null, sb, next);
            foreach (var c in Children(e)) RenderTree(c, sb, next);
        }

        /// <summary>ItemsSource of a list control that is not an ItemsView (third-party stand-ins).</summary>
        static IEnumerable GenericItems(Element e)
        {
            if (e is Layout || e is Page) return null;
            var p = e.GetType().GetProperty("ItemsSource");
            return p != null && typeof(IEnumerable).IsAssignableFrom(p.PropertyType) ? p.GetValue(e) as IEnumerable : null;
        }

        static void RenderItems(IEnumerable items, DataTemplate template, ItemViewCache cache, StringBuilder sb, int indent)
        {
            if (items == null) return;
            int n = 0;
            foreach (var item in items.Cast<object>().ToList())
            {
                var view = template == null ? null : cache != null ? cache.Get(item, template) : DataTemplate.Materialize(template, item, null);
                sb.Append(' ', indent * 2).AppendLine($"{++n}. {(view != null ? Flatten(view) : item?.ToString())}");
            }
        }

        static void RenderItemsView(ItemsView iv, StringBuilder sb, int indent)
        {
            var shown = iv.GetShownItems();
            if (iv is CarouselView cv)
            {
                var cur = shown.FirstOrDefault(s => Equals(s.Item, cv.CurrentItem)) ?? shown.FirstOrDefault();
                if (cur?.View != null) RenderTree(cur.View, sb, indent);
                return;
            }
            if (shown.Count == 0)
            {
                var empty = iv.EmptyView is Element ev ? Flatten(ev) : iv.EmptyView?.ToString();
                if (!string.IsNullOrEmpty(empty)) sb.Append(' ', indent * 2).AppendLine("(empty) " + empty);
                return;
            }
            int n = 0;
            foreach (var s in shown)
            {
                var text = s.View != null ? Flatten(s.View) : s.Item?.ToString();
                if (s.IsGroupHeader) sb.Append(' ', indent * 2).AppendLine("[" + (text ?? s.Item?.ToString()) + "]");
                else sb.Append(' ', indent * 2).AppendLine($"{++n}. {text}{(IsSelected(iv, s.Item) ? " (selected)" : "")}");
            }
        }

        static bool IsSelected(ItemsView iv, object item) => iv is SelectableItemsView sv && item != null && (Equals(sv.SelectedItem, item) || sv.SelectedItems?.Contains(item) == true);

        /// <summary>An item's view as one line: the texts of its visible parts.</summary>
        public static string Flatten(Element view)
        {
            var parts = new List<string>();
            foreach (var e in Visible(view))
            {
                var t = e is Element el ? TextOf(el) : null;
                if (!string.IsNullOrWhiteSpace(t)) parts.Add(t.Trim());
                else parts.AddRange(e.BoundColors().Select(c => c.Key + "=" + ColorName(c.Value))); // a view without text shows the colours its bindings set
                if (e is ItemsView inner && inner != view) parts.AddRange(inner.GetShownItems().Select(s => s.View != null ? Flatten(s.View) : s.Item?.ToString()));
            }
            return string.Join(" | ", parts.Distinct());
        }

        static string ColorName(Color c)
        {
            var argb = ((System.Drawing.Color)c).ToArgb();
            var known = Enum.GetValues(typeof(System.Drawing.KnownColor)).Cast<System.Drawing.KnownColor>().Select(System.Drawing.Color.FromKnownColor)
                .FirstOrDefault(k => !k.IsSystemColor && k.ToArgb() == argb);
            return known.IsEmpty ? c.ToHex() : known.Name;
        }

        static string TextOf(Element e)
        {
            switch (e)
            {
                case Label l: return l.Text ?? l.FormattedText?.ToString();
                case Button b: return "[" + b.Text + "]";
                case InputView iv: return iv.Text;
                case TextCell tc: return tc.Text + (string.IsNullOrEmpty(tc.Detail) ? "" : " - " + tc.Detail);
                case SwitchCell sc: return sc.Text + (sc.On ? " [on]" : " [off]");
                case Span _: return null;
                case FormattedString _: return null;
            }
            return GenericText(e);
        }

        static string GenericText(Element e)
        {
            if (e is Layout || e is Page || e is Cell || e is ImageSource) return null;
            foreach (var name in new[] { "Text", "Content" })
            {
                var p = e.GetType().GetProperty(name);
                if (p != null && p.PropertyType == typeof(string)) return (string)p.GetValue(e);
            }
            return null;
        }

        static bool Tappable(Element e) => e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static string Q(string s) => s == null ? "\"\"" : "\"" + s.Replace("\n", " ").Replace("\r", "") + "\"";

        /// <summary>One element's line, or null for plain layout containers.</summary>
        static string Describe(Element e)
        {
            var type = e.GetType().Name;
            var name = Name(e);
            var tap = Tappable(e) ? " (tap)" : "";
            var disabled = e is VisualElement ve && !ve.IsEnabled ? " (disabled)" : "";
            switch (e)
            {
                case Page _: return null;
                case Label l: var lt = l.Text ?? l.FormattedText?.ToString(); return string.IsNullOrEmpty(lt) && name == "" && tap == "" ? null : $"{name}{type} {Q(lt)}{tap}";
                case Button b: return $"{name}{type} [{b.Text}]{(b.CanClick ? "" : " (disabled)")}";
                case ImageButton ib: return $"{name}{type} [{ib.Source}]{disabled}";
                case Entry en: return $"{name}{type} {Q(en.IsPassword && !string.IsNullOrEmpty(en.Text) ? new string('*', en.Text.Length) : en.Text)} placeholder={Q(en.Placeholder)}{disabled}";
                case InputView iv: return $"{name}{type} {Q(iv.Text)} placeholder={Q(iv.Placeholder)}{disabled}";
                case Switch sw: return $"{name}{type} {(sw.IsToggled ? "on" : "off")}{disabled}";
                case CheckBox cb: return $"{name}{type} [{(cb.IsChecked ? "x" : " ")}]{disabled}";
                case RadioButton rb: return $"{name}{type} ({(rb.IsChecked ? "o" : " ")}) {rb.Content}{disabled}";
                // The default "d" format is shown as yyyy-MM-dd in the invariant culture, unlike
                // Xamarin.Forms, where a DatePicker shows "d" as the device culture's short date.
                case DatePicker dp: return $"{name}{type} {dp.Date.ToString(dp.Format == "d" ? "yyyy-MM-dd" : dp.Format, CultureInfo.InvariantCulture)}{disabled}";
                case Picker pk: return $"{name}{type} {Q(pk.Title)} = {Q(pk.Display(pk.SelectedItem))}{disabled}";
                case ActivityIndicator ai: return ai.IsRunning ? $"{name}{type} (running)" : null;
                case ProgressBar pb: return $"{name}{type} {pb.Progress:P0}";
                case Image im: return name != "" || tap != "" ? $"{name}{type} {im.Source}{tap}" : null;
                case WebView wv: return $"{name}{type} {WebText(wv.Source)}";
                case CarouselView cv: return $"{name}{type} ({cv.GetShownItems().Count} items, at {cv.Position + 1})";
                case ItemsView iv2: return $"{name}{type} ({iv2.GetShownItems().Count(s => !s.IsGroupHeader)} items){(iv2 is ListView lv && lv.IsRefreshing || iv2 is StructuredItemsView ? "" : "")}";
                case TableView _: return $"{name}{type}";
                case RefreshView rv: return rv.IsRefreshing ? $"{name}{type} (refreshing)" : name != "" ? $"{name}{type}" : null;
                case Cell _: return null;
                case Span _: case FormattedString _: case GestureRecognizer _: return null;
                case Layout _: case BoxView _: return name != "" || tap != "" ? $"{name}{type}{tap}{disabled}" : null;
            }
            var text = GenericText(e);
            var cmd = e.GetType().GetProperty("Command")?.GetValue(e) != null || e.GetType().GetMethod("SendClicked") != null;
            if (text == null && name == "" && tap == "" && !cmd && GenericItems(e) == null) return null;
            return $"{name}{type}{(text != null ? " " + Q(text) : "")}{(cmd ? " (tap)" : tap)}{disabled}";
        }

        static string Link(WebViewSource src, string text) => src is HtmlWebViewSource h
            ? Regex.Matches(h.Html ?? "", "<a\\s[^>]*href\\s*=\\s*[\"']([^\"']*)[\"'][^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase)
                .Where(m => Regex.Replace(System.Net.WebUtility.HtmlDecode(Regex.Replace(m.Groups[2].Value, "<[^>]+>", " ")), "\\s+", " ").Trim() == text)
                .Select(m => System.Net.WebUtility.HtmlDecode(m.Groups[1].Value)).FirstOrDefault()
            : null;

        static string WebText(WebViewSource src)
        {
            if (src is UrlWebViewSource u) return u.Url;
            if (src is HtmlWebViewSource h)
            {
                var text = Regex.Replace(h.Html ?? "", "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                text = System.Net.WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]+>", " "));
                text = Regex.Replace(text, "\\s+", " ").Trim();
                var limit = 600;
                return "html: " + (text.Length > limit ? text.Substring(0, limit) + "..." : text);
            }
            return "";
        }

        // ---------- commands ----------

        static void Execute(Application app, string line, TextWriter output)
        {
            var sp = line.IndexOf(' ');
            var cmd = sp < 0 ? line : line.Substring(0, sp);
            var arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            switch (cmd)
            {
                case "show": return;
                case "tap": Tap(app, arg, output); return;
                case "type": TypeText(app, arg, output); return;
                case "pick": Pick(app, arg, output, false); return;
                case "more": Pick(app, arg + " 0", output, true); return;
                case "go":
                    if (Shell.Current == null) { output.WriteLine("(no shell)"); return; }
                    Observe(Shell.Current.GoToAsync(arg));
                    return;
                case "back": Back(app, output); return;
                case "answer":
                    var alert = Alerts.Pending.FirstOrDefault();
                    if (alert == null) output.WriteLine("(no alert)");
                    else if (!alert.Answer(arg)) output.WriteLine($"(no button {arg})");
                    return;
                case "scan": Scanned?.Invoke(arg); return;
                case "push": Pushed?.Invoke(arg); return;
                case "sleep": app.SendSleep(); return;
                case "resume": app.SendResume(); return;
                default:
                    output.WriteLine("commands: tap <name|text>, type <name|placeholder> <text>, pick <list> <n>, more <list>, go <route>, back, answer <button>, scan <text>, push <key=value; ...>, show [flyout], quit");
                    return;
            }
        }

        static void Observe(Task t) => t.ContinueWith(x => Report(x.Exception), CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());

        /// <summary>Everything the user can reach now: popups, then the page (title view, toolbar, search, content), then the flyout.</summary>
        static IEnumerable<Element> Reachable(Application app, bool includeFlyout)
        {
            foreach (var o in Overlays.Reverse().ToList()) foreach (var e in WithItems(o)) yield return e;
            if (Overlays.Count > 0) yield break;
            var page = app.VisiblePage;
            if (page == null) yield break;
            var tv = Shell.GetTitleView(page) ?? NavigationPage.GetTitleView(page);
            if (tv != null) foreach (var e in WithItems(tv)) yield return e;
            foreach (var t in ToolbarOf(page)) yield return t;
            var sh = Shell.GetSearchHandler(page);
            if (sh != null) yield return sh;
            foreach (var e in WithItems(page)) yield return e;
            if (includeFlyout && app.MainPage is Shell shell && app.Modals.Count == 0)
            {
                foreach (var f in shell.FlyoutEntries()) yield return f;
                if (shell.FlyoutHeader is Element h) foreach (var e in WithItems(h)) yield return e;
                if (shell.FlyoutFooter is Element ft) foreach (var e in WithItems(ft)) yield return e;
            }
        }

        /// <summary>Visible elements including the views of list items and table cells.</summary>
        static IEnumerable<Element> WithItems(Element root)
        {
            foreach (var e in Visible(root))
            {
                yield return e;
                if (e is ItemsView iv && !(iv is CarouselView))
                    foreach (var s in iv.GetShownItems().Where(s => s.View != null))
                        foreach (var d in WithItems(s.View)) yield return d;
                if (e is CarouselView cv && cv.GetShownItems().FirstOrDefault(s => Equals(s.Item, cv.CurrentItem)) is ShownItem cur && cur.View != null)
                    foreach (var d in WithItems(cur.View)) yield return d;
                if (e is TableView tv)
                    foreach (var cell in tv.Root.SelectMany(sec => sec)) foreach (var d in WithItems(cell)) yield return d;
            }
        }

        static string Label(Element e)
        {
            switch (e)
            {
                case BaseShellItem si: return si.Title;
                case MenuItem mi: return mi.Text;
                case SearchHandler sh: return sh.Placeholder;
                case InputView iv: return iv.Text;
                case Image im: return im.Source?.ToString(); // as the screen shows it
            }
            return TextOf(e);
        }

        static Element Find(IEnumerable<Element> candidates, string target, Func<Element, bool> filter = null)
        {
            var list = candidates.Where(e => filter == null || filter(e)).ToList();
            return list.FirstOrDefault(e => e.StyleId == target)
                ?? list.FirstOrDefault(e => e.AutomationId == target)
                ?? list.FirstOrDefault(e => string.Equals(Label(e)?.Trim().Trim('[', ']'), target, StringComparison.OrdinalIgnoreCase))
                ?? list.FirstOrDefault(e => string.Equals(e.StyleId, target, StringComparison.OrdinalIgnoreCase))
                ?? list.FirstOrDefault(e => Label(e)?.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        static bool Enabled(Element e)
        {
            for (var x = e; x != null; x = x.Parent)
            {
                if (x is VisualElement v && !v.IsEnabled) return false;
                if (x is Page) break;
            }
            return !(e is MenuItem m) || m.IsEnabled;
        }

        static void Tap(Application app, string target, TextWriter output)
        {
            var nth = Regex.Match(target, @"^(.+) #(\d+)$"); // "tap Quiz #2": the second of the same name or text, as in list rows
            var e = !nth.Success ? Find(Reachable(app, true), target, x => !(x is Page)) : Reachable(app, true).Where(x => !(x is Page) && (x.StyleId == nth.Groups[1].Value
                || string.Equals(Label(x)?.Trim().Trim('[', ']'), nth.Groups[1].Value, StringComparison.OrdinalIgnoreCase))).ElementAtOrDefault(int.Parse(nth.Groups[2].Value) - 1);
            if (e == null && Reachable(app, true).OfType<WebView>().Select(w => (w, href: Link(w.Source, target))).FirstOrDefault(l => l.href != null) is var (web, link) && web != null)
            { web.SendNavigating(link); return; } // a link in a page: the web view's Navigating, as a touch on it
            if (e == null) { output.WriteLine($"(nothing to tap: {target})"); return; }
            if (!Enabled(e)) { output.WriteLine($"({target} is disabled)"); return; }
            switch (e)
            {
                case Button b: b.SendClicked(); return;
                case ImageButton ib: ib.SendClicked(); return;
                case BaseShellItem si when app.MainPage is Shell shell: Observe(shell.SelectFlyoutEntry(si)); return;
                case MenuItem mi: mi.Activate(); return;
                case SearchHandler sh: sh.SendQueryConfirmed(); return;
                // A tap here raises the search button event at once, unlike a device, where a
                // touch on a SearchBar only focuses it and SearchButtonPressed comes from the
                // keyboard's search key.
                case SearchBar sb: sb.OnSearchButtonPressed(); return;
                // A tap on an Entry raises Completed here, unlike a device, where a touch only
                // focuses the entry and Completed comes from the keyboard's return key.
                case Entry en: en.SendCompleted(); return;
                case Switch sw: sw.IsToggled = !sw.IsToggled; return;
                case CheckBox cb: cb.IsChecked = !cb.IsChecked; return;
                case RadioButton rb: rb.IsChecked = true; return;
                case Cell c: c.SendTapped(); return;
            }
            var send = e.GetType().GetMethod("SendClicked", Type.EmptyTypes) ?? e.GetType().GetMethod("SendTapped", Type.EmptyTypes);
            if (send != null) { send.Invoke(e, null); return; }
            for (var x = e; x != null && !(x is Page); x = x.Parent)
            {
                if (x is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is var taps && taps.Count > 0) { foreach (var t in taps) t.SendTapped(v); return; }
                if (x.Parent is ItemsView iv) { PickItem(iv, x.BindingContext, output); return; }
                if (x is Cell cell && x.Parent is TableSection) { cell.SendTapped(); return; }
                if (x.GetType().GetProperty("Command")?.GetValue(x) is ICommand cmd)
                {
                    var param = x.GetType().GetProperty("CommandParameter")?.GetValue(x);
                    if (cmd.CanExecute(param)) cmd.Execute(param);
                    return;
                }
            }
            output.WriteLine($"({target} does nothing when tapped)");
        }

        static void TypeText(Application app, string arg, TextWriter output)
        {
            var inputs = Reachable(app, false).Where(x => x is InputView || x is SearchHandler || x is DatePicker
                || x.GetType().GetProperty("Text")?.CanWrite == true && x.GetType().GetProperty("Placeholder") != null).ToList();
            var words = arg.Split(' ');
            for (int n = words.Length; n >= 1; n--)
            {
                var target = string.Join(" ", words.Take(n));
                var text = string.Join(" ", words.Skip(n));
                var e = inputs.FirstOrDefault(x => x.StyleId == target || x.AutomationId == target)
                    ?? inputs.FirstOrDefault(x => string.Equals(Placeholder(x), target, StringComparison.OrdinalIgnoreCase) || string.Equals(x.StyleId, target, StringComparison.OrdinalIgnoreCase));
                if (e == null) continue;
                if (!Enabled(e)) { output.WriteLine($"({target} is disabled)"); return; }
                switch (e)
                {
                    case SearchHandler sh: sh.Query = text; break;
                    case DatePicker dp: dp.Date = DateTime.Parse(text, CultureInfo.InvariantCulture); break;
                    // The whole text is set in one step, so TextChanged is raised once, unlike
                    // typing on a device, where each keystroke changes Text and raises it.
                    case InputView iv: iv.Text = text; break;
                    default: e.GetType().GetProperty("Text").SetValue(e, text); break;
                }
                return;
            }
            output.WriteLine($"(no input field named {arg.Split(' ')[0]})");
        }

        static string Placeholder(Element e) => e is SearchHandler sh ? sh.Placeholder : e is InputView iv ? iv.Placeholder : e.GetType().GetProperty("Placeholder")?.GetValue(e) as string;

        static void Pick(Application app, string arg, TextWriter output, bool toEnd)
        {
            var sp = arg.LastIndexOf(' ');
            if (sp < 0 || !int.TryParse(arg.Substring(sp + 1), out var n)) { output.WriteLine("(pick <list> <n>)"); return; }
            var name = arg.Substring(0, sp).Trim();
            var lists = Reachable(app, false).Where(x => x is ItemsView || x is Picker || x is SearchHandler || x is TableView || GenericItems(x) != null).ToList();
            var list = name.Length == 0 ? lists.FirstOrDefault() : Find(lists, name) ?? lists.FirstOrDefault(x => x.GetType().Name == name);
            if (list == null) { output.WriteLine($"(no list {name})"); return; }
            if (!Enabled(list)) { output.WriteLine($"({name} is disabled)"); return; }
            if (toEnd)
            {
                if (list is ItemsView iv0) iv0.SendRemainingItemsThresholdReached();
                else list.GetType().GetMethod("SendLoadMore")?.Invoke(list, null);
                return;
            }
            switch (list)
            {
                case Picker pk:
                    if (n < 1 || n > pk.Options.Count) { output.WriteLine($"(no item {n})"); return; }
                    // The choice is made without opening a picker dialog, unlike a device, where a
                    // touch on a Picker first shows the platform's list to choose from.
                    pk.SelectedIndex = n - 1; return;
                case SearchHandler sh:
                    var results = sh.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    if (n < 1 || n > results.Count) { output.WriteLine($"(no item {n})"); return; }
                    sh.SendItemSelected(results[n - 1]); return;
                case TableView tv:
                    var cells = tv.Root.SelectMany(s => s).ToList();
                    if (n < 1 || n > cells.Count) { output.WriteLine($"(no item {n})"); return; }
                    cells[n - 1].SendTapped(); return;
                case CarouselView cv:
                    if (n < 1 || n > cv.GetShownItems().Count) { output.WriteLine($"(no item {n})"); return; }
                    cv.Position = n - 1; return;
                case ItemsView iv:
                    var items = iv.GetShownItems().Where(s => !s.IsGroupHeader).ToList();
                    if (n < 1 || n > items.Count) { output.WriteLine($"(no item {n})"); return; }
                    PickItem(iv, items[n - 1].Item, output);
                    return;
            }
            var src = GenericItems(list).Cast<object>().ToList();
            if (n < 1 || n > src.Count) { output.WriteLine($"(no item {n})"); return; }
            var tapped = list.GetType().GetMethod("SendItemTapped", new[] { typeof(object) });
            if (tapped != null) tapped.Invoke(list, new[] { src[n - 1] });
            else list.GetType().GetProperty("SelectedItem")?.SetValue(list, src[n - 1]);
        }

        static void PickItem(ItemsView iv, object item, TextWriter output)
        {
            var shown = iv.GetShownItems();
            var entry = shown.FirstOrDefault(s => !s.IsGroupHeader && Equals(s.Item, item));
            var index = shown.Where(s => !s.IsGroupHeader).ToList().IndexOf(entry);
            switch (iv)
            {
                case ListView lv:
                    lv.SendItemTapped(entry?.Group, item, index);
                    if (entry?.View is Cell cell) cell.SendTapped();
                    break;
                case SelectableItemsView sv when sv.SelectionMode == SelectionMode.Single: sv.SelectedItem = item; break;
                case SelectableItemsView sv when sv.SelectionMode == SelectionMode.Multiple: sv.ToggleSelection(item); break;
                default:
                    // no selection: the touch lands on the item's first tappable part
                    var target = entry?.View == null ? null : WithItems(entry.View).FirstOrDefault(x => Tappable(x) || x is Button || x is ImageButton);
                    if (target is Button b) b.SendClicked();
                    else if (target is ImageButton ib) ib.SendClicked();
                    else if (target is View v) foreach (var t in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) t.SendTapped(v);
                    else output.WriteLine("(the item does nothing when tapped)");
                    break;
            }
            if (iv.RemainingItemsThreshold >= 0 && index >= shown.Count(s => !s.IsGroupHeader) - 1 - iv.RemainingItemsThreshold) iv.SendRemainingItemsThresholdReached();
        }

        static void Back(Application app, TextWriter output)
        {
            if (Overlays.Count > 0)
            {
                var top = Overlays[Overlays.Count - 1];
                if (top.SendBackButtonPressed()) return;
                if (OverlayBack != null) OverlayBack(top); else Overlays.Remove(top);
                return;
            }
            if (app.Modals.Count > 0)
            {
                var top = app.Modals[app.Modals.Count - 1];
                if (top.SendBackButtonPressed()) return;
                Observe(app.NavigationProxy.PopModalAsync());
                return;
            }
            if (app.MainPage?.SendBackButtonPressed() != true) output.WriteLine("(back at the first page: the app would close)");
        }
    }
}
