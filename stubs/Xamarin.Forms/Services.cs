// Stand-in for Xamarin.Forms (the UI framework and its renderer, not rebuilt): value types, commands, DependencyService, MessagingCenter and Device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    /// <summary>
    /// Imitates Xamarin.Forms value types, commands, DependencyService, MessagingCenter and Device
    /// for a console run. Device holds fixed, settable platform values. Main-thread calls are
    /// posted to a SynchronizationContext that the host installs, and run inline when none is
    /// installed.
    /// </summary>
    public struct Color : IEquatable<Color>
    {
        readonly bool isSet;
        public Color(double r, double g, double b, double a) { R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a); isSet = true; }
        public Color(double r, double g, double b) : this(r, g, b, 1) { }
        public Color(double value) : this(value, value, value, 1) { }
        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault => !isSet;
        public static Color Default => default;
        public static Color Accent { get; set; } = FromHex("#3498db");

        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromRgb(double r, double g, double b) => new Color(r, g, b);
        public static Color FromRgba(double r, double g, double b, double a) => new Color(r, g, b, a);
        public static Color FromUint(uint argb) => FromRgba((int)((argb >> 16) & 0xff), (int)((argb >> 8) & 0xff), (int)(argb & 0xff), (int)(argb >> 24));
        public static Color FromHsla(double h, double s, double l, double a = 1)
        {
            double r = l, g = l, b = l;
            if (s != 0)
            {
                double q = l < 0.5 ? l * (1 + s) : l + s - l * s, p = 2 * l - q;
                double Hue(double t) { if (t < 0) t += 1; if (t > 1) t -= 1; return t < 1 / 6.0 ? p + (q - p) * 6 * t : t < 0.5 ? q : t < 2 / 3.0 ? p + (q - p) * (2 / 3.0 - t) * 6 : p; }
                r = Hue(h + 1 / 3.0); g = Hue(h); b = Hue(h - 1 / 3.0);
            }
            return new Color(r, g, b, a);
        }

        public static Color FromHex(string hex)
        {
            hex = (hex ?? "").Trim().TrimStart('#');
            int P(int i, int len) => int.Parse(len == 1 ? new string(hex[i], 2) : hex.Substring(i, 2), NumberStyles.HexNumber);
            switch (hex.Length)
            {
                case 3: return FromRgb(P(0, 1), P(1, 1), P(2, 1));
                case 4: return FromRgba(P(1, 1), P(2, 1), P(3, 1), P(0, 1));
                case 6: return FromRgb(P(0, 2), P(2, 2), P(4, 2));
                case 8: return FromRgba(P(2, 2), P(4, 2), P(6, 2), P(0, 2));
                default: return Default;
            }
        }

        public string ToHex() => $"#{(int)(A * 255):X2}{(int)(R * 255):X2}{(int)(G * 255):X2}{(int)(B * 255):X2}";
        public Color WithAlpha(double alpha) => new Color(R, G, B, alpha);
        public Color MultiplyAlpha(double alpha) => new Color(R, G, B, A * alpha);
        public double Luminosity => (Math.Max(R, Math.Max(G, B)) + Math.Min(R, Math.Min(G, B))) / 2;
        public Color AddLuminosity(double delta) => new Color(R + delta, G + delta, B + delta, A);
        public bool Equals(Color other) => isSet == other.isSet && R == other.R && G == other.G && B == other.B && A == other.A;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => (R, G, B, A, isSet).GetHashCode();
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        public override string ToString() => IsDefault ? "Default" : ToHex();
        public static implicit operator System.Drawing.Color(Color c) => System.Drawing.Color.FromArgb((int)(c.A * 255), (int)(c.R * 255), (int)(c.G * 255), (int)(c.B * 255));
        public static implicit operator Color(System.Drawing.Color c) => c.IsEmpty ? Default : FromRgba(c.R, c.G, c.B, c.A);

        static Color N(string name) => System.Drawing.Color.FromName(name);
        public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
        public static readonly Color Black = N("Black"), White = N("White"), WhiteSmoke = N("WhiteSmoke"), CornflowerBlue = N("CornflowerBlue"),
            IndianRed = N("IndianRed"), Orange = N("Orange"), LightGray = N("LightGray"), Green = N("Green"), Red = N("Red"), LimeGreen = N("LimeGreen"),
            Gray = N("Gray"), DarkGray = N("DarkGray"), LightGreen = N("LightGreen"), Purple = N("Purple"), LightPink = N("LightPink"), Blue = N("Blue"),
            YellowGreen = N("YellowGreen"), RoyalBlue = N("RoyalBlue"), MediumVioletRed = N("MediumVioletRed"), MediumPurple = N("MediumPurple"),
            Gold = N("Gold"), Firebrick = N("Firebrick"), DeepSkyBlue = N("DeepSkyBlue"), DarkGreen = N("DarkGreen"), Brown = N("Brown"),
            Yellow = N("Yellow"), Silver = N("Silver"), Navy = N("Navy"), Pink = N("Pink"), DarkBlue = N("DarkBlue"), DarkRed = N("DarkRed"),
            DarkOrange = N("DarkOrange"), LightBlue = N("LightBlue"), Teal = N("Teal"), SteelBlue = N("SteelBlue"), Gainsboro = N("Gainsboro"), DimGray = N("DimGray");
    }
    public struct Thickness : IEquatable<Thickness>
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public double HorizontalThickness => Left + Right;
        public double VerticalThickness => Top + Bottom;
        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
        public bool Equals(Thickness o) => Left == o.Left && Top == o.Top && Right == o.Right && Bottom == o.Bottom;
        public override bool Equals(object obj) => obj is Thickness t && Equals(t);
        public override int GetHashCode() => (Left, Top, Right, Bottom).GetHashCode();
        public static bool operator ==(Thickness a, Thickness b) => a.Equals(b);
        public static bool operator !=(Thickness a, Thickness b) => !a.Equals(b);
    }
    public struct CornerRadius
    {
        public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }
        public CornerRadius(double topLeft, double topRight, double bottomLeft, double bottomRight) { TopLeft = topLeft; TopRight = topRight; BottomLeft = bottomLeft; BottomRight = bottomRight; }
        public double TopLeft { get; }
        public double TopRight { get; }
        public double BottomLeft { get; }
        public double BottomRight { get; }
        public static implicit operator CornerRadius(double uniformRadius) => new CornerRadius(uniformRadius);
    }

    public enum LayoutAlignment { Start, Center, End, Fill }
    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
        public static readonly Size Zero = default;
    }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }
    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public static readonly Rectangle Zero = default;
    }

    public abstract class Brush : BindableObject { public static Brush Default => null; }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    [System.ComponentModel.TypeConverter(typeof(VisualTypeConverter))]
    public interface IVisual { }
    /// <summary>Reads Visual="Material" and the like: the marker of that name.</summary>
    public class VisualTypeConverter : System.ComponentModel.TypeConverter
    {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value)
            => typeof(VisualMarker).GetProperty((string)value)?.GetValue(null) ?? throw new FormatException($"No visual {value}");
    }
    public static class VisualMarker
    {
        sealed class V : IVisual { }
        public static IVisual Default { get; } = new V();
        public static IVisual Material { get; } = new V();
        public static IVisual MatchParent { get; } = new V();
    }

    // ---------- commands ----------

    public class Command : ICommand
    {
        readonly Action<object> execute;
        readonly Func<object, bool> canExecute;
        public Command(Action<object> execute) { this.execute = execute ?? throw new ArgumentNullException(nameof(execute)); }
        public Command(Action execute) : this(o => execute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }
        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) { this.canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute)); }
        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }
        public bool CanExecute(object parameter) => canExecute?.Invoke(parameter) ?? true;
        public void Execute(object parameter) => execute(parameter);
        public event EventHandler CanExecuteChanged;
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => execute(Cast(o))) { }
        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => execute(Cast(o)), o => IsValid(o) && canExecute(Cast(o))) { }
        static bool IsValid(object o) => o is T || o == null && (!typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null);
        static T Cast(object o) => o == null ? default : o is T t ? t : (T)BindableObject.ConvertTo(o, typeof(T));
    }

    // ---------- services ----------

    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        internal Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, Type> types = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        static bool scanned;

        public static void Register<T>() where T : class => Register<T, T>();
        public static void Register<T, TImpl>() where T : class where TImpl : class, T { lock (types) { types[typeof(T)] = typeof(TImpl); instances.Remove(typeof(T)); } }
        public static void RegisterSingleton<T>(T instance) where T : class { lock (types) { types[typeof(T)] = instance.GetType(); instances[typeof(T)] = instance; } }

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (types)
            {
                Scan();
                if (fetchTarget == DependencyFetchTarget.GlobalInstance && instances.TryGetValue(typeof(T), out var o)) return (T)o;
                var impl = types.TryGetValue(typeof(T), out var t) ? t : types.Values.FirstOrDefault(x => typeof(T).IsAssignableFrom(x));
                if (impl == null) return null;
                var made = (T)Activator.CreateInstance(impl);
                if (fetchTarget == DependencyFetchTarget.GlobalInstance) instances[typeof(T)] = made;
                return made;
            }
        }

        public static T Resolve<T>(DependencyFetchTarget fallback = DependencyFetchTarget.GlobalInstance) where T : class => Get<T>(fallback);

        /// <summary>Registers the [assembly: Dependency(typeof(X))] implementations of the loaded assemblies.</summary>
        static void Scan()
        {
            if (scanned) return;
            scanned = true;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                IEnumerable<DependencyAttribute> attrs;
                try { attrs = asm.GetCustomAttributes<DependencyAttribute>(); } catch { continue; }
                foreach (var a in attrs)
                    foreach (var itf in a.Implementor.GetInterfaces().Concat(new[] { a.Implementor }))
                        if (!types.ContainsKey(itf)) types[itf] = a.Implementor;
            }
        }
    }

    public interface IMessagingCenter
    {
        void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class;
        void Send<TSender>(TSender sender, string message) where TSender : class;
        void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class;
        void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class;
        void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class;
        void Unsubscribe<TSender>(object subscriber, string message) where TSender : class;
    }

    public class MessagingCenter : IMessagingCenter
    {
        public static IMessagingCenter Instance { get; } = new MessagingCenter();
        sealed class Sub { public WeakReference Subscriber; public string Message; public Type Sender, Args; public Action<object, object> Callback; public object Source; }
        readonly List<Sub> subs = new List<Sub>();

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class => Instance.Send(sender, message, args);
        public static void Send<TSender>(TSender sender, string message) where TSender : class => Instance.Send(sender, message);
        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class => Instance.Subscribe(subscriber, message, callback, source);
        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class => Instance.Subscribe(subscriber, message, callback, source);
        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class => Instance.Unsubscribe<TSender, TArgs>(subscriber, message);
        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class => Instance.Unsubscribe<TSender>(subscriber, message);

        void Deliver(object sender, string message, Type senderType, Type argsType, object args)
        {
            List<Sub> targets;
            lock (subs) { subs.RemoveAll(s => !s.Subscriber.IsAlive); targets = subs.Where(s => s.Message == message && s.Sender == senderType && s.Args == argsType && (s.Source == null || s.Source == sender)).ToList(); }
            foreach (var s in targets) s.Callback(sender, args);
        }

        void Add(object subscriber, string message, Type sender, Type args, Action<object, object> cb, object source)
        {
            if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
            lock (subs) subs.Add(new Sub { Subscriber = new WeakReference(subscriber), Message = message, Sender = sender, Args = args, Callback = cb, Source = source });
        }

        void Remove(object subscriber, string message, Type sender, Type args)
        {
            lock (subs) subs.RemoveAll(s => s.Subscriber.Target == subscriber && s.Message == message && s.Sender == sender && s.Args == args);
        }

        void IMessagingCenter.Send<TSender, TArgs>(TSender sender, string message, TArgs args) => Deliver(sender, message, typeof(TSender), typeof(TArgs), args);
        void IMessagingCenter.Send<TSender>(TSender sender, string message) => Deliver(sender, message, typeof(TSender), null, null);
        void IMessagingCenter.Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source)
            => Add(subscriber, message, typeof(TSender), typeof(TArgs), (s, a) => callback((TSender)s, (TArgs)a), source);
        void IMessagingCenter.Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source)
            => Add(subscriber, message, typeof(TSender), null, (s, a) => callback((TSender)s), source);
        void IMessagingCenter.Unsubscribe<TSender, TArgs>(object subscriber, string message) => Remove(subscriber, message, typeof(TSender), typeof(TArgs));
        void IMessagingCenter.Unsubscribe<TSender>(object subscriber, string message) => Remove(subscriber, message, typeof(TSender), null);
    }

    public enum TargetIdiom { Unsupported, Phone, Tablet, Desktop, TV, Watch }
    public enum TargetPlatform { Other, iOS, Android, WinPhone, Windows }
    public enum FlowDirection { MatchParent, LeftToRight, RightToLeft }

    public static class Device
    {
        public const string iOS = "iOS", Android = "Android", UWP = "UWP", macOS = "macOS", GTK = "GTK", Tizen = "Tizen", WPF = "WPF";
        /// <summary>
        /// Settable here and Android by default, as Idiom is Phone; in Xamarin.Forms both are
        /// read-only and come from the device.
        /// </summary>
        public static string RuntimePlatform { get; set; } = Android;
        public static TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;
        /// <summary>
        /// Always left to right here, whereas Xamarin.Forms reads the device's layout direction.
        /// </summary>
        public static FlowDirection FlowDirection => FlowDirection.LeftToRight;

        /// <summary>The main thread's loop (the console host installs one); without it, work runs inline.</summary>
        internal static SynchronizationContext MainContext;
        internal static int MainThreadId = -1;
        public static bool IsInvokeRequired => MainContext != null && Thread.CurrentThread.ManagedThreadId != MainThreadId;

        public static void BeginInvokeOnMainThread(Action action)
        {
            // With no MainContext the action runs at once on the calling thread, whereas
            // Xamarin.Forms always queues it for the UI thread.
            if (MainContext == null) { action(); return; }
            MainContext.Post(_ => action(), null);
        }

        public static Task InvokeOnMainThreadAsync(Action action) => InvokeOnMainThreadAsync(() => { action(); return true; });
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => InvokeOnMainThreadAsync<Task>(funcTask).Unwrap();
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => InvokeOnMainThreadAsync<Task<T>>(funcTask).Unwrap();
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            if (!IsInvokeRequired)
            {
                try { return Task.FromResult(func()); } catch (Exception ex) { return Task.FromException<T>(ex); }
            }
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            BeginInvokeOnMainThread(() => { try { tcs.SetResult(func()); } catch (Exception ex) { tcs.SetException(ex); } });
            return tcs.Task;
        }

        public static Task<SynchronizationContext> GetMainThreadSynchronizationContextAsync() => Task.FromResult(MainContext ?? SynchronizationContext.Current);

        /// <summary>Calls back on the main loop every interval while the callback returns true.</summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                bool again;
                try { again = callback(); } catch { again = false; throw; }
                finally { }
                if (again) timer.Change(interval, Timeout.InfiniteTimeSpan); else timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Only reports the URI to the console host; Xamarin.Forms hands it to the platform to
        /// open.
        /// </summary>
        public static void OpenUri(Uri uri) => ConsoleHost.Notify("OPEN " + uri);

        /// <summary>
        /// useOldSizes is ignored here.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => GetNamedSize(size, targetElementType);
        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());
        /// <summary>
        /// Gives the same fixed sizes for every platform and element type, whereas Xamarin.Forms
        /// asks the platform, so the real values vary.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public static class Styles
        {
            public const string TitleStyleKey = "TitleStyle", SubtitleStyleKey = "SubtitleStyle", BodyStyleKey = "BodyStyle", ListItemTextStyleKey = "ListItemTextStyle", ListItemDetailTextStyleKey = "ListItemDetailTextStyle", CaptionStyleKey = "CaptionStyle";
        }
    }

    // ---------- attributes and XAML support types that the code names ----------

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public PreserveAttribute() { }
        public PreserveAttribute(bool allMembers, bool conditional) { AllMembers = allMembers; Conditional = conditional; }
        public bool AllMembers;
        public bool Conditional;
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportFontAttribute : Attribute
    {
        public ExportFontAttribute(string fontFileName) { FontFileName = fontFileName; }
        public string FontFileName { get; }
        public string Alias { get; set; }
    }

    public class On
    {
        public IList<string> Platform { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty(nameof(Platforms))]
    public class OnPlatform<T>
    {
        public OnPlatform() { Platforms = new List<On>(); }
        public IList<On> Platforms { get; }
        public T Default { get; set; }
        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            foreach (var on in onPlatform.Platforms)
                if (on.Platform != null && on.Platform.Contains(Device.RuntimePlatform))
                    return (T)BindableObject.ConvertTo(on.Value, typeof(T));
            return onPlatform.Default;
        }
    }

    public class OnIdiom<T>
    {
        public T Phone { get; set; }
        public T Tablet { get; set; }
        public T Desktop { get; set; }
        public T TV { get; set; }
        public T Watch { get; set; }
        public T Default { get; set; }
        /// <summary>
        /// Only Tablet and Desktop are checked, so TV, Watch and unknown idioms get Phone, and
        /// Default is never used; Xamarin.Forms also picks the TV and Watch values and falls back
        /// to Default when the current idiom's value is not set.
        /// </summary>
        public static implicit operator T(OnIdiom<T> onIdiom) => Device.Idiom == TargetIdiom.Tablet ? onIdiom.Tablet : Device.Idiom == TargetIdiom.Desktop ? onIdiom.Desktop : onIdiom.Phone;
    }
}
