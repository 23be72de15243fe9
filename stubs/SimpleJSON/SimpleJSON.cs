// Stand-in for the SimpleJSON library: objects with string values, parsed from and written as JSON text.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A JSON value. Reading a missing key gives a node that stands for it: its Value is "",
    /// and assigning to it (or to a key under it) creates it in its parents.
    /// </summary>
    public class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            // Reading a missing key gives a JSONLazy node here (and at the JSONClass indexer), and
            // JSONNode defines no == operator, so a `node[key] == null` check is always false in
            // this stub. In SimpleJSON the lazy node compares equal to null, so the same check is
            // true there.
            get { return new JSONLazy(this, key); }
            set { }
        }

        public virtual string Value
        {
            get { return ""; }
            set { }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        public virtual void Add(string key, JSONNode item)
        {
            this[key] = item;
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return d is null ? null : d.Value;
        }

        public override string ToString()
        {
            return Quote(Value ?? "");
        }

        internal static string Quote(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }

    /// <summary>
    /// A JSON object; keys keep the order in which they were first set.
    /// </summary>
    public class JSONClass : JSONNode
    {
        private readonly List<string> keys = new List<string>();
        private readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get { return values.TryGetValue(key, out var node) ? node : new JSONLazy(this, key); }
            set
            {
                if (!values.ContainsKey(key))
                    keys.Add(key);
                values[key] = value;
            }
        }

        /// <summary>
        /// The value of the index-th key.
        /// </summary>
        public JSONNode this[int index]
        {
            get { return values[keys[index]]; }
        }

        public override int Count
        {
            get { return keys.Count; }
        }

        public override string ToString()
        {
            var sb = new StringBuilder("{");
            for (int i = 0; i < keys.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                sb.Append(Quote(keys[i])).Append(':').Append(values[keys[i]].ToString());
            }
            return sb.Append('}').ToString();
        }
    }

    /// <summary>
    /// A string value. Numbers, true, false and null read from JSON text are kept as their text.
    /// </summary>
    public class JSONData : JSONNode
    {
        private string value;

        public JSONData(string value)
        {
            this.value = value;
        }

        public override string Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }

    /// <summary>
    /// A key not present in its parent; the first assignment creates it there.
    /// </summary>
    internal class JSONLazy : JSONNode
    {
        private readonly JSONNode parent;
        private readonly string key;
        private JSONClass made;

        public JSONLazy(JSONNode parent, string key)
        {
            this.parent = parent;
            this.key = key;
        }

        public override JSONNode this[string key]
        {
            get { return made != null ? made[key] : new JSONLazy(this, key); }
            set
            {
                if (made == null)
                {
                    made = new JSONClass();
                    parent[this.key] = made;
                }
                made[key] = value;
            }
        }

        public override string Value
        {
            get { return ""; }
            set { parent[key] = new JSONData(value); }
        }
    }

    /// <summary>
    /// Reads JSON text into nodes.
    /// </summary>
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            int pos = 0;
            return Read(text, ref pos);
        }

        private static JSONNode Read(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (s[pos] == '{')
            {
                var obj = new JSONClass();
                pos++;
                SkipSpace(s, ref pos);
                if (s[pos] == '}')
                {
                    pos++;
                    return obj;
                }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    var key = ReadString(s, ref pos);
                    SkipSpace(s, ref pos);
                    pos++; // ':'
                    obj[key] = Read(s, ref pos);
                    SkipSpace(s, ref pos);
                    if (s[pos++] == '}')
                        return obj;
                }
            }
            if (s[pos] == '"')
                return new JSONData(ReadString(s, ref pos));
            // A '[' is not parsed as an array here. The text from it up to the first comma,
            // closing brace or bracket, or whitespace becomes one string value, and the text after
            // it is then misread. SimpleJSON builds a JSONArray instead.
            int start = pos;
            while (pos < s.Length && ",}] \t\r\n".IndexOf(s[pos]) < 0)
                pos++;
            return new JSONData(s.Substring(start, pos - start));
        }

        private static string ReadString(string s, ref int pos)
        {
            var sb = new StringBuilder();
            pos++;
            while (s[pos] != '"')
            {
                char c = s[pos++];
                if (c == '\\')
                {
                    c = s[pos++];
                    switch (c)
                    {
                        case 'n': c = '\n'; break;
                        case 'r': c = '\r'; break;
                        case 't': c = '\t'; break;
                        case 'b': c = '\b'; break;
                        case 'f': c = '\f'; break;
                        case 'u':
                            c = (char)System.Convert.ToInt32(s.Substring(pos, 4), 16);
                            pos += 4;
                            break;
                    }
                }
                sb.Append(c);
            }
            pos++;
            return sb.ToString();
        }

        private static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
                pos++;
        }
    }
}
