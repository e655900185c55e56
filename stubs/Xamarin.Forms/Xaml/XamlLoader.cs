// Stand-in for Xamarin.Forms (the UI framework and its renderer, not rebuilt): the run-time XAML loader, building the element tree by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Builds an object tree from XAML text at run time by reflection, without compiling the XAML
    /// first. Extensions.LoadFromXaml gets the text, either passed in or found by XamlResources,
    /// which reads the x:Class of every embedded .xaml in the calling type's assembly once and
    /// caches the result. XamlLoader.Load parses the text and registers a fresh NameScope on the
    /// root. Populate and Create then walk the elements, resolving types through the known xmlns
    /// map, applying attributes, property elements and content, and evaluating markup extensions,
    /// with XamlConverter turning attribute strings into typed values. Bindings whose x:Reference
    /// source named a later element are queued in deferred and applied once the whole tree exists.
    /// </summary>
    public static class Extensions
    {
        /// <summary>Builds the tree of the .xaml whose x:Class is <paramref name="callingType"/> (an embedded resource of its assembly) onto <paramref name="view"/>.</summary>
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var xaml = XamlResources.Find(callingType) ?? throw new XamlParseException($"No embedded .xaml resource with x:Class=\"{callingType.FullName}\" in {callingType.Assembly.GetName().Name}");
            XamlLoader.Load(view, xaml, callingType);
            return view;
        }

        /// <summary>Builds the tree of the given XAML text onto <paramref name="view"/>.</summary>
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            XamlLoader.Load(view, xaml, view.GetType());
            return view;
        }

        /// <summary>Attributes the loader skipped because the stand-in lacks the member (visual-only ones); for diagnostics.</summary>
        public static IReadOnlyCollection<string> SkippedAttributes => XamlLoader.Skipped.ToList();
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    [Flags] public enum XamlCompilationOptions { Skip = 1 << 0, Compile = 1 << 1 }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        /// <summary>
        /// This stub has no CallerFilePath on the parameter, so FilePath stays empty unless a path
        /// is passed; in Xamarin.Forms the compiler fills in the caller's source file path.
        /// </summary>
        public XamlFilePathAttribute(string filePath = "") { FilePath = filePath; }
        public string FilePath { get; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception inner = null) : base(message, inner) { }
    }

    public interface IMarkupExtension { object ProvideValue(IServiceProvider serviceProvider); }
    public interface IMarkupExtension<out T> : IMarkupExtension { new T ProvideValue(IServiceProvider serviceProvider); }
    public interface IProvideValueTarget { object TargetObject { get; } object TargetProperty { get; } }
    public interface IRootObjectProvider { object RootObject { get; } }

    /// <summary>{AppThemeBinding Light=..., Dark=...}: the value for the app's current theme.</summary>
    public class AppThemeBindingExtension : IMarkupExtension<BindingBase>
    {
        public object Default { get; set; }
        public object Light { get; set; }
        public object Dark { get; set; }
        public object Value { get; private set; }
        public BindingBase ProvideValue(IServiceProvider serviceProvider) => new AppThemeBinding { Light = Light ?? Default, Dark = Dark ?? Default, Default = Default };
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    /// <summary>Finds the embedded .xaml of a class by its x:Class.</summary>
    internal static class XamlResources
    {
        static readonly Dictionary<Assembly, Dictionary<string, string>> byAssembly = new Dictionary<Assembly, Dictionary<string, string>>();

        public static string Find(Type type)
        {
            Dictionary<string, string> map;
            lock (byAssembly)
            {
                if (!byAssembly.TryGetValue(type.Assembly, out map))
                {
                    map = new Dictionary<string, string>();
                    foreach (var name in type.Assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                    {
                        using (var s = type.Assembly.GetManifestResourceStream(name))
                        using (var r = new StreamReader(s))
                        {
                            var text = r.ReadToEnd();
                            var cls = ReadClass(text);
                            if (cls != null && !map.ContainsKey(cls)) map[cls] = text;
                        }
                    }
                    byAssembly[type.Assembly] = map;
                }
            }
            return map.TryGetValue(type.FullName, out var xaml) ? xaml : null;
        }

        static string ReadClass(string text)
        {
            try
            {
                using (var reader = XmlReader.Create(new StringReader(text)))
                    while (reader.Read())
                        if (reader.NodeType == XmlNodeType.Element) return reader.GetAttribute("Class", XamlLoader.X2009) ?? reader.GetAttribute("Class", XamlLoader.X2006);
            }
            catch (XmlException) { }
            return null;
        }
    }

    /// <summary>Reads XAML into objects.</summary>
    internal sealed class XamlLoader
    {
        public const string Forms = "http://xamarin.com/schemas/2014/forms", X2009 = "http://schemas.microsoft.com/winfx/2009/xaml", X2006 = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly Dictionary<string, string[]> KnownXmlns = new Dictionary<string, string[]>
        {
            [Forms] = new[] { "Xamarin.Forms", "Xamarin.Forms.Xaml" },
            ["http://xamarin.com/schemas/2020/toolkit"] = new[] { "Xamarin.CommunityToolkit.UI.Views", "Xamarin.CommunityToolkit.Effects", "Xamarin.CommunityToolkit.Behaviors", "Xamarin.CommunityToolkit.Converters", "Xamarin.CommunityToolkit.Extensions", "Xamarin.CommunityToolkit.Markup", "Xamarin.CommunityToolkit.ObjectModel", "Xamarin.CommunityToolkit.Core", "Xamarin.CommunityToolkit" },
            ["http://sharpnado.com"] = new[] { "Sharpnado.MaterialFrame", "Sharpnado.Shades", "Sharpnado.Tabs", "Sharpnado.CollectionView" },
        };
        internal static readonly HashSet<string> Skipped = new HashSet<string>();

        readonly object root;
        readonly NameScope scope;
        readonly XamlLoader outer;
        readonly List<object> ancestors;
        readonly List<Type> targetTypes = new List<Type>();
        readonly List<Action> deferred = new List<Action>();

        XamlLoader(object root, NameScope scope, XamlLoader outer, List<object> ancestors)
        { this.root = root; this.scope = scope; this.outer = outer; this.ancestors = ancestors; }

        public static void Load(object view, string xaml, Type callingType)
        {
            XDocument doc;
            try { doc = XDocument.Parse(xaml, LoadOptions.SetLineInfo); }
            catch (XmlException ex) { throw new XamlParseException($"{callingType.FullName}: {ex.Message}", ex); }
            var scope = new NameScope();
            if (view is Element e) NameScope.SetNameScope(e, scope);
            var loader = new XamlLoader(view, scope, null, new List<object>());
            loader.Populate(view, doc.Root);
            foreach (var bind in loader.deferred) bind();
        }

        // ---------- types ----------

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        static bool referencesLoaded;

        static IEnumerable<string> Namespaces(XNamespace ns, out string assemblyHint)
        {
            assemblyHint = null;
            var uri = ns.NamespaceName;
            if (KnownXmlns.TryGetValue(uri, out var list)) return list;
            if (uri.StartsWith("clr-namespace:"))
            {
                var parts = uri.Substring("clr-namespace:".Length).Split(';');
                foreach (var p in parts.Skip(1)) if (p.StartsWith("assembly=")) assemblyHint = p.Substring("assembly=".Length);
                return new[] { parts[0] };
            }
            if (uri.StartsWith("using:")) return new[] { uri.Substring(6) };
            return null;
        }

        internal static bool IsKnownNamespace(XNamespace ns) => ns.NamespaceName == X2009 || ns.NamespaceName == X2006 || Namespaces(ns, out _) != null;

        internal static Type FindType(XNamespace ns, string name, bool markupExtension = false)
        {
            var namespaces = Namespaces(ns, out var hint);
            if (namespaces == null) return null;
            var key = ns.NamespaceName + "|" + name + "|" + markupExtension;
            lock (typeCache) if (typeCache.TryGetValue(key, out var cached)) return cached;
            var candidates = markupExtension ? new[] { name + "Extension", name } : new[] { name };
            Type found = null;
            for (int attempt = 0; attempt < 2 && found == null; attempt++)
            {
                if (attempt == 1) LoadReferences(hint);
                var asms = AppDomain.CurrentDomain.GetAssemblies();
                foreach (var n in namespaces)
                    foreach (var c in candidates)
                        foreach (var a in asms)
                        {
                            Type t;
                            try { t = a.GetType(n + "." + c, false); } catch { continue; }
                            if (t != null && (t.IsPublic || t.IsNestedPublic || hint == null || a == typeof(XamlLoader).Assembly)) { found = t; goto done; }
                        }
                done:;
            }
            lock (typeCache) typeCache[key] = found;
            return found;
        }

        static void LoadReferences(string hint)
        {
            if (hint != null) { try { Assembly.Load(new AssemblyName(hint)); } catch { } }
            if (referencesLoaded) return;
            referencesLoaded = true;
            var seen = new HashSet<string>();
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (queue.Count > 0)
            {
                var a = queue.Dequeue();
                if (!seen.Add(a.FullName)) continue;
                AssemblyName[] refs;
                try { refs = a.GetReferencedAssemblies(); } catch { continue; }
                foreach (var r in refs)
                {
                    if (seen.Contains(r.FullName) || r.Name.StartsWith("System") || r.Name.StartsWith("Microsoft") || r.Name == "netstandard" || r.Name == "mscorlib") continue;
                    try { queue.Enqueue(Assembly.Load(r)); } catch { }
                }
            }
        }

        Type ResolveTypeName(string qualified, XElement context)
        {
            qualified = qualified.Trim();
            if (qualified.StartsWith("{")) return (Type)EvalMarkup(qualified, context, null, null);
            var i = qualified.IndexOf(':');
            XNamespace ns = i < 0 ? context.GetDefaultNamespace() : context.GetNamespaceOfPrefix(qualified.Substring(0, i));
            var name = i < 0 ? qualified : qualified.Substring(i + 1);
            if (ns != null && (ns.NamespaceName == X2009 || ns.NamespaceName == X2006)) return XType(name) ?? throw Error(context, $"Unknown x:{name}");
            return FindType(ns ?? XNamespace.None, name) ?? throw Error(context, $"Type {qualified} not found in xmlns {ns?.NamespaceName}");
        }

        static Type XType(string name)
        {
            switch (name)
            {
                case "String": return typeof(string);
                case "Double": return typeof(double);
                case "Single": return typeof(float);
                case "Int32": return typeof(int);
                case "Int64": return typeof(long);
                case "Boolean": return typeof(bool);
                case "Decimal": return typeof(decimal);
                case "Object": return typeof(object);
                case "TimeSpan": return typeof(TimeSpan);
                case "DateTime": return typeof(DateTime);
                case "Char": return typeof(char);
                case "Byte": return typeof(byte);
                case "Uri": return typeof(Uri);
                default: return null;
            }
        }

        static XamlParseException Error(XObject at, string message)
        {
            var li = (IXmlLineInfo)at;
            return new XamlParseException(li.HasLineInfo() ? $"Position {li.LineNumber}:{li.LinePosition}. {message}" : message);
        }

        // ---------- elements ----------

        bool IsX(XNamespace ns) => ns.NamespaceName == X2009 || ns.NamespaceName == X2006;
        static string XAttr(XElement e, string name) => (e.Attribute(XName.Get(name, X2009)) ?? e.Attribute(XName.Get(name, X2006)))?.Value;
        static bool IsPropertyElement(XElement e) => e.Name.LocalName.Contains('.');
        IEnumerable<XElement> ChildElements(XElement e) => e.Elements().Where(c => IsKnownNamespace(c.Name.Namespace));

        /// <summary>Makes the object an element stands for (the value, for x:String, OnPlatform and value types).</summary>
        object Create(XElement el, Type expected = null)
        {
            var ns = el.Name.Namespace;
            var name = el.Name.LocalName;
            if (IsX(ns))
            {
                if (name == "Null") return null;
                if (name == "Static") return EvalStatic(XAttr(el, "Member") ?? el.Attribute("Member")?.Value, el);
                if (name == "Type") return ResolveTypeName(el.Attribute("TypeName")?.Value, el);
                if (name == "Reference") return FindName(el.Attribute("Name")?.Value, el);
                if (name == "Array") return CreateArray(el);
                var t = XType(name) ?? throw Error(el, $"Unknown x:{name}");
                return XamlConverter.FromString(el.Value, t);
            }
            if (name == "OnPlatform" || name == "OnIdiom") return EvalOnPlatform(el, expected);
            var typeArgs = XAttr(el, "TypeArguments");
            var type = typeArgs != null
                ? FindType(ns, name + "`" + typeArgs.Split(',').Length)?.MakeGenericType(typeArgs.Split(',').Select(a => ResolveTypeName(a, el)).ToArray())
                : FindType(ns, name);
            if (type == null) throw Error(el, $"Type {name} not found in xmlns {ns.NamespaceName} (no stand-in for it)");
            if (typeof(ElementTemplate).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(new[] { typeof(Func<object>) }) != null && ChildElements(el).Any(c => !IsPropertyElement(c)))
                return CreateTemplate(el, type);
            bool textOnly = !el.HasElements && el.Attributes().All(a => a.IsNamespaceDeclaration || IsX(a.Name.Namespace)) && !string.IsNullOrWhiteSpace(el.Value);
            if (textOnly && (type.IsValueType || type == typeof(string) || XamlConverter.CanConvert(type))) return XamlConverter.FromString(el.Value.Trim(), type);
            object instance;
            var targetTypeAttr = el.Attribute("TargetType")?.Value;
            var ctor = type.GetConstructor(Type.EmptyTypes);
            var arguments = el.Elements().FirstOrDefault(c => IsX(c.Name.Namespace) && c.Name.LocalName == "Arguments");
            try
            {
                if (arguments != null) instance = CreateWithArguments(type, ChildElements(arguments).Select(c => Create(c, null)).ToArray(), el);
                else if (ctor != null) instance = ctor.Invoke(null);
                else if (type.GetConstructor(new[] { typeof(Type) }) != null)
                    instance = Activator.CreateInstance(type, targetTypeAttr != null ? ResolveTypeName(targetTypeAttr, el) : targetTypes.LastOrDefault() ?? typeof(BindableObject));
                else if (type.GetConstructor(new[] { typeof(ItemsLayoutOrientation) }) != null)
                    instance = Activator.CreateInstance(type, XamlConverter.FromString(el.Attribute("Orientation")?.Value ?? "Vertical", typeof(ItemsLayoutOrientation)));
                else instance = Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException ex) { throw Error(el, $"Creating {type.FullName} failed: {ex.InnerException?.Message}"); }
            Populate(instance, el);
            if (instance is IMarkupExtension me && !(instance is BindingBase)) return me.ProvideValue(new ServiceProvider(this, null, null));
            return instance;
        }

        /// <summary>x:Arguments: the constructor whose leading parameters take the arguments, the rest left at their defaults.</summary>
        object CreateWithArguments(Type type, object[] args, XElement el)
        {
            foreach (var c in type.GetConstructors())
            {
                var ps = c.GetParameters();
                if (ps.Length < args.Length || ps.Skip(args.Length).Any(p => !p.IsOptional)) continue;
                if (args.Where((a, i) => a != null && !ps[i].ParameterType.IsInstanceOfType(a)).Any()) continue;
                return c.Invoke(args.Concat(ps.Skip(args.Length).Select(p => p.DefaultValue)).ToArray());
            }
            throw Error(el, $"{type.FullName} has no constructor for the x:Arguments given");
        }

        object CreateArray(XElement el)
        {
            var t = ResolveTypeName(el.Attribute("Type")?.Value ?? "x:Object", el);
            var items = ChildElements(el).Select(c => Create(c, t)).ToList();
            var arr = Array.CreateInstance(t, items.Count);
            for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
            return arr;
        }

        object EvalOnPlatform(XElement el, Type expected)
        {
            var typeArgs = XAttr(el, "TypeArguments");
            var t = typeArgs != null ? ResolveTypeName(typeArgs, el) : expected ?? typeof(object);
            string platform = Device.RuntimePlatform, idiom = Device.Idiom.ToString();
            object Convert(object v) => v is string s ? XamlConverter.FromString(s, Nullable.GetUnderlyingType(t) ?? t) : v;
            if (el.Name.LocalName == "OnIdiom")
            {
                var a = el.Attribute(idiom) ?? el.Attribute("Default");
                if (a != null) return Convert(EvalValue(a.Value, el, null, null));
                var pe = el.Elements().FirstOrDefault(c => c.Name.LocalName == "OnIdiom." + idiom);
                return pe == null ? null : Convert(ValueOfPropertyElement(pe, t));
            }
            foreach (var on in el.Elements().Where(c => c.Name.LocalName == "On"))
            {
                var platforms = (on.Attribute("Platform")?.Value ?? "").Split(',').Select(p => p.Trim());
                if (!platforms.Contains(platform)) continue;
                var va = on.Attribute("Value");
                if (va != null) return Convert(EvalValue(va.Value, on, null, null));
                var child = ChildElements(on).FirstOrDefault(c => c.Name.LocalName == "On.Value");
                return Convert(child != null ? ValueOfPropertyElement(child, t) : ChildElements(on).Select(c => Create(c, t)).FirstOrDefault());
            }
            var def = el.Attribute("Default");
            return def != null ? Convert(EvalValue(def.Value, el, null, null)) : (t.IsValueType ? Activator.CreateInstance(t) : null);
        }

        object ValueOfPropertyElement(XElement pe, Type t)
        {
            var kids = ChildElements(pe).ToList();
            if (kids.Count == 0) return pe.Value.Trim();
            return Create(kids[0], t);
        }

        object CreateTemplate(XElement el, Type type)
        {
            var content = ChildElements(el).First(c => !IsPropertyElement(c));
            var snapshot = ancestors.ToList();
            var outerLoader = this;
            Func<object> build = () =>
            {
                var inner = new NameScope();
                var loader = new XamlLoader(root, inner, outerLoader, snapshot);
                var made = loader.Create(content);
                if (made is Element e) NameScope.SetNameScope(e, inner);
                return made;
            };
            var template = Activator.CreateInstance(type, build);
            ancestors.Add(template);
            try { foreach (var a in el.Attributes()) SetAttribute(template, a, el); } finally { ancestors.RemoveAt(ancestors.Count - 1); }
            return template;
        }

        /// <summary>Applies an element's attributes and children to <paramref name="instance"/>.</summary>
        void Populate(object instance, XElement el)
        {
            var name = XAttr(el, "Name");
            if (name != null)
            {
                scope.RegisterName(name, instance);
                if (instance is Element e && e.StyleId == null) e.StyleId = name;
            }
            ancestors.Add(instance);
            bool pushedTarget = false;
            try
            {
                var tt = el.Attribute("TargetType")?.Value;
                if (tt != null) { targetTypes.Add(ResolveTypeName(tt, el)); pushedTarget = true; }
                else if (instance is VisualElement || instance is Element && !(instance is Setter)) { targetTypes.Add(instance.GetType()); pushedTarget = true; }

                // Property before Value (setters and triggers need the property to convert the value)
                foreach (var a in el.Attributes().OrderBy(a => a.Name.LocalName == "Property" ? 0 : 1))
                    SetAttribute(instance, a, el);

                foreach (var child in ChildElements(el))
                {
                    if (IsPropertyElement(child) && !IsX(child.Name.Namespace)) SetPropertyElement(instance, child, el);
                    else if (IsX(child.Name.Namespace) && (child.Name.LocalName == "Arguments" || child.Name.LocalName == "FactoryMethod")) continue;
                    else AddContent(instance, child, el);
                }
                var text = string.Concat(el.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
                if (text.Length > 0 && !(instance is ElementTemplate)) SetContentText(instance, text, el);
            }
            finally
            {
                ancestors.RemoveAt(ancestors.Count - 1);
                if (pushedTarget) targetTypes.RemoveAt(targetTypes.Count - 1);
            }
        }

        void SetAttribute(object instance, XAttribute a, XElement el)
        {
            if (a.IsNamespaceDeclaration) return;
            var ns = a.Name.Namespace;
            // x:FactoryMethod also falls under this early return, so the instance is still made by
            // a constructor; Xamarin.Forms instead calls the named static factory method.
            if (IsX(ns)) return; // x:Name, x:Key, x:Class, x:DataType, x:TypeArguments, x:FieldModifier
            if (ns != XNamespace.None && !IsKnownNamespace(ns)) return; // d:, mc: and other design-time attributes
            var local = a.Name.LocalName;
            if (instance is ElementTemplate && local != "Key") return;
            if ((local == "TargetType" && (instance is Style || instance is TriggerBase)) || (instance is ItemsLayout && local == "Orientation")) return;
            if (local.Contains('.'))
            {
                var dot = local.LastIndexOf('.');
                var ownerNs = ns == XNamespace.None ? el.GetDefaultNamespace() : ns;
                var owner = FindType(ownerNs, local.Substring(0, dot));
                if (owner == null) { Skip(el, local); return; }
                if (owner.IsInstanceOfType(instance) && FindMember(instance.GetType(), local.Substring(dot + 1)) != null) { SetMember(instance, local.Substring(dot + 1), a.Value, el); return; }
                var bp = FindBindableProperty(owner, local.Substring(dot + 1));
                if (bp == null || !(instance is BindableObject bo)) { Skip(el, local); return; }
                ApplyToBindable(bo, bp, EvalValue(a.Value, el, instance, bp), el);
                return;
            }
            SetMember(instance, local, a.Value, el);
        }

        void Skip(XElement el, string member) { lock (Skipped) Skipped.Add(el.Name.LocalName + "." + member); }

        static MemberInfo FindMember(Type t, string name)
        {
            for (var x = t; x != null; x = x.BaseType)
            {
                var ev = x.GetEvent(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (ev != null) return ev;
                var p = x.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            return FindBindableField(t, name);
        }

        static FieldInfo FindBindableField(Type t, string name)
        {
            for (var x = t; x != null; x = x.BaseType)
            {
                var f = x.GetField(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (f != null && (f.FieldType == typeof(BindableProperty) || f.FieldType == typeof(BindablePropertyKey))) return f;
            }
            return null;
        }

        internal static BindableProperty FindBindableProperty(Type t, string name)
        {
            var v = FindBindableField(t, name)?.GetValue(null);
            return v as BindableProperty ?? (v as BindablePropertyKey)?.BindableProperty;
        }

        void SetMember(object instance, string name, string raw, XElement el)
        {
            var type = instance.GetType();
            var member = FindMember(type, name);
            if (member is EventInfo ev) { WireEvent(instance, ev, raw, el); return; }
            var bp = FindBindableProperty(type, name);
            var prop = member as PropertyInfo;
            if (prop == null && bp == null)
            {
                if (IsHandlerName(raw)) throw Error(el, $"{type.FullName} has no event or property {name} (handler {raw})");
                // An attribute that matches no event, property or bindable property is recorded in
                // Skipped and otherwise ignored; Xamarin.Forms throws a XamlParseException for
                // such an attribute.
                Skip(el, name);
                return;
            }
            var ptype = prop?.PropertyType ?? bp.ReturnType;
            object value;
            if (ptype == typeof(BindableProperty) && !raw.StartsWith("{")) value = ResolveBindableProperty(raw, el);
            else if (ptype == typeof(Type) && !raw.StartsWith("{")) value = ResolveTypeName(raw, el);
            else value = EvalValue(raw, el, instance, (object)bp ?? prop);
            SetValue(instance, prop, bp, value, el);
        }

        bool IsHandlerName(string raw) => root != null && raw.Length > 0 && (char.IsLetter(raw[0]) || raw[0] == '_') && raw.All(c => char.IsLetterOrDigit(c) || c == '_')
            && FindMethod(root.GetType(), raw) != null;

        static MethodInfo FindMethod(Type t, string name)
        {
            for (var x = t; x != null; x = x.BaseType)
            {
                var m = x.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == 2);
                if (m != null) return m;
            }
            return null;
        }

        void WireEvent(object instance, EventInfo ev, string handler, XElement el)
        {
            var method = FindMethod(root.GetType(), handler) ?? throw Error(el, $"No method {handler} on {root.GetType().FullName} for event {ev.Name}");
            var d = Delegate.CreateDelegate(ev.EventHandlerType, method.IsStatic ? null : root, method, false)
                ?? throw Error(el, $"Method {handler} does not match event {ev.Name}");
            ev.AddEventHandler(instance, d);
        }

        BindableProperty ResolveBindableProperty(string raw, XElement el)
        {
            var dot = raw.LastIndexOf('.');
            if (dot > 0)
            {
                var ownerName = raw.Substring(0, dot);
                var i = ownerName.IndexOf(':');
                var ns = i < 0 ? el.GetDefaultNamespace() : el.GetNamespaceOfPrefix(ownerName.Substring(0, i));
                var owner = ns == null || IsX(ns) ? null : FindType(ns, i < 0 ? ownerName : ownerName.Substring(i + 1));
                if (owner == null) { Skip(el, raw); return null; } // an attached property of a type with no stand-in: skipped like other attributes
                return FindBindableProperty(owner, raw.Substring(dot + 1));
            }
            var target = targetTypes.LastOrDefault(t => t != typeof(Setter)) ?? typeof(VisualElement);
            return FindBindableProperty(target, raw);
        }

        void SetValue(object instance, PropertyInfo prop, BindableProperty bp, object value, XElement el)
        {
            if (value is BindingBase binding && !(prop != null && typeof(BindingBase).IsAssignableFrom(prop.PropertyType)) && !(prop != null && prop.PropertyType == typeof(object) && bp == null))
            {
                if (bp != null && instance is BindableObject bo) { bo.SetBinding(bp, binding); return; }
                if (prop != null) { Skip(el, prop.Name); return; }
            }
            if (bp != null && instance is BindableObject target) { ApplyToBindable(target, bp, value, el); return; }
            if (value is DynamicResource d) value = LookupResource(d.Key, el, false);
            if (prop.CanWrite) prop.SetValue(instance, ConvertFor(value, prop.PropertyType, el));
            else if (prop.GetValue(instance) is object existing && value is IEnumerable many && !(value is string)) foreach (var v in many) AddToCollection(existing, v, el);
            else throw Error(el, $"Property {prop.Name} of {instance.GetType().Name} is read-only");
        }

        void ApplyToBindable(BindableObject target, BindableProperty bp, object value, XElement el)
        {
            if (value is BindingBase b) { target.SetBinding(bp, b); return; }
            if (value is DynamicResource d)
            {
                if (target is Element e) { e.SetDynamicResource(bp, d.Key); if (!e.IsSet(bp) || e.Parent == null) TrySetNow(target, bp, d.Key, el); }
                else TrySetNow(target, bp, d.Key, el);
                return;
            }
            try { target.SetValue(bp, ConvertFor(value, bp.ReturnType, el)); }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is ArgumentException) { throw Error(el, $"Cannot set {bp.PropertyName}: {ex.Message}"); }
        }

        void TrySetNow(BindableObject target, BindableProperty bp, string key, XElement el)
        {
            var v = LookupResource(key, el, false);
            if (v != null) Element.ApplyResourceValue(target, bp, v);
        }

        object ConvertFor(object value, Type type, XElement el)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            try { return BindableObject.ConvertTo(value, type); }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is ArgumentException) { throw Error(el, $"Cannot convert '{value}' to {type.Name}: {ex.Message}"); }
        }

        void SetPropertyElement(object instance, XElement pe, XElement el)
        {
            var local = pe.Name.LocalName;
            var dot = local.LastIndexOf('.');
            var owner = FindType(pe.Name.Namespace, local.Substring(0, dot));
            if (owner == null) { Skip(el, local); return; } // an attached property of a type with no stand-in (AutomationProperties): skipped as its attribute form is
            var propName = local.Substring(dot + 1);
            if (owner.IsInstanceOfType(instance) && FindMember(instance.GetType(), propName) != null) { SetPropertyFromElement(instance, propName, pe, el); return; }
            var bp = FindBindableProperty(owner, propName);
            if (bp == null || !(instance is BindableObject bo)) { Skip(el, local); return; }
            var kids = ChildElements(pe).ToList();
            var existing = bo.GetValue(bp);
            if (existing is IList list && !(kids.Count == 1 && bp.ReturnType.IsAssignableFrom(FindType(kids[0].Name.Namespace, kids[0].Name.LocalName) ?? typeof(void))))
            {
                targetTypes.Add(instance.GetType());
                try { foreach (var k in kids) AddToCollection(list, Create(k), k); } finally { targetTypes.RemoveAt(targetTypes.Count - 1); }
                return;
            }
            var value = kids.Count == 0 ? (object)pe.Value.Trim() : Create(kids[0], bp.ReturnType);
            ApplyToBindable(bo, bp, value, pe);
        }

        void SetPropertyFromElement(object instance, string propName, XElement pe, XElement el)
        {
            var type = instance.GetType();
            var prop = FindMember(type, propName) as PropertyInfo;
            var bp = FindBindableProperty(type, propName);
            var ptype = prop?.PropertyType ?? bp?.ReturnType ?? typeof(object);
            var kids = ChildElements(pe).ToList();
            if (kids.Count == 0) { if (pe.Value.Trim().Length > 0) SetValue(instance, prop, bp, pe.Value.Trim(), pe); return; }
            var current = prop?.CanRead == true ? prop.GetValue(instance) : bp != null ? ((BindableObject)instance).GetValue(bp) : null;
            bool isCollection = current != null && !(current is string) && (current is IList || current is ResourceDictionary || current is IDictionary || HasAdd(current));
            if (current is ResourceDictionary rd)
            {
                if (kids.Count == 1 && kids[0].Name.LocalName == "ResourceDictionary" && XAttr(kids[0], "Key") == null && prop != null && prop.CanWrite)
                {
                    var made = (ResourceDictionary)Create(kids[0]);
                    prop.SetValue(instance, made);
                    return;
                }
                ancestors.Add(rd);
                try { foreach (var k in kids) AddContent(rd, k, pe); } finally { ancestors.RemoveAt(ancestors.Count - 1); }
                return;
            }
            if (isCollection)
            {
                var firstType = FindType(kids[0].Name.Namespace, kids[0].Name.LocalName);
                bool replace = kids.Count == 1 && firstType != null && ptype.IsAssignableFrom(firstType) && prop?.CanWrite == true && !(current is IList && typeof(IList).IsAssignableFrom(firstType) && ((IList)current).Count == 0 && false);
                if (!replace)
                {
                    foreach (var k in kids) AddToCollection(current, Create(k, ElementType(current.GetType())), k);
                    return;
                }
            }
            var value = Create(kids[0], ptype);
            if (value is DynamicResource || value is BindingBase || prop == null || bp != null) SetValue(instance, prop, bp, value, pe);
            else SetValue(instance, prop, null, value, pe);
        }

        static bool HasAdd(object o) => o.GetType().GetMethods().Any(m => m.Name == "Add" && m.GetParameters().Length == 1) && o is IEnumerable;

        static Type ElementType(Type collection)
        {
            var itf = collection.GetInterfaces().Concat(new[] { collection }).FirstOrDefault(i => i.IsGenericType && (i.GetGenericTypeDefinition() == typeof(ICollection<>) || i.GetGenericTypeDefinition() == typeof(IList<>)));
            return itf?.GetGenericArguments()[0] ?? typeof(object);
        }

        void AddToCollection(object collection, object item, XElement at)
        {
            var elementType = ElementType(collection.GetType());
            if (item != null && !elementType.IsInstanceOfType(item))
            {
                var op = elementType.GetMethods(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == elementType && m.GetParameters()[0].ParameterType.IsInstanceOfType(item));
                if (op != null) item = op.Invoke(null, new[] { item });
                else if (item is string s) item = XamlConverter.FromString(s, elementType);
            }
            if (collection is IList list && (item == null || elementType.IsInstanceOfType(item) || elementType == typeof(object))) { list.Add(item); return; }
            var add = collection.GetType().GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && (item == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(item)));
            if (add == null) throw Error(at, $"Cannot add {item?.GetType().Name} to {collection.GetType().Name}");
            add.Invoke(collection, new[] { item });
        }

        /// <summary>A child element that is not a property element: resource, content property value, or collection item.</summary>
        void AddContent(object instance, XElement child, XElement el)
        {
            if (instance is ResourceDictionary rd)
            {
                var key = XAttr(child, "Key");
                if (child.Name.LocalName == "ResourceDictionary" && key == null && child.Name.Namespace == Forms) { rd.MergedDictionaries.Add((ResourceDictionary)Create(child)); return; }
                var value = Create(child);
                if (key == null)
                {
                    if (value is Style st) { rd.Add(st.Class != null ? "Xamarin.Forms.StyleClass." + st.Class : st.TargetType.FullName, st); return; }
                    throw Error(child, "Resource without x:Key");
                }
                rd[key] = value;
                return;
            }
            var cp = ContentPropertyOf(instance.GetType());
            if (cp != null)
            {
                var prop = FindMember(instance.GetType(), cp) as PropertyInfo;
                var bp = FindBindableProperty(instance.GetType(), cp);
                var current = prop?.GetValue(instance);
                if (current != null && !(current is string) && (current is IList || HasAdd(current)))
                {
                    AddToCollection(current, Create(child, ElementType(current.GetType())), child);
                    return;
                }
                var value = Create(child, prop?.PropertyType ?? bp?.ReturnType);
                SetValue(instance, prop, bp, value, child);
                return;
            }
            if (instance is IList || HasAdd(instance)) { AddToCollection(instance, Create(child), child); return; }
            throw Error(child, $"{instance.GetType().Name} has no content property for <{child.Name.LocalName}>");
        }

        void SetContentText(object instance, string text, XElement el)
        {
            var cp = ContentPropertyOf(instance.GetType());
            if (cp == null) return;
            var prop = FindMember(instance.GetType(), cp) as PropertyInfo;
            var bp = FindBindableProperty(instance.GetType(), cp);
            SetValue(instance, prop, bp, text, el);
        }

        static string ContentPropertyOf(Type t)
        {
            for (var x = t; x != null; x = x.BaseType)
            {
                var a = x.GetCustomAttributes(false).FirstOrDefault(o => o.GetType().Name == "ContentPropertyAttribute");
                if (a != null) return (string)a.GetType().GetProperty("Name").GetValue(a);
            }
            return null;
        }

        // ---------- values and markup extensions ----------

        object EvalValue(string raw, XElement el, object target, object targetProperty)
        {
            if (raw.StartsWith("{}")) return raw.Substring(2);
            if (raw.StartsWith("{") && raw.Length > 1 && !char.IsDigit(raw[1])) return EvalMarkup(raw, el, target, targetProperty);
            return raw;
        }

        object EvalMarkup(string text, XElement el, object target, object targetProperty)
        {
            var p = new MarkupParser(text);
            var (name, positional, named) = p.Parse();
            T As<T>(string key) where T : class
            {
                var v = V(S(key));
                return v == null || v is T ? (T)v : throw Error(el, $"{key} of {name} is a {v.GetType().Name}, not a {typeof(T).Name}");
            }
            object V(string v) => v != null && v.StartsWith("{") && !v.StartsWith("{}") && v.Length > 1 && !char.IsDigit(v[1]) ? EvalMarkup(v, el, target, targetProperty) : v?.StartsWith("{}") == true ? v.Substring(2) : v;
            string S(string key) => named.TryGetValue(key, out var v) ? v : null;
            var prefixIdx = name.IndexOf(':');
            var prefix = prefixIdx < 0 ? "" : name.Substring(0, prefixIdx);
            var local = prefixIdx < 0 ? name : name.Substring(prefixIdx + 1);
            XNamespace ns = prefixIdx < 0 ? el.GetDefaultNamespace() : el.GetNamespaceOfPrefix(prefix);
            if (ns == null) throw Error(el, $"Unknown prefix {prefix} in {text}");

            if (IsX(ns))
            {
                switch (local)
                {
                    case "Static": return EvalStatic(positional ?? S("Member"), el);
                    case "Type": return ResolveTypeName(positional ?? S("TypeName"), el);
                    case "Reference": return FindName(positional ?? S("Name"), el);
                    case "Null": return null;
                    default: throw Error(el, $"Unknown markup extension x:{local}");
                }
            }
            if (ns == Forms || ns.NamespaceName == Forms)
            {
                switch (local)
                {
                    case "Binding":
                        {
                            var b = new Binding(positional ?? S("Path") ?? ".");
                            if (S("Mode") != null) b.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), S("Mode"));
                            if (S("Converter") != null) b.Converter = As<IValueConverter>("Converter");
                            if (S("ConverterParameter") != null) b.ConverterParameter = V(S("ConverterParameter"));
                            if (S("StringFormat") != null) b.StringFormat = (string)V(S("StringFormat"));
                            if (S("Source") != null)
                                try { b.Source = V(S("Source")); }
                                catch (XamlParseException) when (outer == null && target is BindableObject bo && targetProperty is BindableProperty bp && S("Source").Contains("Reference"))
                                { deferred.Add(() => { b.Source = V(S("Source")); bo.SetBinding(bp, b); }); } // a forward x:Reference: bound once the page is built, as Xamarin.Forms names all elements first
                            if (S("FallbackValue") != null) b.FallbackValue = V(S("FallbackValue"));
                            if (S("TargetNullValue") != null) b.TargetNullValue = V(S("TargetNullValue"));
                            if (S("UpdateSourceEventName") != null) b.UpdateSourceEventName = S("UpdateSourceEventName");
                            return b;
                        }
                    case "TemplateBinding":
                        {
                            var b = new TemplateBinding(positional ?? S("Path"));
                            if (S("Converter") != null) b.Converter = As<IValueConverter>("Converter");
                            if (S("ConverterParameter") != null) b.ConverterParameter = V(S("ConverterParameter"));
                            if (S("StringFormat") != null) b.StringFormat = (string)V(S("StringFormat"));
                            return b;
                        }
                    case "DataTemplate": return new DataTemplate(ResolveTypeName(positional ?? S("TypeName"), el));
                    case "StaticResource": return LookupResource(positional ?? S("Key"), el, true);
                    case "DynamicResource": return new DynamicResource(positional ?? S("Key"));
                    case "OnPlatform":
                    case "OnIdiom":
                        {
                            var key = local == "OnPlatform" ? Device.RuntimePlatform : Device.Idiom.ToString();
                            var v = V(S(key) ?? S("Default"));
                            return v;
                        }
                    case "AppThemeBinding":
                        return new AppThemeBinding { Light = V(S("Light") ?? S("Default")), Dark = V(S("Dark") ?? S("Default")), Default = V(S("Default")) };
                    case "FontImage":
                        {
                            var f = new FontImageSource();
                            if (S("FontFamily") != null) f.FontFamily = V(S("FontFamily"))?.ToString();
                            if (S("Glyph") != null) f.Glyph = V(S("Glyph"))?.ToString();
                            if (S("Size") != null) f.Size = Convert.ToDouble(V(S("Size")), CultureInfo.InvariantCulture);
                            if (S("Color") != null) f.Color = (Color)BindableObject.ConvertTo(V(S("Color")), typeof(Color));
                            return f;
                        }
                    case "RelativeSource":
                        {
                            var mode = (RelativeBindingSourceMode)Enum.Parse(typeof(RelativeBindingSourceMode), positional ?? S("Mode") ?? "FindAncestor");
                            var at = S("AncestorType") != null ? (Type)(V(S("AncestorType")) is Type ty ? ty : ResolveTypeName(S("AncestorType"), el)) : null;
                            return new RelativeBindingSource(at != null && mode == RelativeBindingSourceMode.FindAncestor && !typeof(Element).IsAssignableFrom(at) ? RelativeBindingSourceMode.FindAncestorBindingContext : mode, at);
                        }
                }
            }
            // a markup extension class
            var type = FindType(ns, local, true) ?? throw Error(el, $"Markup extension {name} not found (no stand-in for it)");
            var ext = Activator.CreateInstance(type);
            if (positional != null)
            {
                var cp = ContentPropertyOf(type) ?? type.GetProperties().FirstOrDefault(pp => pp.CanWrite)?.Name;
                if (cp != null) named[cp] = positional;
            }
            foreach (var kv in named)
            {
                var pi = type.GetProperty(kv.Key);
                if (pi == null || !pi.CanWrite) { Skip(el, name + "." + kv.Key); continue; }
                pi.SetValue(ext, ConvertFor(pi.PropertyType == typeof(Type) ? ResolveTypeName(kv.Value, el) : V(kv.Value), pi.PropertyType, el));
            }
            return ext is IMarkupExtension me ? me.ProvideValue(new ServiceProvider(this, target, targetProperty)) : ext;
        }

        object EvalStatic(string member, XElement el)
        {
            var dot = member.LastIndexOf('.');
            var type = ResolveTypeName(member.Substring(0, dot), el);
            var name = member.Substring(dot + 1);
            const BindingFlags F = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var f = type.GetField(name, F);
            if (f != null) return f.GetValue(null);
            var p = type.GetProperty(name, F);
            if (p != null) return p.GetValue(null);
            throw Error(el, $"No static member {member}");
        }

        object FindName(string name, XElement el)
        {
            // Only names already registered, in this loader's scope or an enclosing loader's
            // scope, can be found here, so an x:Reference to an element later in the file throws.
            // Xamarin.Forms registers every name before it sets any value.
            for (var l = this; l != null; l = l.outer)
                if (l.scope.TryGet(name, out var v)) return v;
            throw Error(el, $"x:Reference {name} not found (forward references are not supported)");
        }

        object LookupResource(string key, XElement el, bool required)
        {
            for (var l = this; l != null; l = l.outer)
                for (int i = l.ancestors.Count - 1; i >= 0; i--)
                {
                    var a = l.ancestors[i];
                    var rd = a as ResourceDictionary ?? (a as VisualElement)?.ResourcesIfAny ?? (a as Application)?.ResourcesIfAny;
                    if (rd != null && rd.TryGetValue(key, out var v)) return v;
                    if (a is Element e && i == 0 && e.Parent != null && e.TryFindResource(key, out v)) return v;
                }
            var app = Application.Current?.ResourcesIfAny;
            if (app != null && app.TryGetValue(key, out var av)) return av;
            if (required) throw Error(el, $"StaticResource not found for key {key}");
            return null;
        }

        sealed class ServiceProvider : IServiceProvider, IProvideValueTarget, IRootObjectProvider
        {
            readonly XamlLoader loader;
            public ServiceProvider(XamlLoader loader, object target, object property) { this.loader = loader; TargetObject = target; TargetProperty = property; }
            public object TargetObject { get; }
            public object TargetProperty { get; }
            public object RootObject => loader.root;
            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
        }

        /// <summary>Splits "{Name positional, Key=Value, Key={Nested ...}, Key='quoted'}".</summary>
        sealed class MarkupParser
        {
            readonly string s; int i;
            public MarkupParser(string text) { s = text.Trim(); }

            public (string name, string positional, Dictionary<string, string> named) Parse()
            {
                if (!s.StartsWith("{") || !s.EndsWith("}")) throw new XamlParseException($"Bad markup extension: {s}");
                i = 1;
                SkipWs();
                int start = i;
                while (i < s.Length - 1 && !char.IsWhiteSpace(s[i]) && s[i] != ',' && s[i] != '}') i++;
                var name = s.Substring(start, i - start);
                string positional = null;
                var named = new Dictionary<string, string>();
                while (true)
                {
                    SkipWs();
                    if (i >= s.Length - 1) break;
                    if (s[i] == ',') { i++; continue; }
                    var token = ReadValue(true);
                    SkipWs();
                    if (i < s.Length - 1 && s[i] == '=') { i++; SkipWs(); named[token.Trim()] = ReadValue(false); }
                    else if (positional == null) positional = token;
                }
                return (name, positional, named);
            }

            void SkipWs() { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

            string ReadValue(bool isKey)
            {
                var sb = new StringBuilder();
                if (!isKey && i < s.Length && (s[i] == '\'' || s[i] == '"'))
                {
                    var q = s[i++];
                    while (i < s.Length && s[i] != q) { if (s[i] == '\\' && i + 1 < s.Length) i++; sb.Append(s[i++]); }
                    i++;
                    return sb.ToString();
                }
                int depth = 0;
                while (i < s.Length - 1 || depth > 0 && i < s.Length)
                {
                    var c = s[i];
                    if (depth == 0 && (c == ',' || (isKey && c == '='))) break;
                    if (c == '{') depth++;
                    if (c == '}') { if (depth == 0) break; depth--; }
                    if (c == '\\' && i + 1 < s.Length) { i++; c = s[i]; }
                    sb.Append(c); i++;
                }
                return sb.ToString().Trim();
            }
        }
    }

    /// <summary>Converts attribute strings to property types (the XAML type converters).</summary>
    public static class XamlConverter
    {
        static readonly Type[] Known = { typeof(Color), typeof(Thickness), typeof(LayoutOptions), typeof(GridLength), typeof(RowDefinitionCollection), typeof(ColumnDefinitionCollection),
            typeof(ImageSource), typeof(Keyboard), typeof(IItemsLayout), typeof(WebViewSource), typeof(Rectangle), typeof(CornerRadius), typeof(Uri), typeof(TimeSpan), typeof(DateTime), typeof(FormattedString), typeof(Type) };

        internal static bool CanConvert(Type t) => Known.Any(k => k.IsAssignableFrom(t)) || t.GetCustomAttributes(typeof(System.ComponentModel.TypeConverterAttribute), true).Any();

        public static object FromString(string value, Type type)
        {
            if (type == typeof(string) || type == typeof(object)) return value;
            var under = Nullable.GetUnderlyingType(type);
            if (under != null) return string.IsNullOrEmpty(value) || value == "{x:Null}" ? null : FromString(value, under);
            var inv = CultureInfo.InvariantCulture;
            value = value.Trim();
            if (type.IsEnum)
            {
                var parts = value.Split(new[] { ',', '|' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim());
                long acc = 0;
                foreach (var p in parts) acc |= Convert.ToInt64(Enum.Parse(type, p, true), inv);
                return Enum.ToObject(type, acc);
            }
            if (type == typeof(bool)) return bool.Parse(value);
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal))
            {
                if (!double.TryParse(value, NumberStyles.Float, inv, out var d))
                {
                    if (Enum.TryParse<NamedSize>(value, true, out var ns)) d = Device.GetNamedSize(ns, (Type)null);
                    else throw new FormatException($"'{value}' is not a number");
                }
                return Convert.ChangeType(d, type, inv);
            }
            if (type.IsPrimitive) return Convert.ChangeType(value, type, inv);
            if (type == typeof(Color)) return ParseColor(value);
            if (type == typeof(Thickness))
            {
                var n = Numbers(value);
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : n.Length == 4 ? new Thickness(n[0], n[1], n[2], n[3]) : throw new FormatException($"Cannot convert '{value}' to Thickness");
            }
            if (type == typeof(CornerRadius)) { var n = Numbers(value); return n.Length == 1 ? new CornerRadius(n[0]) : new CornerRadius(n[0], n[1], n[2], n[3]); }
            if (type == typeof(Rectangle)) { var n = Numbers(value); return new Rectangle(n[0], n[1], n[2], n[3]); }
            if (type == typeof(LayoutOptions))
            {
                var f = typeof(LayoutOptions).GetField(value.Replace("LayoutOptions.", ""), BindingFlags.Public | BindingFlags.Static) ?? throw new FormatException($"Cannot convert '{value}' to LayoutOptions");
                return f.GetValue(null);
            }
            if (type == typeof(GridLength)) return ParseGridLength(value);
            if (type == typeof(RowDefinitionCollection)) { var c = new RowDefinitionCollection(); c.AddRange(value.Split(',').Select(v => new RowDefinition { Height = ParseGridLength(v) })); return c; }
            if (type == typeof(ColumnDefinitionCollection)) { var c = new ColumnDefinitionCollection(); c.AddRange(value.Split(',').Select(v => new ColumnDefinition { Width = ParseGridLength(v) })); return c; }
            if (typeof(ImageSource).IsAssignableFrom(type)) return string.IsNullOrEmpty(value) ? null : (ImageSource)value;
            if (type == typeof(Keyboard)) return typeof(Keyboard).GetProperty(value.Replace("Keyboard.", ""), BindingFlags.Public | BindingFlags.Static)?.GetValue(null) ?? Keyboard.Default;
            if (typeof(IItemsLayout).IsAssignableFrom(type))
                return value == "HorizontalList" ? LinearItemsLayout.Horizontal : value == "VerticalGrid" ? new GridItemsLayout(ItemsLayoutOrientation.Vertical) : value == "HorizontalGrid" ? new GridItemsLayout(ItemsLayoutOrientation.Horizontal)
                    : value.StartsWith("VerticalGrid,") ? new GridItemsLayout(int.Parse(value.Split(',')[1], inv), ItemsLayoutOrientation.Vertical)
                    : value.StartsWith("HorizontalGrid,") ? new GridItemsLayout(int.Parse(value.Split(',')[1], inv), ItemsLayoutOrientation.Horizontal) : LinearItemsLayout.Vertical;
            if (typeof(WebViewSource).IsAssignableFrom(type)) return (WebViewSource)value;
            if (type == typeof(Uri)) return new Uri(value, UriKind.RelativeOrAbsolute);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(value, inv);
            if (type == typeof(DateTime)) return DateTime.Parse(value, inv);
            if (type == typeof(FormattedString)) return (FormattedString)value;
            var conv = System.ComponentModel.TypeDescriptor.GetConverter(type);
            if (conv != null && conv.CanConvertFrom(typeof(string))) return conv.ConvertFromInvariantString(value);
            var op = type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType == typeof(string));
            if (op != null) return op.Invoke(null, new object[] { value });
            var parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null) return parse.Invoke(null, new object[] { value });
            throw new FormatException($"Cannot convert '{value}' to {type.Name}");
        }

        static double[] Numbers(string v) => v.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();

        static GridLength ParseGridLength(string v)
        {
            v = v.Trim();
            if (v.Equals("Auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
            if (v == "*") return GridLength.Star;
            if (v.EndsWith("*")) return new GridLength(double.Parse(v.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(v, CultureInfo.InvariantCulture));
        }

        static Color ParseColor(string v)
        {
            if (v.StartsWith("#")) return Color.FromHex(v);
            if (v.StartsWith("Color.")) v = v.Substring(6);
            if (v.Equals("Default", StringComparison.OrdinalIgnoreCase)) return Color.Default;
            if (v.Equals("Transparent", StringComparison.OrdinalIgnoreCase)) return Color.Transparent;
            if (v.StartsWith("rgb", StringComparison.OrdinalIgnoreCase))
            {
                var n = Numbers(v.Substring(v.IndexOf('(') + 1).TrimEnd(')'));
                return n.Length == 4 ? Color.FromRgba((int)n[0], (int)n[1], (int)n[2], (int)(n[3] <= 1 ? n[3] * 255 : n[3])) : Color.FromRgb((int)n[0], (int)n[1], (int)n[2]);
            }
            var c = System.Drawing.Color.FromName(v);
            if (!c.IsKnownColor) throw new FormatException($"Cannot convert '{v}' to Color");
            return c;
        }
    }
}

namespace Xamarin.Forms
{
    /// <summary>A value chosen by the app's theme (from {AppThemeBinding}).</summary>
    public sealed class AppThemeBinding : BindingBase
    {
        public object Light { get; set; }
        public object Dark { get; set; }
        public object Default { get; set; }
        internal object Current => (Application.Current?.RequestedTheme == OSAppTheme.Dark ? Dark : Light) ?? Default;
    }
}
