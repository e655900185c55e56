// Stand-in for Xamarin.Forms' XamlG build task: for each AdditionalFiles .xaml with x:Class, emits the partial class with a field per x:Name
// and InitializeComponent(), which loads the embedded .xaml at run time (Xamarin.Forms.Xaml.Extensions.LoadFromXaml) and fills the fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace XamlG
{
    [Generator(LanguageNames.CSharp)]
    public sealed class XamlGenerator : IIncrementalGenerator
    {
        const string Forms = "http://xamarin.com/schemas/2014/forms";
        const string X2009 = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string X2006 = "http://schemas.microsoft.com/winfx/2006/xaml";

        static readonly Dictionary<string, string[]> KnownXmlns = new Dictionary<string, string[]>
        {
            ["http://xamarin.com/schemas/2020/toolkit"] = new[] { "Xamarin.CommunityToolkit.UI.Views", "Xamarin.CommunityToolkit.Effects", "Xamarin.CommunityToolkit.Behaviors", "Xamarin.CommunityToolkit.Converters", "Xamarin.CommunityToolkit.Core", "Xamarin.CommunityToolkit" },
            ["http://sharpnado.com"] = new[] { "Sharpnado.MaterialFrame", "Sharpnado.Shades", "Sharpnado.Tabs", "Sharpnado.CollectionView" },
        };

        static readonly DiagnosticDescriptor BadXaml = new DiagnosticDescriptor("XAMLG001", "XAML not read", "{0}: {1}", "XamlG", DiagnosticSeverity.Warning, true);

        sealed class TypeRef
        {
            public string Ns, Name, Uri;
            public override bool Equals(object obj) => obj is TypeRef t && t.Ns == Ns && t.Name == Name && t.Uri == Uri;
            public override int GetHashCode() => (Ns + "|" + Name + "|" + Uri).GetHashCode();
        }

        sealed class XamlInfo : IEquatable<XamlInfo>
        {
            public string Path, ClassName, Error;
            public TypeRef Root;
            public List<(string name, TypeRef type, string modifier)> Fields = new List<(string, TypeRef, string)>();
            public bool Equals(XamlInfo o) => o != null && Path == o.Path && ClassName == o.ClassName && Error == o.Error && Equals(Root, o.Root)
                && Fields.Count == o.Fields.Count && Fields.Zip(o.Fields, (a, b) => a.name == b.name && a.type.Equals(b.type) && a.modifier == b.modifier).All(x => x);
            public override bool Equals(object obj) => Equals(obj as XamlInfo);
            public override int GetHashCode() => (Path ?? "").GetHashCode();
        }

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var infos = context.AdditionalTextsProvider
                .Where(t => t.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .Select((t, ct) => Read(t.Path, t.GetText(ct)?.ToString()))
                .Where(i => i != null);
            context.RegisterSourceOutput(infos.Combine(context.CompilationProvider), (spc, pair) => Emit(spc, pair.Left, pair.Right));
        }

        static XamlInfo Read(string path, string text)
        {
            var info = new XamlInfo { Path = path };
            if (text == null) return null;
            try
            {
                using (var reader = XmlReader.Create(new StringReader(text)))
                {
                    var templateDepth = new Stack<int>();
                    while (reader.Read())
                    {
                        if (reader.NodeType != XmlNodeType.Element) continue;
                        var depth = reader.Depth;
                        while (templateDepth.Count > 0 && depth <= templateDepth.Peek()) templateDepth.Pop();
                        var local = reader.LocalName;
                        if (depth == 0)
                        {
                            info.ClassName = reader.GetAttribute("Class", X2009) ?? reader.GetAttribute("Class", X2006);
                            if (info.ClassName == null) return null;
                            info.Root = Ref(reader.NamespaceURI, local);
                        }
                        var name = reader.GetAttribute("Name", X2009) ?? reader.GetAttribute("Name", X2006);
                        if (name != null && templateDepth.Count == 0 && !local.Contains("."))
                            info.Fields.Add((name, Ref(reader.NamespaceURI, local), reader.GetAttribute("FieldModifier", X2009) ?? reader.GetAttribute("FieldModifier", X2006)));
                        if ((local == "DataTemplate" || local == "ControlTemplate") && reader.NamespaceURI == Forms && !reader.IsEmptyElement) templateDepth.Push(depth);
                    }
                }
            }
            catch (XmlException ex) { info.Error = ex.Message; }
            return info;
        }

        static TypeRef Ref(string uri, string name)
        {
            if (uri == Forms) return new TypeRef { Ns = "Xamarin.Forms", Name = name };
            if (uri.StartsWith("clr-namespace:")) return new TypeRef { Ns = uri.Substring("clr-namespace:".Length).Split(';')[0], Name = name };
            if (uri.StartsWith("using:")) return new TypeRef { Ns = uri.Substring(6), Name = name };
            return new TypeRef { Name = name, Uri = uri };
        }

        static string TypeName(TypeRef t, Compilation compilation)
        {
            if (t.Ns != null) return "global::" + t.Ns + "." + t.Name;
            if (t.Uri != null && KnownXmlns.TryGetValue(t.Uri, out var namespaces))
                foreach (var ns in namespaces)
                    if (compilation.GetTypeByMetadataName(ns + "." + t.Name) != null) return "global::" + ns + "." + t.Name;
            return "global::Xamarin.Forms.BindableObject";
        }

        static void Emit(SourceProductionContext spc, XamlInfo info, Compilation compilation)
        {
            if (info.Error != null)
            {
                spc.ReportDiagnostic(Diagnostic.Create(BadXaml, Location.None, info.Path, info.Error));
                return;
            }
            var dot = info.ClassName.LastIndexOf('.');
            var ns = dot < 0 ? null : info.ClassName.Substring(0, dot);
            var cls = info.ClassName.Substring(dot + 1);
            var rootType = TypeName(info.Root, compilation);
            bool rootIsElement = !(info.Root.Ns == "Xamarin.Forms" && info.Root.Name == "ResourceDictionary");
            var sb = new StringBuilder();
            sb.AppendLine("// <auto-generated>XamlG stand-in: from " + System.IO.Path.GetFileName(info.Path) + "</auto-generated>");
            sb.AppendLine("#pragma warning disable");
            if (ns != null) sb.AppendLine("namespace " + ns + "\n{");
            sb.AppendLine("    partial class " + cls + " : " + rootType);
            sb.AppendLine("    {");
            var fields = info.Fields.GroupBy(f => f.name).Select(g => g.First()).ToList();
            foreach (var f in fields)
                sb.AppendLine("        [global::System.CodeDom.Compiler.GeneratedCode(\"Xamarin.Forms.Build.Tasks.XamlG\", \"2.0.0.0\")]\n        "
                    + Modifier(f.modifier) + " " + TypeName(f.type, compilation) + " " + f.name + ";");
            sb.AppendLine("        [global::System.CodeDom.Compiler.GeneratedCode(\"Xamarin.Forms.Build.Tasks.XamlG\", \"2.0.0.0\")]");
            sb.AppendLine("        private void InitializeComponent()");
            sb.AppendLine("        {");
            sb.AppendLine("            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(" + cls + "));");
            if (rootIsElement)
                foreach (var f in fields)
                    sb.AppendLine("            " + f.name + " = global::Xamarin.Forms.NameScopeExtensions.FindByName<" + TypeName(f.type, compilation) + ">(this, \"" + f.name + "\");");
            sb.AppendLine("        }");
            sb.AppendLine("    }");
            if (ns != null) sb.AppendLine("}");
            var hint = info.ClassName + "." + StableHash(info.Path) + ".xaml.g.cs";
            spc.AddSource(hint, SourceText.From(sb.ToString(), Encoding.UTF8));
        }

        static string StableHash(string s)
        {
            uint h = 2166136261;
            foreach (var c in s) { h ^= c; h *= 16777619; }
            return h.ToString("x8");
        }

        static string Modifier(string m)
        {
            switch ((m ?? "private").ToLowerInvariant())
            {
                case "public": return "public";
                case "internal": case "notpublic": case "assembly": return "internal";
                case "protected": return "protected";
                default: return "private";
            }
        }
    }
}
