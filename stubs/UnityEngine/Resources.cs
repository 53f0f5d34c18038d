// Stand-in for Unity 4's Resources: loads assets by path (no extension) from folders the host lists in Resources.Roots.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        /// Stand-in only: the root folders searched in order, first match wins (the host adds src/Assets/Resources).
        public static readonly List<string> Roots = new List<string>();

        /// <summary>
        /// Only files with these extensions are found, tried in this order. Unity's Resources.Load
        /// can return any asset type imported under a Resources folder.
        /// </summary>
        static readonly string[] extensions = { ".prefab", ".xml", ".txt", ".png", ".guiskin", ".mat", ".movie" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Replace('\\', '/').Trim('/');
            if (cache.TryGetValue(path, out Object hit) && Object.IsAlive(hit)) return hit;
            string file = FindFile(path);
            if (file == null) return null;
            Object o = LoadFile(file);
            if (o != null) cache[path] = o;
            return o;
        }

        /// <summary>
        /// The body is empty here, so the asset stays loaded and stays in the cache. Unity frees
        /// the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        /// <summary>
        /// This stub returns a new AsyncOperation and unloads nothing. Unity unloads assets that
        /// nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        internal static void ClearCache() { cache.Clear(); }

        static string FindFile(string path)
        {
            string dir = Path.GetDirectoryName(path) ?? "";
            string baseName = Path.GetFileName(path);
            foreach (string root in Roots)
            {
                string d = Path.Combine(root, dir);
                if (!Directory.Exists(d)) d = FindDirIgnoreCase(root, dir);
                if (d == null) continue;
                foreach (string ext in extensions)
                {
                    string f = Path.Combine(d, baseName + ext);
                    if (File.Exists(f)) return f;
                }
                foreach (string f in Directory.GetFiles(d))
                    if (string.Equals(Path.GetFileNameWithoutExtension(f), baseName, StringComparison.OrdinalIgnoreCase)
                        && Array.IndexOf(extensions, Path.GetExtension(f).ToLowerInvariant()) >= 0) return f;
            }
            return null;
        }

        static string FindDirIgnoreCase(string root, string rel)
        {
            if (!Directory.Exists(root)) return null;
            string cur = root;
            foreach (string part in rel.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string next = null;
                foreach (string sub in Directory.GetDirectories(cur))
                    if (string.Equals(Path.GetFileName(sub), part, StringComparison.OrdinalIgnoreCase)) { next = sub; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        static Object LoadFile(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".xml":
                case ".txt":
                    return new TextAsset(name, File.ReadAllText(file));
                case ".png":
                    return Texture2D.FromPngFile(file);
                case ".guiskin":
                    // The GUISkin gets only its name, and the file's contents are never read.
                    // Unity loads the skin with its styles and settings.
                    return new GUISkin { name = name };
                case ".mat":
                    // The Material gets only its name, and the file's contents are never read.
                    // Unity loads the material with its shader and properties.
                    return new Material(name);
                case ".movie":
                    {
                        // A .movie file yields a MovieTexture made from the first number in its
                        // text, or 0 if there is none, and no video data is read. Unity loads the
                        // imported movie itself.
                        float[] n = Numbers(File.ReadAllText(file));
                        return new MovieTexture(name, n.Length > 0 ? n[0] : 0f);
                    }
                case ".prefab":
                    return Prefab.Build(file, name);
            }
            return null;
        }

        internal static float[] Numbers(string s)
        {
            var l = new List<float>();
            foreach (string p in s.Split(new[] { ' ', '\t', '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries))
                if (float.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) l.Add(f);
            return l.ToArray();
        }
    }

    /// Builds a prefab template from its text placeholder: one object a line, two spaces of indent per
    /// child level, `Name #Tag !inactive Component Component(field=value, field=value)`.
    static class Prefab
    {
        sealed class Pending { public object target; public MemberInfo member; public Type type; public string value; }

        internal static GameObject Build(string file, string assetName)
        {
            var built = new List<GameObject>();
            var pending = new List<Pending>();
            var stack = new List<GameObject>();
            GameObject root = null;
            bool was = Host.BuildingTemplate;
            Host.BuildingTemplate = true;
            try
            {
                int lineNo = 0;
                foreach (string raw in File.ReadAllLines(file))
                {
                    lineNo++;
                    string line = raw.TrimEnd();
                    string trimmed = line.TrimStart();
                    if (trimmed.Length == 0 || trimmed.StartsWith("//") || trimmed.StartsWith("# ")) continue;
                    int level = (line.Length - trimmed.Length) / 2;
                    List<string> tokens = Tokenize(trimmed);
                    var go = new GameObject(Unquote(tokens[0]));
                    built.Add(go);
                    if (level == 0 || root == null)
                    {
                        if (root != null) throw new FormatException(file + ":" + lineNo + ": a prefab has a single root object");
                        root = go; stack.Clear();
                    }
                    else
                    {
                        if (level > stack.Count) level = stack.Count;
                        go._transform.SetParentRaw(stack[level - 1]._transform);
                    }
                    if (stack.Count > level) stack.RemoveRange(level, stack.Count - level);
                    stack.Add(go);
                    for (int i = 1; i < tokens.Count; i++)
                    {
                        string tk = tokens[i];
                        if (tk.StartsWith("#")) { go.tag = tk.Substring(1); continue; }
                        if (tk == "!inactive") { go._activeSelf = false; continue; }
                        string typeName = tk, args = null;
                        int p = tk.IndexOf('(');
                        if (p >= 0) { typeName = tk.Substring(0, p); args = tk.Substring(p + 1, tk.LastIndexOf(')') - p - 1); }
                        Component c;
                        if (typeName == "Transform") c = go._transform;
                        else
                        {
                            Type t = TypeFinder.Find(typeName, typeof(Component));
                            if (t == null) { Debug.LogError(file + ":" + lineNo + ": unknown component '" + typeName + "'"); continue; }
                            c = go.AddComponent(t);
                        }
                        if (args != null) SetMembers(c, args, pending, file, lineNo);
                    }
                }
            }
            finally { Host.BuildingTemplate = was; }
            if (root == null) return null;
            root.name = assetName;
            // references to objects of the same prefab, now that it is whole
            foreach (Pending p in pending)
            {
                object v = Convert(p.value, p.type, built);
                if (p.member is FieldInfo f) f.SetValue(p.target, v); else ((PropertyInfo)p.member).SetValue(p.target, v);
            }
            return root;
        }

        static void SetMembers(Component c, string args, List<Pending> pending, string file, int lineNo)
        {
            foreach (string pair in SplitTop(args, ','))
            {
                int eq = pair.IndexOf('=');
                if (eq < 0) continue;
                string key = pair.Substring(0, eq).Trim(), value = pair.Substring(eq + 1).Trim();
                MemberInfo m = FindMember(c.GetType(), key, out Type type);
                if (m == null) { Debug.LogError(file + ":" + lineNo + ": " + c.GetType().Name + " has no field or property '" + key + "'"); continue; }
                if (NeedsSceneObjects(type)) { pending.Add(new Pending { target = c, member = m, type = type, value = value }); continue; }
                try
                {
                    object v = Convert(value, type, null);
                    if (m is FieldInfo f) f.SetValue(c, v); else ((PropertyInfo)m).SetValue(c, v);
                }
                catch (Exception e) { Debug.LogError(file + ":" + lineNo + ": " + key + "=" + value + ": " + e.Message); }
            }
        }

        static MemberInfo FindMember(Type t, string name, out Type type)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type x = t; x != null; x = x.BaseType)
            {
                FieldInfo f = x.GetField(name, all);
                if (f != null && !f.IsInitOnly) { type = f.FieldType; return f; }
                PropertyInfo p = x.GetProperty(name, all);
                if (p != null && p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0) { type = p.PropertyType; return p; }
            }
            type = null;
            return null;
        }

        static bool NeedsSceneObjects(Type t)
        {
            if (t.IsArray) return NeedsSceneObjects(t.GetElementType());
            return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
        }

        /// A value from its text: numbers, bool, string, enum, vectors and rotations (Euler angles) as numbers separated
        /// by spaces, objects of the prefab by name, assets by Resources path, arrays with items separated by ';'.
        internal static object Convert(string s, Type t, List<GameObject> scene)
        {
            s = s.Trim();
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                var items = new List<object>();
                if (s.Length > 0) foreach (string part in s.Split(';')) items.Add(Convert(part, et, scene));
                Array a = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            if (t == typeof(string)) return Unquote(s);
            if (t == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t.IsPrimitive) return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            float[] n = Resources.Numbers(s);
            if (t == typeof(Vector3)) return new Vector3(At(n, 0), At(n, 1), At(n, 2));
            if (t == typeof(Quaternion)) return Quaternion.Euler(At(n, 0), At(n, 1), At(n, 2));
            if (s.Length == 0 || s == "null") return null;
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                string name = Unquote(s);
                if (scene != null)
                    foreach (GameObject g in scene)
                    {
                        if (g.name != name) continue;
                        if (t == typeof(GameObject)) return g;
                        if (t == typeof(Transform)) return g._transform;
                        Component c = g.GetComponent(t);
                        if (c != null) return c;
                    }
                Debug.LogError("Prefab: no object '" + name + "' with a " + t.Name);
                return null;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                Object o = Resources.Load(Unquote(s));
                if (o == null) { Debug.LogError("Prefab: no resource '" + s + "'"); return null; }
                if (!t.IsInstanceOfType(o)) { Debug.LogError("Prefab: resource '" + s + "' is a " + o.GetType().Name + ", not a " + t.Name); return null; }
                return o;
            }
            throw new FormatException("can't set a " + t.Name + " from text");
        }

        static float At(float[] n, int i) { return i < n.Length ? n[i] : 0f; }

        static string Unquote(string s)
        {
            s = s.Trim();
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }

        /// Splits at spaces outside parentheses and quotes.
        static List<string> Tokenize(string line)
        {
            var l = new List<string>();
            var sb = new StringBuilder();
            int depth = 0; bool quote = false;
            foreach (char ch in line)
            {
                if (ch == '"') quote = !quote;
                else if (!quote && ch == '(') depth++;
                else if (!quote && ch == ')') depth--;
                if (char.IsWhiteSpace(ch) && depth == 0 && !quote)
                {
                    if (sb.Length > 0) { l.Add(sb.ToString()); sb.Clear(); }
                    continue;
                }
                sb.Append(ch);
            }
            if (sb.Length > 0) l.Add(sb.ToString());
            return l;
        }

        static List<string> SplitTop(string s, char sep)
        {
            var l = new List<string>();
            var sb = new StringBuilder();
            bool quote = false;
            foreach (char ch in s)
            {
                if (ch == '"') quote = !quote;
                if (ch == sep && !quote) { l.Add(sb.ToString()); sb.Clear(); continue; }
                sb.Append(ch);
            }
            if (sb.ToString().Trim().Length > 0) l.Add(sb.ToString());
            return l;
        }
    }
}
