// Stand-in for Xamarin.Forms (the UI framework and its renderer, not rebuilt): bindable properties and the binding engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        public static readonly object UnsetValue = new object();
        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        public bool IsReadOnly { get; }
        internal bool IsAttached;
        internal BindingPropertyChangedDelegate Changed;
        internal BindingPropertyChangingDelegate Changing;
        internal ValidateValueDelegate Validate;
        internal CoerceValueDelegate Coerce;
        internal CreateDefaultValueDelegate DefaultCreator;

        BindableProperty(string name, Type returnType, Type declaringType, object defaultValue, BindingMode mode, ValidateValueDelegate validate,
            BindingPropertyChangedDelegate changed, BindingPropertyChangingDelegate changing, CoerceValueDelegate coerce, CreateDefaultValueDelegate creator, bool readOnly, bool attached)
        {
            PropertyName = name; ReturnType = returnType; DeclaringType = declaringType;
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null) defaultValue = Activator.CreateInstance(returnType);
            DefaultValue = defaultValue;
            DefaultBindingMode = mode == BindingMode.Default ? BindingMode.OneWay : mode;
            Validate = validate; Changed = changed; Changing = changing; Coerce = coerce; DefaultCreator = creator; IsReadOnly = readOnly; IsAttached = attached;
        }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false, false);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false, true);

        public static BindablePropertyKey CreateReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWayToSource,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindablePropertyKey(new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true, false));

        public override string ToString() => DeclaringType.Name + "." + PropertyName;
    }

    public sealed class BindablePropertyKey
    {
        internal BindablePropertyKey(BindableProperty p) { BindableProperty = p; }
        public BindableProperty BindableProperty { get; }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null,
            propertyChanged: (b, o, n) => b.BindingContextChangedInternal());

        sealed class Slot { public object Value; public bool IsSet, FromStyle; public BindingExpression Binding; public string DynamicKey; }
        readonly Dictionary<BindableProperty, Slot> slots = new Dictionary<BindableProperty, Slot>();
        bool contextInherited;

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext { get => GetValue(BindingContextProperty); set { contextInherited = false; SetValue(BindingContextProperty, value); } }

        Slot GetSlot(BindableProperty p, bool create)
        {
            lock (slots)
            {
                if (!slots.TryGetValue(p, out var s) && create) slots[p] = s = new Slot();
                return s;
            }
        }

        public object GetValue(BindableProperty property)
        {
            var s = GetSlot(property, false);
            if (s != null && s.IsSet) return s.Value;
            if (property.DefaultCreator != null)
            {
                s = GetSlot(property, true);
                s.Value = property.DefaultCreator(this); s.IsSet = true;
                return s.Value;
            }
            return property.DefaultValue;
        }

        /// <summary>
        /// Once a default value creator has run, GetValue marks the slot as set, so this gives true
        /// for a created default in this stub, whereas Xamarin.Forms still reports such a property
        /// as not set.
        /// </summary>
        public bool IsSet(BindableProperty property) { var s = GetSlot(property, false); return s != null && s.IsSet; }

        public void SetValue(BindableProperty property, object value)
        {
            if (property.IsReadOnly) throw new InvalidOperationException($"{property} is read-only");
            var slot = GetSlot(property, false);
            if (slot != null) slot.FromStyle = false;
            SetValueCore(property, value, false);
        }
        public void SetValue(BindablePropertyKey key, object value) => SetValueCore(key.BindableProperty, value, false);
        protected void SetValueCore(BindableProperty property, object value) => SetValueCore(property, value, false);

        /// <summary>True when the property has its own value or binding (which a style must not override).</summary>
        internal bool IsLocallySet(BindableProperty p) { var s = GetSlot(p, false); return s != null && !s.FromStyle && (s.IsSet && p.DefaultCreator == null || s.Binding != null || s.DynamicKey != null); }
        internal void MarkFromStyle(BindableProperty p) => GetSlot(p, true).FromStyle = true;

        internal void SetValueCore(BindableProperty property, object value, bool fromBinding)
        {
            // A direct SetValue whose value cannot be converted stores it with its wrong type in
            // this stub, where Xamarin.Forms logs a warning and leaves the property unchanged.
            value = ConvertTo(value, property.ReturnType, this);
            // As Xamarin.Forms does, a bound value of the wrong type is skipped (a binding warning), not set.
            if (fromBinding && value != null && !(Nullable.GetUnderlyingType(property.ReturnType) ?? property.ReturnType).IsInstanceOfType(value)) return;
            if (property.Validate != null && !property.Validate(this, value)) throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
            if (property.Coerce != null) value = property.Coerce(this, value);
            var s = GetSlot(property, true);
            var old = s.IsSet ? s.Value : GetValue(property);
            if (Equals(old, value)) { s.IsSet = true; s.Value = value; return; }
            property.Changing?.Invoke(this, old, value);
            OnPropertyChanging(property.PropertyName);
            s.Value = value; s.IsSet = true;
            OnPropertyChanged(property.PropertyName);
            property.Changed?.Invoke(this, old, value);
            if (!fromBinding && s.Binding != null) s.Binding.PushToSource(value);
        }

        public void ClearValue(BindableProperty property)
        {
            // Unlike Xamarin.Forms, this stub's ClearValue does not throw for a read-only property
            // and raises neither PropertyChanging nor the property's changing delegate; only
            // PropertyChanged and the changed delegate follow, and only when the resulting value
            // differs.
            var s = GetSlot(property, false);
            if (s == null || !s.IsSet) return;
            var old = s.Value;
            s.IsSet = false; s.Value = null;
            var now = GetValue(property);
            if (!Equals(old, now)) { OnPropertyChanged(property.PropertyName); property.Changed?.Invoke(this, old, now); }
        }
        public void ClearValue(BindablePropertyKey key) => ClearValue(key.BindableProperty);

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (binding == null) throw new ArgumentNullException(nameof(binding));
            var s = GetSlot(targetProperty, true);
            s.FromStyle = false;
            s.Binding?.Detach();
            s.Binding = new BindingExpression(this, targetProperty, binding);
            s.Binding.Apply(BindingContext);
        }

        public void RemoveBinding(BindableProperty property)
        {
            var s = GetSlot(property, false);
            if (s?.Binding != null) { s.Binding.Detach(); s.Binding = null; }
        }

        public BindingBase GetBinding(BindableProperty property) => GetSlot(property, false)?.Binding?.Binding;

        internal static void SetInheritedBindingContext(BindableObject child, object context)
        {
            if (child == null) return;
            var s = child.GetSlot(BindingContextProperty, false);
            if (s != null && s.IsSet && !child.contextInherited) return;
            child.contextInherited = true;
            child.SetValueCore(BindingContextProperty, context, true);
            child.contextInherited = true;
        }

        List<BindingExpression> extraBindings;
        internal void AddExtraBinding(BindingExpression e)
        {
            lock (slots) (extraBindings ??= new List<BindingExpression>()).Add(e);
            e.Apply(BindingContext);
        }

        void BindingContextChangedInternal()
        {
            List<BindingExpression> exprs;
            lock (slots) exprs = slots.Values.Where(x => x.Binding != null).Select(x => x.Binding).Concat(extraBindings ?? Enumerable.Empty<BindingExpression>()).ToList();
            var ctx = BindingContext;
            foreach (var e in exprs) e.Apply(ctx);
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null) => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

        public void ApplyBindings() => BindingContextChangedInternal();

        /// <summary>The colours that bindings set here (none and transparent left out), for the console host.</summary>
        internal IEnumerable<KeyValuePair<string, Color>> BoundColors()
        {
            lock (slots) return slots.Where(x => x.Value.Binding != null && x.Value.Value is Color c && !c.IsDefault && c.A > 0)
                .Select(x => new KeyValuePair<string, Color>(x.Key.PropertyName, (Color)x.Value.Value)).ToList();
        }

        internal void SetDynamicResourceKey(BindableProperty p, string key) => GetSlot(p, true).DynamicKey = key;
        internal IEnumerable<KeyValuePair<BindableProperty, string>> DynamicResourceKeys()
        {
            lock (slots) return slots.Where(x => x.Value.DynamicKey != null).Select(x => new KeyValuePair<BindableProperty, string>(x.Key, x.Value.DynamicKey)).ToList();
        }

        /// <summary>Converts a value for a property of type <paramref name="type"/> (strings through the XAML converters).</summary>
        internal static object ConvertTo(object value, Type type, object context = null)
        {
            if (value == null || type == null || type == typeof(object) || type.IsInstanceOfType(value)) return value;
            var under = Nullable.GetUnderlyingType(type) ?? type;
            if (under.IsInstanceOfType(value)) return value;
            if (value is string str) return Xaml.XamlConverter.FromString(str, under);
            var implicitOp = under.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == under && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (implicitOp != null) return implicitOp.Invoke(null, new[] { value });
            if (under.IsEnum) return Enum.ToObject(under, value);
            if (under == typeof(string)) return Convert.ToString(value, CultureInfo.CurrentCulture);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(under))
            {
                try { return Convert.ChangeType(value, under, CultureInfo.InvariantCulture); } catch { }
            }
            return value;
        }
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public interface IMultiValueConverter
    {
        object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);
        object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
        internal static readonly object NoValue = new object();
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";
        public Binding() { }
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
        { Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source; }
        public string Path { get; set; } = SelfPath;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
        public string UpdateSourceEventName { get; set; }
    }

    [ContentProperty(nameof(Bindings))]
    public sealed class MultiBinding : BindingBase
    {
        public IList<BindingBase> Bindings { get; } = new List<BindingBase>();
        public IMultiValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    /// <summary>A {TemplateBinding}: binds to the templated parent (control templates are not instantiated here).</summary>
    public sealed class TemplateBinding : BindingBase
    {
        /// <summary>
        /// Control templates are not built here, so this stub resolves the path against the
        /// target's BindingContext, as an ordinary Binding would, not against a templated parent as
        /// in Xamarin.Forms.
        /// </summary>
        public TemplateBinding() { }
        public TemplateBinding(string path) { Path = path; }
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    /// <summary>One applied binding: watches each INotifyPropertyChanged along the path.</summary>
    internal sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly BindableProperty property;
        internal readonly BindingBase Binding;
        readonly List<(INotifyPropertyChanged obj, PropertyChangedEventHandler h)> hooks = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        readonly List<BindingExpression> children = new List<BindingExpression>();
        object context;
        bool applied, themeHooked;
        readonly Action<object> sink;

        public BindingExpression(BindableObject target, BindableProperty property, BindingBase binding, Action<object> sink = null)
        { this.target = target; this.property = property; Binding = binding; this.sink = sink; }

        BindingMode Mode => Binding.Mode == BindingMode.Default ? property.DefaultBindingMode : Binding.Mode;

        public void Detach()
        {
            foreach (var (o, h) in hooks) o.PropertyChanged -= h;
            hooks.Clear();
            foreach (var c in children) c.Detach();
            children.Clear();
        }

        public void Apply(object bindingContext)
        {
            // A binding with a Source resolves it only on the first Apply; a relative source found
            // then is kept, and is not looked up again when the element's parents change, as
            // Xamarin.Forms does.
            if (Binding is Binding b && b.Source != null) { if (applied) return; bindingContext = b.Source is RelativeBindingSource r ? r.Resolve(target) : b.Source; }
            if (Mode == BindingMode.OneTime && applied && Equals(context, bindingContext)) return;
            Detach();
            context = bindingContext;
            applied = true;
            if (Binding is AppThemeBinding atb)
            {
                target.SetValueCore(property, atb.Current, true);
                if (!themeHooked && Application.Current != null) { themeHooked = true; Application.Current.RequestedThemeChanged += (s, e) => target.SetValueCore(property, atb.Current, true); }
                return;
            }
            if (Binding is MultiBinding mb)
            {
                foreach (var inner in mb.Bindings)
                {
                    var child = new BindingExpression(target, property, inner, _ => UpdateTarget());
                    children.Add(child);
                    child.Apply(bindingContext);
                }
                UpdateTarget();
                return;
            }
            if (Mode == BindingMode.OneWayToSource) { PushToSource(target.GetValue(property)); Hook(); return; }
            UpdateTarget();
        }

        internal static List<string> SplitPath(string path)
        {
            var parts = new List<string>();
            if (string.IsNullOrWhiteSpace(path) || path.Trim() == ".") return parts;
            foreach (var raw in path.Trim().Split('.'))
            {
                var p = raw.Trim();
                int i = p.IndexOf('[');
                if (i > 0) { parts.Add(p.Substring(0, i)); p = p.Substring(i); }
                while (p.StartsWith("["))
                {
                    int j = p.IndexOf(']');
                    parts.Add(p.Substring(0, j + 1)); p = p.Substring(j + 1);
                }
                if (p.Length > 0) parts.Add(p);
            }
            return parts;
        }

        string Path => Binding is Binding b ? b.Path : (Binding as TemplateBinding)?.Path;

        /// <summary>Walks the path, hooking PropertyChanged on each step; returns NoValue if the path breaks.</summary>
        object Resolve(out object last, out string lastPart)
        {
            foreach (var (o, h) in hooks) o.PropertyChanged -= h;
            hooks.Clear();
            var parts = SplitPath(Path);
            object cur = context; last = null; lastPart = null;
            for (int i = 0; i < parts.Count; i++)
            {
                if (cur == null) return BindingBase.NoValue;
                var part = parts[i];
                if (cur is INotifyPropertyChanged npc)
                {
                    var name = part.StartsWith("[") ? "Item" : part;
                    PropertyChangedEventHandler h = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name || (name == "Item" && e.PropertyName.StartsWith("Item"))) Changed();
                    };
                    npc.PropertyChanged += h; hooks.Add((npc, h));
                }
                last = cur; lastPart = part;
                if (!TryGetMember(cur, part, out cur)) return BindingBase.NoValue;
            }
            return cur;
        }

        static bool TryGetMember(object obj, string part, out object value)
        {
            value = null;
            var t = obj.GetType();
            if (part.StartsWith("["))
            {
                var idx = part.Substring(1, part.Length - 2);
                if (obj is IList list && int.TryParse(idx, out var n)) { if (n < 0 || n >= list.Count) return false; value = list[n]; return true; }
                if (obj is IDictionary dict) { value = dict.Contains(idx) ? dict[idx] : null; return true; }
                var indexer = t.GetProperties().FirstOrDefault(p => p.GetIndexParameters().Length == 1);
                if (indexer == null) return false;
                var pt = indexer.GetIndexParameters()[0].ParameterType;
                try { value = indexer.GetValue(obj, new[] { BindableObject.ConvertTo(idx, pt) }); return true; } catch { return false; }
            }
            var prop = FindProperty(t, part);
            if (prop != null) { try { value = prop.GetValue(obj); } catch (TargetInvocationException) { return false; } return true; }
            var field = t.GetField(part, BindingFlags.Public | BindingFlags.Instance);
            if (field != null) { value = field.GetValue(obj); return true; }
            return false;
        }

        internal static PropertyInfo FindProperty(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        void Changed()
        {
            if (Mode == BindingMode.OneTime || Mode == BindingMode.OneWayToSource) return;
            UpdateTarget();
        }

        internal object Evaluate()
        {
            var v = Resolve(out _, out _);
            return v;
        }

        void UpdateTarget()
        {
            object value;
            if (Binding is MultiBinding mb)
            {
                var values = children.Select(c => c.CurrentValue()).ToArray();
                value = mb.Converter != null ? mb.Converter.Convert(values, property.ReturnType, mb.ConverterParameter, CultureInfo.CurrentUICulture)
                    : mb.StringFormat != null ? string.Format(mb.StringFormat, values) : values.FirstOrDefault();
            }
            else
            {
                value = CurrentValue();
                if (value == BindingBase.NoValue) value = Binding.FallbackValue ?? property.DefaultValue;
            }
            if (sink != null) { sink(value); return; }
            target.SetValueCore(property, value, true);
        }

        object CurrentValue()
        {
            var value = Resolve(out _, out _);
            if (value == BindingBase.NoValue) return value;
            var (conv, param) = Converter();
            if (conv != null) value = conv.Convert(value, property.ReturnType, param, CultureInfo.CurrentUICulture);
            if (value == null && Binding.TargetNullValue != null) value = Binding.TargetNullValue;
            if (Binding.StringFormat != null && sink == null) value = string.Format(CultureInfo.CurrentCulture, Binding.StringFormat, value);
            return value;
        }

        (IValueConverter, object) Converter() => Binding is Binding b ? (b.Converter, b.ConverterParameter) : Binding is TemplateBinding tb ? (tb.Converter, tb.ConverterParameter) : (null, null);

        public void PushToSource(object value)
        {
            var m = Mode;
            if (m != BindingMode.TwoWay && m != BindingMode.OneWayToSource) return;
            if (Binding is MultiBinding) return;
            var parts = SplitPath(Path);
            if (parts.Count == 0) return;
            Resolve(out var owner, out var part);
            if (owner == null || part == null) return;
            if (m == BindingMode.OneWayToSource) { foreach (var (o, h) in hooks) o.PropertyChanged -= h; hooks.Clear(); }
            var (conv, param) = Converter();
            Type destType = typeof(object);
            PropertyInfo prop = part.StartsWith("[") ? null : FindProperty(owner.GetType(), part);
            if (prop != null) destType = prop.PropertyType;
            if (conv != null) value = conv.ConvertBack(value, destType, param, CultureInfo.CurrentUICulture);
            try
            {
                if (prop != null) { if (prop.CanWrite) prop.SetValue(owner, BindableObject.ConvertTo(value, destType)); }
                else if (part.StartsWith("[") && owner is IList list && int.TryParse(part.Trim('[', ']'), out var n)) list[n] = value;
                else if (part.StartsWith("[") && owner is IDictionary dict) dict[part.Trim('[', ']')] = value;
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is InvalidCastException) { }
        }

        void Hook() => Resolve(out _, out _);
    }

    public enum RelativeBindingSourceMode { TemplatedParent, Self, FindAncestor, FindAncestorBindingContext }

    public sealed class RelativeBindingSource
    {
        public RelativeBindingSource(RelativeBindingSourceMode mode, Type ancestorType = null, int ancestorLevel = 1) { Mode = mode; AncestorType = ancestorType; AncestorLevel = ancestorLevel; }
        public RelativeBindingSourceMode Mode { get; }
        public Type AncestorType { get; }
        public int AncestorLevel { get; }
        public static RelativeBindingSource Self { get; } = new RelativeBindingSource(RelativeBindingSourceMode.Self);
        internal object Resolve(BindableObject target)
        {
            if (Mode == RelativeBindingSourceMode.Self) return target;
            for (var e = (target as Element)?.Parent; e != null; e = e.Parent)
                if (AncestorType == null || AncestorType.IsInstanceOfType(e) || AncestorType.IsInstanceOfType(e.BindingContext))
                    return Mode == RelativeBindingSourceMode.FindAncestorBindingContext || !AncestorType.IsInstanceOfType(e) ? e.BindingContext : e;
            return null;
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));

        public static void SetOnAppTheme<T>(this BindableObject self, BindableProperty targetProperty, T light, T dark)
            => self.SetBinding(targetProperty, new AppThemeBinding { Light = light, Dark = dark });

        public static void SetAppThemeColor(this BindableObject self, BindableProperty targetProperty, Color light, Color dark)
            => self.SetOnAppTheme(targetProperty, light, dark);
    }
}
