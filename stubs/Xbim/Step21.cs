// Part of the stand-in for the Xbim IFC toolkit: IFC STEP (ISO 10303-21) writing and reading, driven by the conventions in Core.cs.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xbim.Common;
using Xbim.Common.Step21;
using Xbim.Ifc;

namespace Xbim.IO.Step21
{
    /// <summary>Parsed forms: #label, .NAME., and a typed value NAME(value). Strings, long, double, List&lt;object&gt; and null ($ or *) stand for themselves.</summary>
    internal sealed class StepRef { public readonly int Label; public StepRef(int label) { Label = label; } }
    internal sealed class StepEnum { public readonly string Name; public StepEnum(string name) { Name = name; } }
    internal sealed class StepTyped { public readonly string Name; public readonly object Value; public StepTyped(string name, object value) { Name = name; Value = value; } }

    /// <summary>Schema lookup, attribute metadata and the conversions both ways.</summary>
    internal static class Step
    {
        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> AttributeCache = new ConcurrentDictionary<Type, PropertyInfo[]>();
        private static readonly ConcurrentDictionary<Type, ConstructorInfo> ConstructorCache = new ConcurrentDictionary<Type, ConstructorInfo>();
        private static readonly ConcurrentDictionary<string, Dictionary<string, Type>> SchemaCache = new ConcurrentDictionary<string, Dictionary<string, Type>>();
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static string SchemaName(XbimSchemaVersion v) =>
            v == XbimSchemaVersion.Ifc4x3 ? "IFC4X3_ADD2" : v == XbimSchemaVersion.Ifc4 ? "IFC4" : v == XbimSchemaVersion.Ifc4x1 ? "IFC4X1" : null;

        public static XbimSchemaVersion SchemaVersion(string name)
        {
            name = (name ?? "").ToUpperInvariant();
            if (name.StartsWith("IFC4X3", StringComparison.Ordinal)) return XbimSchemaVersion.Ifc4x3;
            if (name == "IFC4X1") return XbimSchemaVersion.Ifc4x1;
            if (name == "IFC4" || name.StartsWith("IFC4_", StringComparison.Ordinal)) return XbimSchemaVersion.Ifc4;
            // Only IFC4, IFC4X1 and IFC4X3 schema names are read in this stub, and any other name,
            // IFC2X3 included, throws here, unlike Xbim, which also opens IFC2X3 files.
            throw new NotSupportedException($"The Xbim stand-in cannot read schema '{name}'.");
        }

        /// <summary>Upper-cased class name → concrete entity class or value struct of the schema's namespaces (scanned once).</summary>
        public static Dictionary<string, Type> SchemaTypes(XbimSchemaVersion v) =>
            SchemaCache.GetOrAdd(v == XbimSchemaVersion.Ifc4x3 ? "Xbim.Ifc4x3." : "Xbim.Ifc4.", prefix =>
            {
                var map = new Dictionary<string, Type>();
                foreach (var t in typeof(Step).Assembly.GetTypes().Where(t => t.IsPublic && (t.Namespace ?? "").StartsWith(prefix, StringComparison.Ordinal)))
                    if ((!t.IsAbstract && typeof(PersistEntity).IsAssignableFrom(t)) || (t.IsValueType && typeof(IExpressValueType).IsAssignableFrom(t)))
                    {
                        if (map.TryGetValue(t.Name.ToUpperInvariant(), out var other))
                            throw new InvalidOperationException($"{t.FullName} and {other.FullName}: one class name twice in a schema.");
                        map.Add(t.Name.ToUpperInvariant(), t);
                    }
                return map;
            });

        /// <summary>Explicit attributes in STEP order (see the conventions in Core.cs); one the type redeclares DERIVED is its get-only override.</summary>
        public static PropertyInfo[] Attributes(Type type) => AttributeCache.GetOrAdd(type, _ =>
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(PersistEntity); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .Where(p => p.GetIndexParameters().Length == 0 && (p.SetMethod?.IsPublic == true || (!p.CanWrite && IsItemSet(p.PropertyType))))
                    .OrderBy(p => p.MetadataToken)).Select(p => type.GetProperty(p.Name)).ToArray();
        });

        public static bool IsDerived(PropertyInfo p) => !p.CanWrite && !IsItemSet(p.PropertyType);

        public static bool IsItemSet(Type t) => t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(IItemSet<>) || t.GetGenericTypeDefinition() == typeof(IOptionalItemSet<>));

        private static Type ElementType(Type t) => t == typeof(string) ? null
            : (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>) ? t
               : t.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)))?.GetGenericArguments()[0];

        private static ConstructorInfo ValueConstructor(Type valueType) => ConstructorCache.GetOrAdd(valueType, t =>
            t.GetConstructors().SingleOrDefault(c => c.GetParameters().Length == 1)
            ?? throw new InvalidOperationException($"{t.FullName} needs one public constructor taking its underlying value."));

        /// <summary>A new IFC GlobalId: the 128 bits of a Guid in 22 characters of the IFC base-64 alphabet.</summary>
        public static string NewGlobalId()
        {
            const string alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";
            var hex = Guid.NewGuid().ToString("N");
            ulong hi = Convert.ToUInt64(hex.Substring(0, 16), 16), lo = Convert.ToUInt64(hex.Substring(16), 16);
            var c = new char[22];
            for (int i = 21; i > 0; i--) { c[i] = alphabet[(int)(lo & 63)]; lo = (lo >> 6) | (hi << 58); hi >>= 6; }
            c[0] = alphabet[(int)(lo & 3)];
            return new string(c);
        }

        // ---------- writing ----------

        /// <summary>STEP text of a value for its declared type (attribute: true for an entity attribute, where an empty optional set is $).</summary>
        public static string Write(object v, Type declared, bool attribute = false)
        {
            if (v == null) return "$";
            var t = Nullable.GetUnderlyingType(declared) ?? declared;
            switch (v)
            {
                case IPersistEntity e: return "#" + e.EntityLabel;
                case IExpressValueType x:
                    var underlying = ValueConstructor(v.GetType()).GetParameters()[0].ParameterType;
                    var inner = x.Value == null && underlying == typeof(bool?) ? ".U." : Write(x.Value, underlying);
                    return v.GetType() == t ? inner : v.GetType().Name.ToUpperInvariant() + "(" + inner + ")";
                case string s: return String(s);
                case bool b: return b ? ".T." : ".F.";
                case Enum en: return "." + en + ".";
                case double d: return Real(d);
                case int _: case long _: return Convert.ToString(v, Inv);
                case IEnumerable list:
                    var items = list.Cast<object>().ToList();
                    if (attribute && items.Count == 0 && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IOptionalItemSet<>)) return "$";
                    var et = ElementType(t) ?? ElementType(v.GetType());
                    return "(" + string.Join(",", items.Select(i => Write(i, et))) + ")";
            }
            throw new NotSupportedException($"The Xbim stand-in cannot write a {v.GetType().FullName} to STEP.");
        }

        private static string Real(double d)
        {
            var s = d.ToString("R", Inv);
            if (double.Parse(s, Inv) != d) s = d.ToString("G17", Inv);
            if (s.IndexOf('.') >= 0 || double.IsNaN(d) || double.IsInfinity(d)) return s;
            var e = s.IndexOf('E');
            return e < 0 ? s + "." : s.Insert(e, "."); // a STEP real always has the point: 1. and 1.E-05
        }

        private static string String(string s)
        {
            var sb = new StringBuilder("'");
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\'') sb.Append("''");
                else if (c == '\\') sb.Append("\\\\");
                else if (c >= 32 && c <= 126) sb.Append(c);
                else
                {
                    sb.Append("\\X2\\");
                    for (; i < s.Length && (s[i] < 32 || s[i] > 126); i++) sb.Append(((int)s[i]).ToString("X4"));
                    sb.Append("\\X0\\");
                    i--;
                }
            }
            return sb.Append('\'').ToString();
        }

        // ---------- reading ----------

        /// <summary>Converts a parsed STEP value (or an entity) to the declared type; entity references and typed names are resolved in the collection's model.</summary>
        public static object ToValue(object raw, Type declared, EntityCollection model)
        {
            if (raw == null) return null;
            var t = Nullable.GetUnderlyingType(declared) ?? declared;
            switch (raw)
            {
                case IPersistEntity e: return e;
                case StepRef r: return model[r.Label] ?? throw new FormatException($"#{r.Label} is referenced but not in the file.");
                case StepTyped x:
                    return model.Types.TryGetValue(x.Name, out var vt) ? Construct(vt, x.Value, model)
                        : throw new NotSupportedException($"Unknown value type {x.Name} in this schema.");
            }
            if (t.IsValueType && typeof(IExpressValueType).IsAssignableFrom(t)) return Construct(t, raw, model);
            if (raw is List<object> list)
            {
                var et = ElementType(t);
                var kind = !t.IsInterface ? t : (IsItemSet(t) ? typeof(ItemSet<>) : typeof(List<>)).MakeGenericType(et);
                var collection = (IList)Activator.CreateInstance(kind);
                foreach (var item in list) collection.Add(ToValue(item, et, model));
                return collection;
            }
            if (raw is StepEnum en)
                return t.IsEnum ? Enum.Parse(t, en.Name) : en.Name == "T" ? true : en.Name == "F" ? (object)false : null; // bool, or .U. for bool?
            return Convert.ChangeType(raw, t, Inv);
        }

        private static object Construct(Type valueType, object raw, EntityCollection model)
        {
            var ctor = ValueConstructor(valueType);
            return ctor.Invoke(new[] { ToValue(raw, ctor.GetParameters()[0].ParameterType, model) });
        }
    }

    /// <summary>A parsed STEP file: header entries and #label=NAME(attributes) entries.</summary>
    internal sealed class StepFile
    {
        private readonly List<(string Name, List<object> Args)> _header = new List<(string, List<object>)>();
        private readonly List<(int Label, string Name, List<object> Args)> _data = new List<(int, string, List<object>)>();
        private readonly string _s;
        private int _p;

        private StepFile(string text) { _s = text; }

        public string Schema => (_header.FirstOrDefault(h => h.Name == "FILE_SCHEMA").Args?.FirstOrDefault() as List<object>)?.FirstOrDefault() as string;

        public static void Write(TextWriter w, IStepFileHeader header, string schema, IEnumerable<IPersistEntity> entities)
        {
            string S(object v) => Step.Write(v, v?.GetType() ?? typeof(string));
            var d = header.FileDescription;
            var n = header.FileName;
            w.Write("ISO-10303-21;\nHEADER;\n");
            w.Write($"FILE_DESCRIPTION({S(d.Description)},{S(d.ImplementationLevel)});\n");
            w.Write($"FILE_NAME({S(n.Name)},{S(n.TimeStamp)},{S(n.AuthorName)},{S(n.Organization)},{S(n.PreprocessorVersion)},{S(n.OriginatingSystem)},{S(n.AuthorizationName)});\n");
            w.Write($"FILE_SCHEMA(({S(schema)}));\nENDSEC;\nDATA;\n");
            foreach (var e in entities)
            {
                var values = Step.Attributes(e.GetType()).Select(p => Step.IsDerived(p) ? "*" : Step.Write(p.GetValue(e), p.PropertyType, true));
                w.Write($"#{e.EntityLabel}={e.GetType().Name.ToUpperInvariant()}({string.Join(",", values)});\n");
            }
            w.Write("ENDSEC;\nEND-ISO-10303-21;\n");
        }

        public static StepFile Parse(string text)
        {
            var f = new StepFile(text);
            while (true)
            {
                f.Skip();
                if (f._p >= text.Length) break;
                if (text[f._p] == '#')
                {
                    f._p++;
                    int label = int.Parse(f.Token(c => char.IsDigit(c)), CultureInfo.InvariantCulture);
                    f.Expect('=');
                    var name = f.Keyword();
                    f._data.Add((label, name, f.List()));
                }
                else
                {
                    var keyword = f.Keyword();
                    if (keyword.Length == 0) throw f.Error("keyword expected");
                    if (f.Peek('(')) f._header.Add((keyword, f.List()));
                }
                f.Expect(';');
            }
            return f;
        }

        /// <summary>Fills the header and creates the entities: first all instances, then their attributes (forward references work).</summary>
        public void Load(IStepFileHeader header, EntityCollection model)
        {
            foreach (var (name, args) in _header)
            {
                string Str(int i) => args.Count > i ? args[i] as string ?? "" : "";
                void Fill(IList<string> target, int i) { target.Clear(); foreach (var s in (args.Count > i ? args[i] as List<object> : null) ?? new List<object>()) target.Add(s as string); }
                if (name == "FILE_DESCRIPTION") { Fill(header.FileDescription.Description, 0); header.FileDescription.ImplementationLevel = Str(1); }
                if (name == "FILE_NAME")
                {
                    var n = header.FileName;
                    n.Name = Str(0); n.TimeStamp = Str(1); Fill(n.AuthorName, 2); Fill(n.Organization, 3);
                    n.PreprocessorVersion = Str(4); n.OriginatingSystem = Str(5); n.AuthorizationName = Str(6);
                }
            }
            foreach (var (label, name, _) in _data)
            {
                if (!model.Types.TryGetValue(name, out var type) || !typeof(PersistEntity).IsAssignableFrom(type))
                    throw new NotSupportedException($"#{label}={name}: the Xbim stand-in has no such {Schema} entity class.");
                model.Add((IPersistEntity)Activator.CreateInstance(type), label);
            }
            foreach (var (label, name, args) in _data)
            {
                var entity = model[label];
                var attributes = Step.Attributes(entity.GetType());
                if (attributes.Length != args.Count)
                    throw new FormatException($"#{label}={name} has {args.Count} attributes, the class {entity.GetType().FullName} {attributes.Length}.");
                for (int i = 0; i < args.Count; i++)
                {
                    var p = attributes[i];
                    if (Step.IsDerived(p)) continue;
                    var value = Step.ToValue(args[i], p.PropertyType, model);
                    if (p.CanWrite) p.SetValue(entity, value);
                    else if (value != null) foreach (var item in (IList)value) ((IList)p.GetValue(entity)).Add(item);
                }
            }
        }

        // ---------- tokens ----------

        private void Skip()
        {
            while (_p < _s.Length)
            {
                if (char.IsWhiteSpace(_s[_p])) _p++;
                else if (_s[_p] == '/' && _p + 1 < _s.Length && _s[_p + 1] == '*')
                {
                    _p = _s.IndexOf("*/", _p + 2, StringComparison.Ordinal);
                    if (_p < 0) throw Error("unclosed comment");
                    _p += 2;
                }
                else break;
            }
        }

        private bool Peek(char c) { Skip(); return _p < _s.Length && _s[_p] == c; }

        private void Expect(char c)
        {
            if (!Peek(c)) throw Error($"'{c}' expected");
            _p++;
        }

        private string Token(Func<char, bool> part)
        {
            int b = _p;
            while (_p < _s.Length && part(_s[_p])) _p++;
            return _s.Substring(b, _p - b);
        }

        private string Keyword() { Skip(); return Token(c => char.IsLetterOrDigit(c) || c == '_' || c == '-'); }

        private List<object> List()
        {
            Expect('(');
            var list = new List<object>();
            if (!Peek(')'))
            {
                list.Add(Value());
                while (Peek(',')) { _p++; list.Add(Value()); }
            }
            Expect(')');
            return list;
        }

        private object Value()
        {
            Skip();
            if (_p >= _s.Length) throw Error("value expected");
            char c = _s[_p];
            switch (c)
            {
                case '$': case '*': _p++; return null;
                case '#': _p++; return new StepRef(int.Parse(Token(char.IsDigit), CultureInfo.InvariantCulture));
                case '\'': return String();
                case '(': return List();
                case '.':
                    _p++;
                    var name = Token(x => x != '.');
                    Expect('.');
                    return new StepEnum(name);
            }
            if (char.IsLetter(c))
            {
                var name = Keyword();
                Expect('(');
                var v = Value();
                Expect(')');
                return new StepTyped(name, v);
            }
            var number = Token(x => char.IsDigit(x) || "+-.Ee".IndexOf(x) >= 0);
            if (number.Length == 0) throw Error("value expected");
            return number.IndexOfAny(new[] { '.', 'E', 'e' }) >= 0
                ? (object)double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture)
                : long.Parse(number, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        private string String()
        {
            var sb = new StringBuilder();
            _p++;
            while (true)
            {
                if (_p >= _s.Length) throw Error("unclosed string");
                char c = _s[_p++];
                if (c == '\'')
                {
                    if (_p < _s.Length && _s[_p] == '\'') { sb.Append('\''); _p++; }
                    else return sb.ToString();
                }
                else if (c == '\\' && _p < _s.Length && _s[_p] == '\\') { sb.Append('\\'); _p++; }
                else if (c == '\\' && string.CompareOrdinal(_s, _p, "X2\\", 0, 3) == 0)
                {
                    _p += 3;
                    while (_p < _s.Length && _s[_p] != '\\') { sb.Append((char)Convert.ToInt32(_s.Substring(_p, 4), 16)); _p += 4; }
                    if (string.CompareOrdinal(_s, _p, "\\X0\\", 0, 4) != 0) throw Error("\\X0\\ expected");
                    _p += 4;
                }
                else if (c == '\\') throw Error("unsupported string escape");
                else sb.Append(c);
            }
        }

        private FormatException Error(string what)
        {
            int line = 1;
            for (int i = 0; i < Math.Min(_p, _s.Length); i++) if (_s[i] == '\n') line++;
            return new FormatException($"IFC STEP file, line {line}: {what}.");
        }
    }
}
