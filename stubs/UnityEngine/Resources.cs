// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// Resources: loads files from the Resources output folder (Headless.Engine.ResourcesPath). An asset that
// isn't there comes back as a blank placeholder so screens still open: a prefab named after one of the
// game's MonoBehaviours is a GameObject holding that component, its serialized references filled with
// blank objects. Data (TextAsset) that isn't there is null, as the engine gives for any missing asset.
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

        /// <summary>Gives a placeholder's empty serialized fields blank values: objects for references, empty lists.</summary>
        static void Fill(Component c, int depth)
        {
            foreach (FieldInfo f in Cloner.SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                object v = Blank(f.FieldType, f.Name, c.transform, depth);
                if (v != null) f.SetValue(c, v);
            }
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
