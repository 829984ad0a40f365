/*
 * The project's own JSON reader and writer. Objects are JObj (insertion order kept), arrays are
 * List<object>, numbers are double, and the rest are string, bool and null. Span finds the raw
 * text of one top-level value so a config file can be edited without touching any other byte.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace AISwitch
{
    /// <summary>A JSON object: an ordered name → value map.</summary>
    internal class JObj : IEnumerable<KeyValuePair<string, object>>
    {
        /// <summary>
        /// Keys sit in first-insertion order here and their values sit in map. Every key in map
        /// appears exactly once in this list, and enumeration, Keys and Write all depend on that.
        /// </summary>
        private readonly List<string> order = new List<string>();
        private readonly Dictionary<string, object> map = new Dictionary<string, object>();

        /// <summary>Missing keys read as null; setting null stores an explicit JSON null.</summary>
        public object this[string key]
        {
            // A missing key and a key stored with null both read as null; Has is the way to tell
            // them apart.
            get { object v; return map.TryGetValue(key, out v) ? v : null; }
            // Overwriting an existing key keeps its original position and only a new key is
            // appended. For example, setting "a" again on {a, b} still enumerates a, b, which is
            // how Index keeps rotation order when an entry is replaced.
            set { if (!map.ContainsKey(key)) order.Add(key); map[key] = value; }
        }

        /// <summary>
        /// Add together with IEnumerable lets collection initializers such as new JObj { { "v", 1.0
        /// } } compile.
        /// </summary>
        public void Add(string key, object value) { this[key] = value; }
        public bool Has(string key) { return map.ContainsKey(key); }
        /// <summary>
        /// The key is removed from both the list and the map so the two stay in step; the result
        /// says whether the key existed.
        /// </summary>
        public bool Remove(string key) { order.Remove(key); return map.Remove(key); }
        public IEnumerable<string> Keys { get { return order; } }

        public string Str(string key) { return this[key] as string; }
        /// <summary>
        /// Only a double counts as a number, which is what the parser produces; an int stored by
        /// code reads as null here.
        /// </summary>
        public double? Num(string key) { var v = this[key]; return v is double ? (double?)(double)v : null; }
        public bool Bool(string key) { return Bool(key, false); }
        public bool Bool(string key, bool def) { var v = this[key]; return v is bool ? (bool)v : def; }
        public JObj Obj(string key) { return this[key] as JObj; }
        public List<object> Arr(string key) { return this[key] as List<object>; }

        /// <summary>The nested object under key, created and attached when it is missing.</summary>
        public JObj Child(string key)
        {
            var o = Obj(key);
            // The new object is attached before it is returned, so writes through the returned
            // reference land in this tree.
            if (o == null) this[key] = o = new JObj();
            return o;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            // Enumeration follows the insertion order and looks up each value in map.
            foreach (var k in order) yield return new KeyValuePair<string, object>(k, map[k]);
        }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>Where one value stands in a JSON text: Value is its raw text.</summary>
    internal class JSpan
    {
        public int Start;
        public int Length;
        public string Value;
    }

    internal static class Json
    {
        /// <summary>Null for empty, malformed or truncated text and for a root that is not an object.</summary>
        public static JObj TryParseObj(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            // Every exception is swallowed, so malformed or truncated text looks the same to the
            // caller as a missing file.
            try { return ParseObj(text); } catch { return null; }
        }

        /// <summary>Throws FormatException on malformed text; null for a root that is not an object.</summary>
        public static JObj ParseObj(string text)
        {
            // Null text becomes "", which fails in Value because no number characters follow, so
            // ParseObj(null) throws rather than returning null.
            var r = new Reader(text ?? "");
            var v = r.Value();
            r.Ws();
            // Anything but whitespace after the first value is rejected; for example "{} x"
            // throws.
            if (r.Pos < r.Text.Length) throw r.Fail();
            // An array or scalar at the root parses successfully but yields null.
            return v as JObj;
        }

        public static string Write(JObj value, bool indent)
        {
            var sb = new StringBuilder();
            // A depth of -1 selects compact output; 0 starts indented output at the left margin.
            WriteValue(sb, value, indent ? 0 : -1);
            return sb.ToString();
        }

        /// <summary>
        /// The raw text of the top-level value under key, or null when the key is absent. With
        /// obj set, the value must be an object. A key that stands twice, an unclosed value or a
        /// text that is not a JSON object throws, so a caller never splices into the wrong place.
        /// </summary>
        public static JSpan Span(string text, string key, bool obj)
        {
            var r = new Reader(text ?? "");
            r.Ws();
            if (r.Peek() != '{') throw new FormatException(L.T("Konfiguratsiya fayli JSON emas."));
            r.Pos++;
            JSpan found = null;
            try
            {
                r.Ws();
                // An empty object has no keys, so the requested key is reported absent.
                if (r.Peek() == '}') return null;
                while (true)
                {
                    r.Ws();
                    var k = r.Str();
                    r.Ws(); r.Expect(':'); r.Ws();
                    // Start is taken after the whitespace, so the span begins at the value's first
                    // character.
                    int start = r.Pos;
                    // Each value is fully parsed, but only its extent is kept. The parsed result
                    // is discarded.
                    try { r.Value(); }
                    catch (JsonSyntax) when (k == key && r.Pos >= r.Text.Length)
                    {
                        throw new FormatException(L.F("{0} bloki yopilmagan - fayl buzilgan bo'lishi mumkin.", key));
                    }
                    if (k == key)
                    {
                        if (found != null) throw new FormatException(L.F("Konfiguratsiyada '{0}' bir necha marta uchradi - xavfsizlik uchun to'xtatildi.", key));
                        // The span ends where the value ends, before any trailing whitespace. For
                        // {"a": {"x":1} } and key a, Start is 6, Length is 7 and Value is {"x":1}.
                        found = new JSpan { Start = start, Length = r.Pos - start, Value = text.Substring(start, r.Pos - start) };
                        if (obj && found.Value[0] != '{') throw new FormatException(L.F("{0} qiymati kutilmagan ko'rinishda.", key));
                    }
                    r.Ws();
                    // Scanning continues after a match so that a later duplicate of the key is
                    // still detected.
                    if (r.Peek() == ',') { r.Pos++; continue; }
                    // Only the closing brace is required; text after it is not examined.
                    r.Expect('}');
                    return found;
                }
            }
            catch (JsonSyntax)
            {
                // The FormatExceptions raised inside the loop are not JsonSyntax, so they pass
                // through with their own messages.
                throw new FormatException(L.T("Konfiguratsiya fayli JSON emas."));
            }
        }

        /// <summary>
        /// This private subtype separates reader errors from the messages Span throws on purpose.
        /// </summary>
        private class JsonSyntax : FormatException { public JsonSyntax(string m) : base(m) { } }

        private class Reader
        {
            public readonly string Text;
            public int Pos;
            public Reader(string text) { Text = text; }

            /// <summary>
            /// The message carries only the failing position.
            /// </summary>
            public FormatException Fail() { return new JsonSyntax("JSON: " + Pos); }
            /// <summary>
            /// Returning '\0' past the end makes Expect and the branch tests fail cleanly instead
            /// of indexing out of range.
            /// </summary>
            public char Peek() { return Pos < Text.Length ? Text[Pos] : '\0'; }
            public void Ws() { while (Pos < Text.Length && char.IsWhiteSpace(Text[Pos])) Pos++; }
            public void Expect(char c) { if (Peek() != c) throw Fail(); Pos++; }

            public object Value()
            {
                Ws();
                char c = Peek();
                if (c == '{')
                {
                    Pos++;
                    var o = new JObj();
                    Ws();
                    if (Peek() == '}') { Pos++; return o; }
                    while (true)
                    {
                        Ws();
                        var k = Str();
                        Ws(); Expect(':');
                        // With a repeated key the later value wins, and the key keeps the position
                        // of its first appearance.
                        o[k] = Value();
                        Ws();
                        // A trailing comma such as {"a":1,} fails in Str, because the next
                        // character is not a quote.
                        if (Peek() == ',') { Pos++; continue; }
                        Expect('}');
                        return o;
                    }
                }
                if (c == '[')
                {
                    Pos++;
                    var a = new List<object>();
                    Ws();
                    if (Peek() == ']') { Pos++; return a; }
                    while (true)
                    {
                        // A trailing comma in an array reaches Value at ']', which finds no number
                        // characters and fails.
                        a.Add(Value());
                        Ws();
                        if (Peek() == ',') { Pos++; continue; }
                        Expect(']');
                        return a;
                    }
                }
                if (c == '"') return Str();
                // The literals are tried before the number scan, so their letters never reach
                // double.TryParse.
                if (Word("true")) return true;
                if (Word("false")) return false;
                if (Word("null")) return null;
                int start = Pos;
                while (Pos < Text.Length && "+-0123456789.eE".IndexOf(Text[Pos]) >= 0) Pos++;
                double d;
                // An empty run, such as an unknown letter, fails here.
                if (Pos == start || !double.TryParse(Text.Substring(start, Pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    throw Fail();
                return d;
            }

            bool Word(string w)
            {
                if (string.CompareOrdinal(Text, Pos, w, 0, w.Length) != 0) return false;
                Pos += w.Length;
                return true;
            }

            public string Str()
            {
                Expect('"');
                var sb = new StringBuilder();
                while (true)
                {
                    // Text that ends inside a string is an error.
                    if (Pos >= Text.Length) throw Fail();
                    char c = Text[Pos++];
                    if (c == '"') return sb.ToString();
                    // Unescaped characters, including raw control characters, are copied as they
                    // are.
                    if (c != '\\') { sb.Append(c); continue; }
                    if (Pos >= Text.Length) throw Fail();
                    char e = Text[Pos++];
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 't': sb.Append('\t'); break;
                        case 'r': sb.Append('\r'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            // Exactly four hex digits become one UTF-16 unit; a surrogate pair
                            // arrives as two escapes appended in turn.
                            if (Pos + 4 > Text.Length) throw Fail();
                            int u;
                            if (!int.TryParse(Text.Substring(Pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out u)) throw Fail();
                            sb.Append((char)u);
                            Pos += 4;
                            break;
                        // Any other escaped character stands for itself, which covers \", \\ and
                        // \/.
                        default: sb.Append(e); break;
                    }
                }
            }
        }

        private static void WriteValue(StringBuilder sb, object v, int depth)
        {
            if (v == null) { sb.Append("null"); return; }
            if (v is string) { WriteString(sb, (string)v); return; }
            if (v is bool) { sb.Append((bool)v ? "true" : "false"); return; }
            // Passing -1 down keeps nested values compact as well.
            int inner = depth < 0 ? -1 : depth + 1;
            if (v is JObj)
            {
                var o = (JObj)v;
                sb.Append('{');
                bool first = true;
                foreach (var kv in o)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    // In indented mode each member starts on its own line at the inner depth; in
                    // compact mode Line writes nothing.
                    Line(sb, inner);
                    WriteString(sb, kv.Key);
                    sb.Append(depth >= 0 ? ": " : ":");
                    WriteValue(sb, kv.Value, inner);
                }
                // The closing brace goes on its own line at the parent depth only after members,
                // so an empty object prints {}. Indented {"a":1} becomes a brace line, then two
                // spaces and "a": 1, then a brace line.
                if (!first) Line(sb, depth);
                sb.Append('}');
                return;
            }
            // IList covers List<object> and also plain arrays built by code.
            if (v is IList)
            {
                sb.Append('[');
                bool first = true;
                foreach (var x in (IList)v)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Line(sb, inner);
                    WriteValue(sb, x, inner);
                }
                if (!first) Line(sb, depth);
                sb.Append(']');
                return;
            }
            if (v is IConvertible && !(v is char) && !(v is DateTime))
            {
                double d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
                // JSON has no NaN or Infinity, so they are written as null.
                if (double.IsNaN(d) || double.IsInfinity(d)) sb.Append("null");
                else if (d == Math.Floor(d) && Math.Abs(d) < 1e17) sb.Append(d.ToString("0", CultureInfo.InvariantCulture));
                else sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
                return;
            }
            // Any other value is written as its invariant-culture text.
            WriteString(sb, Convert.ToString(v, CultureInfo.InvariantCulture));
        }

        private static void Line(StringBuilder sb, int depth)
        {
            if (depth < 0) return;
            // Indentation is two spaces per depth.
            sb.Append('\n').Append(' ', depth * 2);
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
