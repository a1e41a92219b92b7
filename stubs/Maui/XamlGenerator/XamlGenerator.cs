// Stand-in for MAUI's XAML compiler (XamlC / XAML source generator). For each .xaml given as AdditionalFiles:
// x:Class → InitializeComponent() and a field per x:Name; keyed resources (Color, Style, x:String/Double/Int32/Boolean,
// DataTemplate, converters and other objects by type) and merged dictionaries by Source, with Source set; of the
// wiring only toolkit:EventToCommandBehavior and RefreshView's Command/IsRefreshing bindings. The build fails
// (XG000x errors) when a clr-namespace type, an x:Static member, a ResourceDictionary Source or a StaticResource key
// that a XAML file names does not exist. Layout and other bindings are not rendered.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;

namespace Maui.Stubs.XamlGenerator
{
    [Generator]
    public sealed class XamlGenerator : IIncrementalGenerator
    {
        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider
                .Where(f => f.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .Select((f, ct) => (f.Path, Text: f.GetText(ct)?.ToString() ?? ""))
                .Collect();
            context.RegisterSourceOutput(files.Combine(context.CompilationProvider), (spc, pair) => new Emitter(spc, pair.Right).Run(pair.Left));
        }
    }

    sealed class Doc
    {
        public Doc(int index, string path, XDocument xml) { Index = index; Path = path; Root = xml.Root!; }
        public int Index { get; }
        public string Path { get; }
        public XElement Root { get; }
        public string? Class => (string?)Root.Attribute(Emitter.X + "Class");
    }

    sealed class Markup
    {
        public string Name = "";
        public readonly List<string> Positional = new();
        public readonly Dictionary<string, string> Named = new();
        public string? First => Positional.FirstOrDefault();
        public string? Get(string name) => Named.TryGetValue(name, out var v) ? v : null;
    }

    sealed class Emitter
    {
        public static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        static readonly XNamespace X2006 = "http://schemas.microsoft.com/winfx/2006/xaml";
        const string MauiNs = "http://schemas.microsoft.com/dotnet/2021/maui";
        const string ToolkitNs = "http://schemas.microsoft.com/dotnet/2022/maui/toolkit";
        static readonly string[] MauiNamespaces = { "Microsoft.Maui.Controls", "Microsoft.Maui.Controls.Shapes", "Microsoft.Maui.Graphics", "Microsoft.Maui" };
        static readonly string[] ToolkitNamespaces = { "CommunityToolkit.Maui.Behaviors", "CommunityToolkit.Maui.Converters", "CommunityToolkit.Maui.Views",
            "CommunityToolkit.Maui.Layouts", "CommunityToolkit.Maui.Extensions", "CommunityToolkit.Maui" };

        static readonly DiagnosticDescriptor TypeMissing = Rule("XG0001", "XAML names a type that does not exist: {0}");
        static readonly DiagnosticDescriptor MemberMissing = Rule("XG0002", "x:Static names a member that does not exist: {0}");
        static readonly DiagnosticDescriptor SourceMissing = Rule("XG0003", "ResourceDictionary Source names a file that does not exist: {0}");
        static readonly DiagnosticDescriptor KeyMissing = Rule("XG0004", "StaticResource names a key that no reachable resource dictionary defines: {0}");
        static readonly DiagnosticDescriptor NotExtension = Rule("XG0005", "{0} is not a markup extension");
        static readonly DiagnosticDescriptor BadXaml = Rule("XG0006", "XAML could not be read: {0}");

        static DiagnosticDescriptor Rule(string id, string format) =>
            new(id, "XAML", format, "XAML", DiagnosticSeverity.Error, isEnabledByDefault: true);

        readonly SourceProductionContext _context;
        readonly Compilation _compilation;
        readonly List<Doc> _docs = new();
        readonly Dictionary<Doc, HashSet<string>> _keys = new();
        readonly StringBuilder _resources = new();
        Doc? _app;
        int _var;

        public Emitter(SourceProductionContext context, Compilation compilation) { _context = context; _compilation = compilation; }

        public void Run(ImmutableArray<(string Path, string Text)> files)
        {
            foreach (var (path, text) in files.OrderBy(f => f.Path, StringComparer.Ordinal))
            {
                try { _docs.Add(new Doc(_docs.Count, path, XDocument.Parse(text, LoadOptions.SetLineInfo))); }
                catch (XmlException e) { Report(BadXaml, Location.Create(path, default, new LinePositionSpan(new LinePosition(Math.Max(0, e.LineNumber - 1), 0), new LinePosition(Math.Max(0, e.LineNumber - 1), 0))), e.Message); }
            }
            _app = _docs.FirstOrDefault(d => d.Root.Name == XName.Get("Application", MauiNs));

            foreach (var doc in _docs) Check(doc);

            _resources.AppendLine("#nullable disable").AppendLine("internal static class __XamlResources").AppendLine("{");
            foreach (var doc in _docs)
            {
                if (!IsMaui(doc.Root, "ResourceDictionary")) continue;
                _resources.AppendLine($"    public static void Fill{doc.Index}(global::Microsoft.Maui.Controls.ResourceDictionary d)").AppendLine("    {");
                FillDictionary(doc, doc.Root, "d", _resources);
                _resources.AppendLine("    }");
                var make = doc.Class is { } cls ? $"new global::{cls}()" : "new global::Microsoft.Maui.Controls.ResourceDictionary()";
                _resources.AppendLine($"    public static global::Microsoft.Maui.Controls.ResourceDictionary Load{doc.Index}(global::System.Uri source)")
                    .AppendLine($"    {{ var r = {make}; {(doc.Class is null ? $"Fill{doc.Index}(r); " : "")}r.Source = source; return r; }}");
            }
            _resources.AppendLine("}");
            _context.AddSource("XamlResources.g.cs", _resources.ToString());

            foreach (var doc in _docs.Where(d => d.Class is not null)) EmitClass(doc);
        }

        // ---------------------------------------------------------------- checks

        void Check(Doc doc)
        {
            foreach (var el in doc.Root.DescendantsAndSelf())
            {
                var ns = el.Name.NamespaceName;
                if (!el.Name.LocalName.Contains('.') && ns.StartsWith("clr-namespace:", StringComparison.Ordinal) && Resolve(ns, el.Name.LocalName) is null)
                    Report(TypeMissing, Loc(doc, el), $"{ClrNamespace(ns)}.{el.Name.LocalName}");
                foreach (var attr in el.Attributes())
                {
                    if (attr.IsNamespaceDeclaration || attr.Name == X + "Class" || attr.Name == X + "Key" || attr.Name == X + "Name") continue;
                    var value = attr.Value.Trim();
                    if (value.StartsWith("{", StringComparison.Ordinal)) { CheckMarkup(doc, el, attr, value); continue; }
                    if (attr.Name.LocalName == "Source" && IsMaui(el, "ResourceDictionary"))
                    {
                        if (FindSource(doc, value) is null) Report(SourceMissing, Loc(doc, attr), value);
                        continue;
                    }
                    var colon = value.IndexOf(':');
                    if (colon > 0 && value.IndexOfAny(new[] { ' ', ',', '/', ';', '.' }) < 0)
                        CheckTypeName(doc, el, attr, value);
                }
            }
        }

        void CheckTypeName(Doc doc, XElement el, XObject at, string prefixed)
        {
            var (ns, name) = Split(el, prefixed);
            if (ns is not null && ns.StartsWith("clr-namespace:", StringComparison.Ordinal) && Resolve(ns, name) is null)
                Report(TypeMissing, Loc(doc, at), $"{ClrNamespace(ns)}.{name}");
        }

        void CheckMarkup(Doc doc, XElement el, XObject at, string value)
        {
            var m = ParseMarkup(value);
            if (m is null) return;
            foreach (var inner in m.Positional.Concat(m.Named.Values).Where(v => v.StartsWith("{", StringComparison.Ordinal)))
                CheckMarkup(doc, el, at, inner);
            switch (m.Name)
            {
                case "StaticResource":
                    var key = m.First ?? m.Get("Key");
                    // Any x:Key in this file or in App.xaml, with their merged dictionaries,
                    // passes wherever it sits; at runtime StaticResource looks only up the
                    // element's parents and the application.
                    if (key is not null && !Reachable(doc).Contains(key)) Report(KeyMissing, Loc(doc, at), key);
                    return;
                case "x:Static":
                    CheckStatic(doc, el, at, m.First ?? m.Get("Member") ?? "");
                    return;
                case "DataTemplate": case "x:Type":
                    if (m.First is { } t) CheckTypeName(doc, el, at, t);
                    return;
            }
            if (!m.Name.Contains(':') || m.Name.StartsWith("x:", StringComparison.Ordinal)) return;
            var (ns, name) = Split(el, m.Name);
            if (ns is null || !ns.StartsWith("clr-namespace:", StringComparison.Ordinal)) return;
            var type = Resolve(ns, name + "Extension") ?? Resolve(ns, name);
            if (type is null) Report(TypeMissing, Loc(doc, at), $"{ClrNamespace(ns)}.{name}");
            else if (!type.AllInterfaces.Any(i => i.ToDisplayString() == "Microsoft.Maui.Controls.Xaml.IMarkupExtension"))
                Report(NotExtension, Loc(doc, at), type.ToDisplayString());
        }

        void CheckStatic(Doc doc, XElement el, XObject at, string member)
        {
            var (ns, path) = Split(el, member);
            var dot = path.LastIndexOf('.');
            if (ns is null || dot < 0) { Report(MemberMissing, Loc(doc, at), member); return; }
            var type = Resolve(ns, path.Substring(0, dot).Replace('.', '+'));
            if (type is null)
            {
                if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal)) Report(TypeMissing, Loc(doc, at), $"{ClrNamespace(ns)}.{path.Substring(0, dot)}");
                return;
            }
            var name = path.Substring(dot + 1);
            for (ITypeSymbol? t = type; t is not null; t = t.BaseType)
                if (t.GetMembers(name).Any(s => s.IsStatic || s is IFieldSymbol { IsConst: true })) return;
            Report(MemberMissing, Loc(doc, at), $"{type.ToDisplayString()}.{name}");
        }

        HashSet<string> Reachable(Doc doc)
        {
            var keys = new HashSet<string>(Keys(doc, new HashSet<Doc>()));
            if (_app is not null) keys.UnionWith(Keys(_app, new HashSet<Doc>()));
            return keys;
        }

        HashSet<string> Keys(Doc doc, HashSet<Doc> seen)
        {
            if (_keys.TryGetValue(doc, out var known)) return known;
            var keys = new HashSet<string>();
            if (!seen.Add(doc)) return keys;
            foreach (var el in doc.Root.DescendantsAndSelf())
            {
                if ((string?)el.Attribute(X + "Key") is { } key) keys.Add(key);
                if (IsMaui(el, "ResourceDictionary") && (string?)el.Attribute("Source") is { } src && FindSource(doc, src) is { } merged)
                    keys.UnionWith(Keys(merged, seen));
            }
            return _keys[doc] = keys;
        }

        /// <summary>A Source is resolved relative to the XAML file; "file;assembly=..." also by file name in the assembly.</summary>
        Doc? FindSource(Doc from, string source)
        {
            var semi = source.IndexOf(";assembly=", StringComparison.Ordinal);
            var file = (semi >= 0 ? source.Substring(0, semi) : source).Trim();
            var dir = Normalize(from.Path);
            dir = dir.Substring(0, Math.Max(0, dir.LastIndexOf('/')));
            var path = Normalize(dir + "/" + file.TrimStart('/'));
            var found = _docs.FirstOrDefault(d => Normalize(d.Path) == path);
            if (found is not null || semi < 0 && !file.StartsWith("/", StringComparison.Ordinal)) return found;
            var byName = _docs.Where(d => Normalize(d.Path).EndsWith("/" + file.TrimStart('/'), StringComparison.Ordinal)).ToList();
            return byName.Count == 1 ? byName[0] : null;
        }

        static string Normalize(string path)
        {
            var parts = new List<string>();
            foreach (var part in path.Replace('\\', '/').Split('/'))
            {
                if (part == "." || part.Length == 0 && parts.Count > 0) continue;
                if (part == ".." && parts.Count > 1) parts.RemoveAt(parts.Count - 1);
                else parts.Add(part);
            }
            return string.Join("/", parts);
        }

        // ---------------------------------------------------------------- resources

        void FillDictionary(Doc doc, XElement container, string target, StringBuilder sb)
        {
            foreach (var child in container.Elements())
            {
                if (IsMaui(child, "ResourceDictionary"))
                {
                    if ((string?)child.Attribute("Source") is { } src) Merge(doc, src, target, sb);
                    FillDictionary(doc, child, target, sb);
                }
                else if (child.Name.LocalName == "ResourceDictionary.MergedDictionaries")
                {
                    foreach (var rd in child.Elements().Where(e => IsMaui(e, "ResourceDictionary")))
                    {
                        if ((string?)rd.Attribute("Source") is { } src) { Merge(doc, src, target, sb); continue; }
                        var v = "m" + _var++;
                        sb.AppendLine($"        var {v} = new global::Microsoft.Maui.Controls.ResourceDictionary();");
                        FillDictionary(doc, rd, v, sb);
                        sb.AppendLine($"        {target}.MergedDictionaries.Add({v});");
                    }
                }
                else if ((string?)child.Attribute(X + "Key") is { } key && Create(child) is { } value)
                    sb.AppendLine($"        {target}[{Literal(key)}] = {value};");
            }
        }

        void Merge(Doc doc, string source, string target, StringBuilder sb)
        {
            if (FindSource(doc, source) is { } merged)
                sb.AppendLine($"        {target}.MergedDictionaries.Add(__XamlResources.Load{merged.Index}(new global::System.Uri({Literal(source)}, global::System.UriKind.RelativeOrAbsolute)));");
        }

        string? Create(XElement el)
        {
            var text = el.Value.Trim();
            if (el.Name.Namespace == X || el.Name.Namespace == X2006)
                switch (el.Name.LocalName)
                {
                    case "String": return Literal(text);
                    case "Double": return double.Parse(text, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture) + "d";
                    case "Int32": return int.Parse(text, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                    case "Boolean": return bool.Parse(text) ? "true" : "false";
                    default: return null;
                }
            if (IsMaui(el, "Color")) return $"global::Microsoft.Maui.Graphics.Color.Parse({Literal(text)})";
            if (IsMaui(el, "Style"))
            {
                var target = (string?)el.Attribute("TargetType") is { } t ? ResolvePrefixed(el, t) : null;
                // Only the target type is kept: the Style's Setters, triggers and BasedOn are not
                // emitted.
                return $"new global::Microsoft.Maui.Controls.Style(typeof({(target is null ? "global::Microsoft.Maui.Controls.BindableObject" : Name(target))}))";
            }
            var type = Resolve(el.Name.NamespaceName, el.Name.LocalName);
            // Built with its parameterless constructor only; properties set on the resource in
            // XAML, such as a converter's TrueObject, are not applied.
            return type is { IsAbstract: false } && type.InstanceConstructors.Any(c => c.Parameters.Length == 0 && c.DeclaredAccessibility == Accessibility.Public)
                ? $"new {Name(type)}()" : null;
        }

        // ---------------------------------------------------------------- classes

        void EmitClass(Doc doc)
        {
            var cls = doc.Class!;
            var dot = cls.LastIndexOf('.');
            var rootType = Resolve(doc.Root.Name.NamespaceName, doc.Root.Name.LocalName);
            if (rootType is null) { Report(TypeMissing, Loc(doc, doc.Root), doc.Root.Name.ToString()); return; }
            var isElement = Inherits(rootType, "Microsoft.Maui.Controls.Element");
            var fields = new StringBuilder();
            var body = new StringBuilder();

            if (IsMaui(doc.Root, "ResourceDictionary")) body.AppendLine($"        __XamlResources.Fill{doc.Index}(this);");
            foreach (var res in doc.Root.Elements().Where(e => e.Name.LocalName == doc.Root.Name.LocalName + ".Resources"))
                FillDictionary(doc, res, "this.Resources", body);

            var live = doc.Root.Descendants().Where(e => !e.AncestorsAndSelf().Any(a => IsMaui(a, "DataTemplate"))).ToList();
            foreach (var el in live)
            {
                if ((string?)el.Attribute(X + "Name") is not { } name) continue;
                var type = Resolve(el.Name.NamespaceName, el.Name.LocalName);
                if (type is null) { Report(TypeMissing, Loc(doc, el), el.Name.ToString()); continue; }
                fields.AppendLine($"    private {Name(type)} {name};");
                // Each named element is a fresh default instance: its attributes and children are
                // not applied, and it is not placed in its XAML parent but joined to the root as a
                // logical child.
                body.AppendLine($"        {name} = new {Name(type)}();");
                if (Inherits(type, "Microsoft.Maui.Controls.Element")) body.AppendLine($"        {name}.StyleId = {Literal(name)};");
                // Only toolbar items with x:Name reach ToolbarItems; unnamed ones are not created.
                if (el.Parent?.Name.LocalName.EndsWith(".ToolbarItems", StringComparison.Ordinal) == true) body.AppendLine($"        ToolbarItems.Add({name});");
                else if (isElement && Inherits(type, "Microsoft.Maui.Controls.Element")) body.AppendLine($"        AddLogicalChild({name});");
            }
            if (isElement)
            {
                foreach (var el in live.Where(e => IsMaui(e, "ShellContent")))
                {
                    var template = ParseMarkup((string?)el.Attribute("ContentTemplate") ?? "");
                    var page = template?.Name == "DataTemplate" && template.First is { } t ? ResolvePrefixed(el, t) : null;
                    // Every ShellContent goes straight into the Shell's Items, whatever FlyoutItem
                    // or Tab encloses it.
                    body.AppendLine($"        Items.Add(new global::Microsoft.Maui.Controls.ShellContent {{ Route = {Literal((string?)el.Attribute("Route") ?? page?.Name ?? "")}, " +
                        $"Title = {Literal((string?)el.Attribute("Title") ?? "")}{(page is null ? "" : $", ContentTemplate = new global::Microsoft.Maui.Controls.DataTemplate(typeof({Name(page)}))")} }});");
                }
                foreach (var el in live.Where(e => IsMaui(e, "RefreshView")))
                {
                    // An unnamed RefreshView gets an instance of its own just to hold the
                    // bindings; it is not placed in any layout.
                    var v = (string?)el.Attribute(X + "Name") ?? "r" + _var++;
                    if (el.Attribute(X + "Name") is null)
                        body.AppendLine($"        var {v} = new global::Microsoft.Maui.Controls.RefreshView();").AppendLine($"        AddLogicalChild({v});");
                    Bind(el, "Command", v, "global::Microsoft.Maui.Controls.RefreshView.CommandProperty", body);
                    Bind(el, "IsRefreshing", v, "global::Microsoft.Maui.Controls.RefreshView.IsRefreshingProperty", body);
                }
                foreach (var holder in live.Where(e => e.Name.LocalName.EndsWith(".Behaviors", StringComparison.Ordinal)))
                {
                    // Behaviors are attached only to the root or to an element with x:Name; those
                    // of other elements are skipped, as are behaviors other than
                    // EventToCommandBehavior.
                    var owner = holder.Parent == doc.Root ? "this" : (string?)holder.Parent?.Attribute(X + "Name");
                    if (owner is null) continue;
                    foreach (var b in holder.Elements().Where(e => e.Name == XName.Get("EventToCommandBehavior", ToolkitNs)))
                    {
                        var typeArg = (string?)b.Attribute(X + "TypeArguments") is { } ta ? ResolvePrefixed(b, ta) : null;
                        var v = "b" + _var++;
                        body.AppendLine($"        var {v} = new global::CommunityToolkit.Maui.Behaviors.EventToCommandBehavior{(typeArg is null ? "" : $"<{Name(typeArg)}>")}();");
                        Bind(b, "Command", v, "global::CommunityToolkit.Maui.Behaviors.EventToCommandBehavior.CommandProperty", body);
                        Bind(b, "CommandParameter", v, "global::CommunityToolkit.Maui.Behaviors.EventToCommandBehavior.CommandParameterProperty", body);
                        if ((string?)b.Attribute("EventName") is { } ev)
                            body.AppendLine($"        {v}.SetValue(global::CommunityToolkit.Maui.Behaviors.EventToCommandBehavior.EventNameProperty, {Literal(ev)});");
                        body.AppendLine($"        ((global::System.Collections.Generic.ICollection<global::Microsoft.Maui.Controls.Behavior>){owner}.GetValue(global::Microsoft.Maui.Controls.VisualElement.BehaviorsProperty)).Add({v});");
                    }
                }
            }

            var sb = new StringBuilder("#nullable disable\n");
            if (dot > 0) sb.AppendLine($"namespace {cls.Substring(0, dot)};");
            sb.AppendLine($"partial class {cls.Substring(dot + 1)} : {Name(rootType)}").AppendLine("{").Append(fields)
                .AppendLine("    private void InitializeComponent()").AppendLine("    {").Append(body).AppendLine("    }").AppendLine("}");
            _context.AddSource($"{cls}.xaml.g.cs", sb.ToString());
        }

        void Bind(XElement el, string attribute, string target, string property, StringBuilder body)
        {
            var value = (string?)el.Attribute(attribute);
            if (value is null) return;
            var m = ParseMarkup(value);
            // Only the binding path is used; Mode, Source, Converter and the rest are ignored, and
            // any other markup extension sets nothing.
            if (m?.Name == "Binding")
                body.AppendLine($"        {target}.SetBinding({property}, new global::Microsoft.Maui.Controls.Binding({Literal(m.First ?? m.Get("Path") ?? ".")}));");
            else if (m is null)
                body.AppendLine($"        {target}.SetValue({property}, {Literal(value)});");
        }

        // ---------------------------------------------------------------- names

        INamedTypeSymbol? ResolvePrefixed(XElement el, string prefixed)
        {
            var (ns, name) = Split(el, prefixed);
            return ns is null ? null : Resolve(ns, name);
        }

        static (string? Ns, string Name) Split(XElement el, string prefixed)
        {
            var colon = prefixed.IndexOf(':');
            var ns = colon < 0 ? el.GetDefaultNamespace().NamespaceName : el.GetNamespaceOfPrefix(prefixed.Substring(0, colon))?.NamespaceName;
            return (ns, prefixed.Substring(colon + 1).Trim());
        }

        static string ClrNamespace(string ns) => ns.Substring("clr-namespace:".Length).Split(';')[0];

        INamedTypeSymbol? Resolve(string ns, string name)
        {
            IEnumerable<string> spaces = ns switch
            {
                MauiNs => MauiNamespaces,
                ToolkitNs => ToolkitNamespaces,
                _ when ns == X.NamespaceName || ns == X2006.NamespaceName => new[] { "System" },
                _ when ns.StartsWith("clr-namespace:", StringComparison.Ordinal) => new[] { ClrNamespace(ns) },
                _ => Array.Empty<string>(),
            };
            // A generic type is found only when it has exactly one type parameter.
            return spaces.Select(s => _compilation.GetTypeByMetadataName($"{s}.{name}") ?? _compilation.GetTypeByMetadataName($"{s}.{name}`1"))
                .FirstOrDefault(t => t is not null);
        }

        static bool Inherits(ITypeSymbol type, string baseName)
        {
            for (var t = type; t is not null; t = t.BaseType!)
                if (t.ToDisplayString() == baseName) return true;
            return false;
        }

        static bool IsMaui(XElement el, string name) => el.Name == XName.Get(name, MauiNs);

        static string Name(ITypeSymbol type) => type is INamedTypeSymbol { IsGenericType: true, IsUnboundGenericType: false } n && n.TypeArguments.Any(a => a is ITypeParameterSymbol)
            ? n.ConstructedFrom.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat)
            : type.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);

        static string Literal(string s) => SymbolDisplay.FormatLiteral(s, true);

        static Markup? ParseMarkup(string value)
        {
            value = value.Trim();
            if (!value.StartsWith("{", StringComparison.Ordinal) || value.StartsWith("{}", StringComparison.Ordinal) || !value.EndsWith("}", StringComparison.Ordinal)) return null;
            var inner = value.Substring(1, value.Length - 2).Trim();
            var space = inner.IndexOfAny(new[] { ' ', ',' });
            var m = new Markup { Name = space < 0 ? inner : inner.Substring(0, space) };
            var rest = space < 0 ? "" : inner.Substring(space).TrimStart(' ', ',');
            var depth = 0;
            var quoted = false;
            var start = 0;
            for (var i = 0; i <= rest.Length; i++)
            {
                var c = i < rest.Length ? rest[i] : ',';
                if (c == '\'') quoted = !quoted;
                else if (!quoted && c == '{') depth++;
                else if (!quoted && c == '}') depth--;
                else if (!quoted && depth == 0 && c == ',')
                {
                    var part = rest.Substring(start, i - start).Trim();
                    start = i + 1;
                    if (part.Length == 0) continue;
                    var eq = part.IndexOf('=');
                    var brace = part.IndexOf('{');
                    if (eq > 0 && (brace < 0 || eq < brace)) m.Named[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim().Trim('\'');
                    else m.Positional.Add(part.Trim('\''));
                }
            }
            return m;
        }

        static Location Loc(Doc doc, XObject at)
        {
            var info = (IXmlLineInfo)at;
            var pos = new LinePosition(Math.Max(0, info.LineNumber - 1), Math.Max(0, info.LinePosition - 1));
            return Location.Create(doc.Path, default, new LinePositionSpan(pos, pos));
        }

        void Report(DiagnosticDescriptor rule, Location location, string arg) => _context.ReportDiagnostic(Diagnostic.Create(rule, location, arg));
    }
}
