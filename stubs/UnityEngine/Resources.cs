// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// Resources: loads files from the Resources output folder (Headless.Engine.ResourcesPath). An asset that
// isn't there comes back as a blank placeholder so screens still open: a prefab named after one of the
// game's MonoBehaviours is a GameObject holding that component, its serialized references filled with
// blank objects. Data (TextAsset) that isn't there is null, as the engine gives for any missing asset.
// A prefab described in a text file (<path>.prefab: one GameObject a line, two spaces of indent a level,
// `Name: Component, Component @ x,y,z rot x,y,z scale x,y,z layer Name inactive`) is built from its description;
// its empty serialized fields take the described descendant of the field's name (a list field: that descendant's
// children; a child of the root named by a GameObject field, and a line ending in ` template` (a prefab nested in a
// template or listed), is a template, an asset of its own, and leaves the hierarchy), else blanks as for placeholders.
// ` set Field=Value; Field=Value` (before ` template`/` inactive`) gives the line's scripts those inspector values: a
// reference names a described object, an event (a button's m_OnClick) `Object.Method`, the persistent call of a script's method.
// A described renderer has one blank material.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_bytes = new byte[0];

        public TextAsset() { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }

        public byte[] bytes { get { return (byte[])m_bytes.Clone(); } }

        public string text
        {
            get
            {
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }

        public override string ToString() { return text; }
    }

    public sealed class AssetBundle : Object
    {
        /// <summary>Bundles are built by the engine's editor in its own format, which can't be read here: logged, null.</summary>
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            Debug.LogError("AssetBundle.LoadFromMemory: the data can't be read as an asset bundle here.");
            return null;
        }

        public Object LoadAsset(string name, Type type) { return null; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly string[] s_textExt = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly string[] s_imageExt = { ".png", ".jpg", ".jpeg" };
        static readonly string[] s_audioExt = { ".wav", ".ogg", ".mp3" };

        public static Object Load(string path) { return Load(path, null); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            string key = path + "|" + type.FullName;
            lock (s_cache)
            {
                Object cached;
                if (s_cache.TryGetValue(key, out cached) && !Object.IsNull(cached)) return cached;
                Object o = FromFile(FindFile(path), type) ?? Placeholder(path, type, systemTypeInstance == null);
                if (o != null) s_cache[key] = o;
                return o;
            }
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            string dir = Path.Combine(Headless.Engine.ResourcesPath, path ?? "");
            if (Directory.Exists(dir))
                foreach (string f in Directory.GetFiles(dir))
                {
                    T o = FromFile(f, typeof(T)) as T;
                    if (o != null) list.Add(o);
                }
            else
            {
                T single = FromFile(FindFile(path), typeof(T)) as T;
                if (single != null) list.Add(single);
            }
            return list.ToArray();
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(Headless.Engine.ResourcesPath, path);
            string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir))
            {
                string n = Path.GetFileName(f);
                if (n.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                if (Path.GetFileNameWithoutExtension(n) == file) return f;
            }
            return null;
        }

        static bool Is(string file, string[] exts)
        {
            return Array.IndexOf(exts, Path.GetExtension(file).ToLowerInvariant()) >= 0;
        }

        static Object FromFile(string file, Type type)
        {
            if (file == null) return null;
            string name = Path.GetFileNameWithoutExtension(file);
            Object o = null;
            if (Is(file, s_textExt) && type.IsAssignableFrom(typeof(TextAsset))) o = new TextAsset(File.ReadAllBytes(file));
            else if (Is(file, s_imageExt))
            {
                Texture2D tex = new Texture2D(2, 2);
                if (!tex.LoadImage(File.ReadAllBytes(file))) return null;
                tex.name = name;
                if (type.IsAssignableFrom(typeof(Texture2D))) o = tex;
                else if (type == typeof(Sprite)) o = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            else if (Is(file, s_audioExt) && type.IsAssignableFrom(typeof(AudioClip))) o = new AudioClip { length = WavLength(file) };
            else if (Path.GetExtension(file).ToLowerInvariant() == ".prefab")
            {
                GameObject go = Described(file);
                if (type.IsAssignableFrom(typeof(GameObject))) return go;
                return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
            }
            if (o != null) o.name = name;
            return o;
        }

        static float WavLength(string file)
        {
            byte[] b = File.ReadAllBytes(file);
            if (b.Length < 44 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF") return 0f;
            int byteRate = BitConverter.ToInt32(b, 28);
            return byteRate > 0 ? (b.Length - 44) / (float)byteRate : 0f;
        }

        // ---- placeholders ----

        static Object Placeholder(string path, Type type, bool untyped)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(TextAsset)) return null;
            if (type == typeof(GameObject) || (untyped && (path.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || ScriptType(name) != null)))
                return PrefabPlaceholder(name);
            if (untyped || type.IsAbstract && type != typeof(Texture)) return null;
            Object blank = BlankAsset(type);
            if (blank != null) blank.name = name;
            return blank;
        }

        static Object BlankAsset(Type type)
        {
            if (type == typeof(Texture)) type = typeof(Texture2D);
            if (type == typeof(Texture2D)) return new Texture2D(2, 2);
            if (type == typeof(Material)) return new Material((Shader)null);
            if (type == typeof(TextAsset) || type.IsAbstract || typeof(Component).IsAssignableFrom(type)) return null;
            try { return (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return null; }
        }

        static Dictionary<string, Type> s_scripts;

        /// <summary>The game's MonoBehaviour type with this simple name, if there is exactly one.</summary>
        internal static Type ScriptType(string name)
        {
            if (s_scripts == null)
            {
                Dictionary<string, Type> d = new Dictionary<string, Type>();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (a == typeof(Object).Assembly || a.IsDynamic) continue;
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
                    foreach (Type t in types)
                    {
                        if (t.IsAbstract || t.IsGenericTypeDefinition || !typeof(MonoBehaviour).IsAssignableFrom(t)) continue;
                        d[t.Name] = d.ContainsKey(t.Name) ? null : t;
                    }
                }
                s_scripts = d;
            }
            Type found;
            return s_scripts.TryGetValue(name, out found) ? found : null;
        }

        static GameObject PrefabPlaceholder(string name)
        {
            bool was = Headless.Engine.MakingAssets;
            Headless.Engine.MakingAssets = true;
            try
            {
                GameObject go = new GameObject(name);
                go.AddComponent<RectTransform>();
                Type script = ScriptType(name);
                if (script != null) Fill(go.AddComponent(script), 0);
                return go;
            }
            finally { Headless.Engine.MakingAssets = was; }
        }

        // ---- described prefabs ----

        [ThreadStatic] static Transform t_root;   // the root of the prefab being described

        static GameObject Described(string file)
        {
            bool was = Headless.Engine.MakingAssets;
            Headless.Engine.MakingAssets = true;
            try
            {
                GameObject root = null;
                List<GameObject> levels = new List<GameObject>();
                List<GameObject> inactive = new List<GameObject>(), templates = new List<GameObject>();
                List<Tuple<MonoBehaviour, FieldInfo, string>> sets = new List<Tuple<MonoBehaviour, FieldInfo, string>>();
                foreach (string raw in File.ReadAllLines(file))
                {
                    string line = raw.TrimEnd();
                    string body = line.TrimStart(' ');
                    if (body.Length == 0 || body[0] == '#') continue;
                    int level = (line.Length - body.Length) / 2;
                    if (root == null ? level != 0 : level < 1 || level > levels.Count)
                        throw new FormatException(file + ": bad indent at '" + line + "'");
                    bool template = body.EndsWith(" template");
                    if (template) body = body.Substring(0, body.Length - 9);
                    bool off = body.EndsWith(" inactive");
                    if (off) body = body.Substring(0, body.Length - 9);
                    string layer = null, values = null;
                    int st = body.IndexOf(" set ");
                    if (st >= 0) { values = body.Substring(st + 5); body = body.Substring(0, st); }
                    int l = body.IndexOf(" layer ");
                    if (l >= 0) { layer = body.Substring(l + 7).Trim(); body = body.Substring(0, l); }
                    Vector3 pos = Vector3.zero, rot = Vector3.zero, scale = Vector3.one;
                    int sc = body.IndexOf(" scale ");
                    if (sc >= 0) { scale = Triple(body.Substring(sc + 7)); body = body.Substring(0, sc); }
                    int r = body.IndexOf(" rot ");
                    if (r >= 0) { rot = Triple(body.Substring(r + 5)); body = body.Substring(0, r); }
                    int at = body.IndexOf(" @ ");
                    if (at >= 0) { pos = Triple(body.Substring(at + 3)); body = body.Substring(0, at); }
                    int colon = body.IndexOf(':');
                    GameObject go = new GameObject(colon < 0 ? body.Trim() : body.Substring(0, colon).Trim());
                    go.AddComponent<RectTransform>();
                    if (root == null) root = go;
                    else go.transform.SetParent(levels[level - 1].transform, false);
                    go.transform.localPosition = pos;
                    go.transform.localEulerAngles = rot;
                    go.transform.localScale = scale;
                    if (layer != null && (go.layer = LayerMask.NameToLayer(layer)) < 0)
                        throw new FormatException(file + ": no layer '" + layer + "'");
                    if (levels.Count > level) levels.RemoveRange(level, levels.Count - level);
                    levels.Add(go);
                    if (off) inactive.Add(go);
                    if (template) templates.Add(go);
                    string[] comps = colon < 0 ? new string[0] : body.Substring(colon + 1).Split(',');
                    foreach (string c in comps)
                    {
                        if (c.Trim().Length == 0) continue;
                        Type t = ComponentType(c.Trim());
                        if (t == null) throw new FormatException(file + ": no component type '" + c.Trim() + "'");
                        if (go.GetComponent(t) != null) continue;
                        Component added = go.AddComponent(t);
                        // A renderer comes with its (blank) material, as the art gives it one.
                        if (added is Renderer) ((Renderer)added).sharedMaterial = new Material((Shader)null) { name = go.name };
                    }
                    if (go == root && comps.Length == 0 && ScriptType(go.name) != null) go.AddComponent(ScriptType(go.name));
                    foreach (string kv in values == null ? new string[0] : values.Split(';'))
                        foreach (MonoBehaviour m in go.GetComponents<MonoBehaviour>())
                            foreach (FieldInfo f in Cloner.SerializedFields(m.GetType()))
                                if (f.Name == kv.Split('=')[0].Trim()) sets.Add(Tuple.Create(m, f, kv.Split('=')[1].Trim()));
                }
                if (root == null) throw new FormatException(file + ": empty prefab description");
                foreach (Tuple<MonoBehaviour, FieldInfo, string> s in sets) s.Item2.SetValue(s.Item1, Value(s.Item2.FieldType, s.Item3, s.Item1.transform, root.transform, file));
                t_root = root.transform;
                foreach (MonoBehaviour m in root.GetComponentsInChildren<MonoBehaviour>(true))
                    if (m.GetType().Assembly != typeof(Object).Assembly) Fill(m, 0);
                foreach (GameObject go in inactive) go.SetActive(false);
                foreach (GameObject go in templates) go.transform.SetParent(null, false);
                root.name = Path.GetFileNameWithoutExtension(file);
                return root;
            }
            finally { Headless.Engine.MakingAssets = was; }
        }

        /// <summary>An inspector value: for a reference, the described object of that name (the line's own first, then any) or its
        /// component of the field's type; for an event, `Object.Method`, a persistent call of that public method of the object's
        /// script; else the text as the field's type.</summary>
        static object Value(Type t, string v, Transform line, Transform root, string file)
        {
            if (t.IsEnum) return Enum.Parse(t, v);
            if (!typeof(Object).IsAssignableFrom(t) && !typeof(Events.UnityEvent).IsAssignableFrom(t))
                return Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
            string name = typeof(Object).IsAssignableFrom(t) ? v : v.Substring(0, Math.Max(0, v.LastIndexOf('.')));
            Transform found = line.name == name ? line : Descendant(line, name) ?? (root.name == name ? root : Descendant(root, name));
            if (found == null) throw new FormatException(file + ": no object '" + name + "' for '" + v + "'");
            if (t == typeof(GameObject)) return found.gameObject;
            if (typeof(Object).IsAssignableFrom(t)) return found.GetComponent(t);
            Events.UnityEvent e = (Events.UnityEvent)Activator.CreateInstance(t, true);
            string method = v.Substring(name.Length + 1);
            foreach (MonoBehaviour m in found.GetComponents<MonoBehaviour>())
                if (m.GetType().GetMethod(method, Type.EmptyTypes) != null) e.m_persistent.Add(new KeyValuePair<Object, string>(m, method));
            return e;
        }

        static Vector3 Triple(string s)
        {
            string[] p = s.Trim().Split(',');
            Func<int, float> f = i => float.Parse(p[i].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            return new Vector3(f(0), f(1), f(2));
        }

        /// <summary>A component type by simple name: the game's MonoBehaviour, else a UnityEngine / UnityEngine.UI one.</summary>
        static Type ComponentType(string name)
        {
            Type t = ScriptType(name);
            if (t != null) return t;
            foreach (string ns in new[] { "UnityEngine.", "UnityEngine.UI.", "UnityEngine.EventSystems." })
            {
                t = typeof(Object).Assembly.GetType(ns + name);
                if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
            }
            return null;
        }

        /// <summary>The first descendant (depth first) of parent with this name.</summary>
        static Transform Descendant(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform c = parent.GetChild(i);
                if (c.name == name) return c;
                Transform d = Descendant(c, name);
                if (d != null) return d;
            }
            return null;
        }

        /// <summary>Gives empty serialized fields the described descendant of their name, else blank values: objects for references, empty lists.</summary>
        static void Fill(Component c, int depth)
        {
            foreach (FieldInfo f in Cloner.SerializedFields(c.GetType()))
            {
                object now = f.GetValue(c);
                Transform found = Descendant(c.transform, f.Name);
                if (now != null && !(found != null && now is System.Collections.IList && ((System.Collections.IList)now).Count == 0)) continue;
                object v = Described(f.FieldType, found) ?? Blank(f.FieldType, f.Name, c.transform, depth);
                if (v != null) f.SetValue(c, v);
            }
        }

        static object Described(Type t, Transform found)
        {
            if (found == null) return null;
            if (t == typeof(GameObject))
            {
                // A child of the root that a field names is a prefab of its own (a template the code instantiates): it
                // leaves the hierarchy. Deeper objects are parts of the view.
                if (found.parent == t_root) found.SetParent(null, false);
                return found.gameObject;
            }
            Type item = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (item != null)
            {
                // A list: the described object's children, each as the element type (an asset: a blank one of the child's name).
                System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                Transform[] children = new Transform[found.childCount];
                for (int i = 0; i < children.Length; i++) children[i] = found.GetChild(i);
                foreach (Transform child in children)
                {
                    object v = Described(item, child);
                    if (v == null && typeof(Object).IsAssignableFrom(item) && !typeof(Component).IsAssignableFrom(item))
                    {
                        Object blank = BlankAsset(item);
                        if (blank != null) blank.name = child.name;
                        v = blank;
                    }
                    if (v != null) list.Add(v);
                }
                if (!t.IsArray) return list;
                Array a = Array.CreateInstance(item, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            if (t == typeof(Transform)) return found;
            if (!typeof(Component).IsAssignableFrom(t)) return null;
            Component comp = found.GetComponent(t);
            if (comp != null) return comp;
            Type concrete = Concrete(t);
            if (concrete == null) return null;
            comp = found.gameObject.AddComponent(concrete);
            if (comp is MonoBehaviour && concrete.Assembly != typeof(Object).Assembly) Fill(comp, 0);
            return comp;
        }

        static object Blank(Type t, string name, Transform parent, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (t == typeof(GameObject)) return Child(name, parent).gameObject;
            if (typeof(Component).IsAssignableFrom(t))
            {
                Type concrete = Concrete(t);
                if (concrete == null || depth > 3) return null;
                Transform child = Child(name, parent);
                Component comp = child.gameObject.AddComponent(concrete);
                if (comp is MonoBehaviour && concrete.Assembly != typeof(Object).Assembly) Fill(comp, depth + 1);
                return comp;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                Object blank = BlankAsset(t);
                if (blank != null) blank.name = name;
                return blank;
            }
            if (typeof(Events.UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract) return Activator.CreateInstance(t, true);
            return null;
        }

        static Transform Child(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        /// <summary>A component type that can be added for a field of type t (a plain stand-in for an abstract one).</summary>
        static Type Concrete(Type t)
        {
            if (!t.IsAbstract && !t.IsInterface) return t;
            if (t == typeof(UI.Graphic) || t == typeof(UI.MaskableGraphic)) return typeof(UI.Image);
            if (t == typeof(UI.Selectable)) return typeof(UI.Button);
            return null;
        }
    }
}
