// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// Headless.Engine: the frame loop a host drives in place of the Unity player: it keeps the scene's objects,
// steps frames (FixedUpdate, Start, Update, Invoke timers, coroutines, LateUpdate, end of frame, deferred
// Destroy, level loads) and runs until Application.Quit or a frame count.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine.Headless
{
    public static class Engine
    {
        static readonly object s_lock = new object();
        static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        static readonly List<Component> s_components = new List<Component>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<InvokeTimer> s_invokes = new List<InvokeTimer>();
        static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<KeyValuePair<string, Action>> s_scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<Exception> s_exceptions = new List<Exception>();
        [ThreadStatic] static bool t_makingAssets;
        static int s_frameThread;   // the thread stepping a frame now (0: none)
        static int s_levelRequest = -1;
        static bool s_quitRequested, s_quit;

        sealed class InvokeTimer
        {
            public MonoBehaviour owner; public string method; public float due; public float rate;
        }

        /// <summary>Folder Resources.Load reads from (the build's Resources output folder).</summary>
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Folder behind Application.persistentDataPath (PlayerPrefs is kept there too).</summary>
        public static string PersistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Pool");

        static float s_frameTime;

        /// <summary>Seconds one frame of Run/Step lasts when none is given: as set, else 1/Application.targetFrameRate, else 1/60.</summary>
        public static float FrameTime
        {
            get { return s_frameTime > 0f ? s_frameTime : Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f; }
            set { s_frameTime = value; }
        }

        /// <summary>Exceptions thrown by scripts (messages, coroutines, Invoke); the engine logs them and goes on.</summary>
        public static IList<Exception> Exceptions { get { lock (s_lock) return s_exceptions.ToArray(); } }

        /// <summary>True once Application.Quit has been handled.</summary>
        public static bool HasQuit { get { return s_quit; } }

        /// <summary>The touches Input reports, as a test or host sets them; GuiClick: the label of the GUILayout button the next OnGUI pass presses.</summary>
        public static Touch[] Touches = new Touch[0];
        public static string GuiClick;

        /// <summary>The addresses Application.OpenURL was given, in order: no browser opens them here.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Is this thread inside a frame step (where Destroy, LoadLevel and Quit wait for the frame's end)?</summary>
        static bool InFrame { get { return s_frameThread == Environment.CurrentManagedThreadId; } }

        internal static bool MakingAssets { get { return t_makingAssets; } set { t_makingAssets = value; } }

        /// <summary>Names a user layer (8..31) for LayerMask.NameToLayer, as the project's layer settings would.</summary>
        public static void DefineLayer(int layer, string name)
        {
            if (layer < 8 || layer > 31) throw new ArgumentOutOfRangeException("layer", "user layers are 8..31");
            LayerMask.Define(layer, name);
        }

        // ---- scenes ----

        /// <summary>Registers a level (in build order): Application.LoadLevel clears the scene at the end of the frame and runs build.</summary>
        public static void AddScene(string name, Action build)
        {
            lock (s_lock) s_scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        internal static int SceneIndex(string name)
        {
            lock (s_lock)
                for (int i = 0; i < s_scenes.Count; i++) if (s_scenes[i].Key == name) return i;
            return -1;
        }

        internal static string SceneName(int index)
        {
            lock (s_lock) return index >= 0 && index < s_scenes.Count ? s_scenes[index].Key : null;
        }

        internal static void RequestLevel(int index)
        {
            if (SceneName(index) == null)
            {
                Debug.LogError("Level '" + index + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_levelRequest = index;   // loaded at the end of the frame being stepped, or of the next one
        }

        static void LoadRequestedLevel()
        {
            int index = s_levelRequest;
            s_levelRequest = -1;
            if (index < 0) return;
            foreach (GameObject go in LiveGameObjects())
                if (go.transform.parent == null && !go.m_keepOnLoad) DestroyNow(go);
            Application.s_loadedLevel = index;
            Time.s_levelLoadTime = Time.time;
            Action build;
            lock (s_lock) build = s_scenes[index].Value;
            try { if (build != null) build(); }
            catch (Exception e) { Report(e); }
            SendToAll("OnLevelWasLoaded", index);
        }

        // ---- registry ----

        internal static void Register(GameObject go) { lock (s_lock) s_gameObjects.Add(go); }
        internal static void Register(Component c) { lock (s_lock) s_components.Add(c); }

        internal static List<GameObject> LiveGameObjects()
        {
            lock (s_lock) return s_gameObjects.FindAll(g => !g.m_destroyed);
        }

        static List<Component> LiveComponents()
        {
            lock (s_lock) return s_components.FindAll(c => !c.m_destroyed);
        }

        internal static IEnumerable<Object> LiveObjects(Type type)
        {
            if (type == typeof(GameObject))
            {
                foreach (GameObject go in LiveGameObjects()) if (go.activeInHierarchy) yield return go;
                yield break;
            }
            foreach (GameObject go in LiveGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components.ToArray())
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- destroying ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (!InFrame && delay <= 0f) { DestroyNow(obj); return; }
            lock (s_lock) s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
                return;
            }
            obj.OnDestroyed();
            obj.m_destroyed = true;
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.m_destroyed) return;
            if (go.m_activeInHierarchy)
            {
                foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
                    if (!mb.m_destroyed) mb.SendDisable();
            }
            foreach (Transform child in go.transform.m_children.ToArray()) DestroyNow(child.gameObject);
            foreach (Component c in go.m_components.ToArray())
            {
                if (c.m_destroyed) continue;
                c.OnDestroyed();
                c.m_destroyed = true;
            }
            Transform t = go.transform;
            if (t.m_parent != null) { t.m_parent.m_children.Remove(t); t.m_parent = null; }
            go.m_activeInHierarchy = false;
            lock (s_lock) s_gameObjects.Remove(go);
        }

        internal static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.m_awoken) Send(mb, "OnDestroy");
            if (c.m_gameObject != null && !(c is Transform)) c.m_gameObject.m_components.Remove(c);
            lock (s_lock) s_components.Remove(c);
        }

        // ---- messages ----

        static readonly Dictionary<(Type, string, bool), MethodInfo> s_methodCache = new Dictionary<(Type, string, bool), MethodInfo>();

        /// <summary>The script method a message of this name calls (most derived, any visibility), or null.</summary>
        internal static MethodInfo FindMethod(Type type, string name, bool withArgument)
        {
            var key = (type, name, withArgument);
            lock (s_methodCache)
            {
                MethodInfo found;
                if (s_methodCache.TryGetValue(key, out found)) return found;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                {
                    MethodInfo zero = null, one = null;
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition) continue;
                        int n = m.GetParameters().Length;
                        if (n == 0) zero = m; else if (n == 1) one = m;
                    }
                    found = withArgument ? (one ?? zero) : zero;
                }
                s_methodCache[key] = found;
                return found;
            }
        }

        /// <summary>Sends a message to one script; returns false when it has no such method.</summary>
        internal static bool Send(MonoBehaviour target, string message, object arg = null, bool withArgument = false)
        {
            MethodInfo m = FindMethod(target.GetType(), message, withArgument);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                IEnumerator e = r as IEnumerator;
                if (e != null && !target.m_destroyed && target.gameObject.activeInHierarchy) target.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            return true;
        }

        internal static object CallByName(MonoBehaviour target, string method, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), method, arg != null);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); return null; }
        }

        /// <summary>GameObject.SendMessage: every script on the object that has the method gets it.</summary>
        internal static bool SendMessageTo(GameObject go, string message, object arg = null)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_destroyed) any |= Send(mb, message, arg, arg != null);
            }
            return any;
        }

        /// <summary>Sends a message (with an argument when one is given) to every awake script on an active object.</summary>
        public static void SendToAll(string message, object arg = null)
        {
            foreach (Component c in LiveComponents())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_destroyed && mb.m_awoken && !mb.m_isAsset && mb.gameObject.activeInHierarchy) Send(mb, message, arg, arg != null);
            }
        }

        internal static void Report(Exception e)
        {
            lock (s_lock) s_exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---- coroutines and Invoke ----

        internal static void AddCoroutine(Coroutine co) { lock (s_lock) s_coroutines.Add(co); }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator root, string method)
        {
            List<Coroutine> list;
            lock (s_lock) list = s_coroutines.FindAll(c => c.m_owner == (object)owner);
            foreach (Coroutine c in list)
            {
                if (root != null && c.m_root != root) continue;
                if (method != null && !c.m_root.GetType().Name.StartsWith("<" + method + ">", StringComparison.Ordinal)) continue;
                c.Stop();
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            lock (s_lock) s_invokes.Add(new InvokeTimer { owner = owner, method = method, due = Time.time + time, rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            lock (s_lock) s_invokes.RemoveAll(t => t.owner == (object)owner && (method == null || t.method == method));
        }

        static void RunInvokes()
        {
            List<InvokeTimer> due;
            lock (s_lock) due = s_invokes.FindAll(t => t.due <= Time.time);
            foreach (InvokeTimer t in due)
            {
                lock (s_lock)
                {
                    if (!s_invokes.Contains(t)) continue;   // cancelled meanwhile
                    if (t.rate > 0f) t.due += t.rate; else s_invokes.Remove(t);
                }
                if (t.owner.m_destroyed) { CancelInvokes(t.owner, null); continue; }
                if (FindMethod(t.owner.GetType(), t.method, false) == null)
                    Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
                else Send(t.owner, t.method);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            for (int pass = 0; pass < 100; pass++)
            {
                List<Coroutine> list;
                lock (s_lock)
                {
                    s_coroutines.RemoveAll(c => c.m_done);
                    list = new List<Coroutine>(s_coroutines);
                }
                bool any = false;
                foreach (Coroutine c in list)
                {
                    if (c.m_done) continue;
                    if (c.m_owner.m_destroyed || !c.m_owner.gameObject.activeInHierarchy) { c.Stop(); continue; }
                    bool ready = endOfFrame ? c.m_wait == Coroutine.Wait.EndOfFrame : c.Ready;
                    if (!ready) continue;
                    if (pass > 0 && c.m_wait != Coroutine.Wait.Routine) continue;
                    any = true;
                    c.Advance();
                }
                if (!any || endOfFrame) break;
            }
        }

        // ---- the frame loop ----

        static List<MonoBehaviour> RunningScripts()
        {
            List<MonoBehaviour> l = new List<MonoBehaviour>();
            foreach (Component c in LiveComponents())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.m_enableSent) l.Add(mb);
            }
            return l;
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in RunningScripts())
            {
                if (mb.m_started || mb.m_destroyed || !mb.m_enableSent) continue;
                mb.m_started = true;
                Send(mb, "Start");
            }
        }

        static void RunMessage(string message)
        {
            foreach (MonoBehaviour mb in RunningScripts())
                if (mb.m_started && !mb.m_destroyed && mb.m_enableSent) Send(mb, message);
        }

        /// <summary>Steps one frame of FrameTime seconds.</summary>
        public static void Step() { Step(FrameTime); }

        /// <summary>Moves the mouse to a screen point (pixels) and holds or releases its left button, as the player would.</summary>
        public static void SetMouse(Vector3 screenPosition, bool pressed) { Input.SetMouse(screenPosition, pressed); }

        /// <summary>Steps one frame of deltaTime seconds.</summary>
        public static void Step(float deltaTime)
        {
            if (s_quit) return;
            s_frameThread = Environment.CurrentManagedThreadId;
            try
            {
                Time.BeginFrame(deltaTime);
                RunStarts();
                while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.time)
                {
                    Time.s_fixedTime += Time.fixedDeltaTime;
                    RunMessage("FixedUpdate");
                }
                RunMessage("Update");
                RunInvokes();
                RunCoroutines(false);
                RunMessage("LateUpdate");
                RunCoroutines(true);
                Input.EndFrame();
                List<KeyValuePair<Object, float>> due;
                lock (s_lock)
                {
                    due = s_pendingDestroy.FindAll(p => p.Value <= Time.time);
                    s_pendingDestroy.RemoveAll(p => p.Value <= Time.time);
                }
                foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key);
                if (s_levelRequest >= 0) LoadRequestedLevel();
            }
            finally { s_frameThread = 0; }
            if (s_quitRequested) HandleQuit();
        }

        /// <summary>Steps frames until Application.Quit or maxFrames; returns the number of frames stepped.</summary>
        public static int Run(int maxFrames)
        {
            int n = 0;
            while (n < maxFrames && !s_quit) { Step(); n++; }
            return n;
        }

        public static int Run(int maxFrames, float deltaTime)
        {
            int n = 0;
            while (n < maxFrames && !s_quit) { Step(deltaTime); n++; }
            return n;
        }

        /// <summary>Steps frames until done() holds (checked before each frame); false if maxFrames ran out first.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int n = 0; n < maxFrames && !s_quit; n++)
            {
                if (done()) return true;
                Step();
            }
            return done();
        }

        internal static void RequestQuit()
        {
            s_quitRequested = true;
            if (!InFrame) HandleQuit();
        }

        static void HandleQuit()
        {
            if (s_quit) return;
            s_quit = true;
            SendToAll("OnApplicationQuit");
        }

        /// <summary>Tells every script the application was paused or resumed (OnApplicationPause).</summary>
        public static void SetPaused(bool paused) { SendToAll("OnApplicationPause", paused); }

        /// <summary>Empties the scene and resets time, timers, levels and the quit state (between runs of a host).</summary>
        public static void Reset()
        {
            List<GameObject> all;
            lock (s_lock)
            {
                all = new List<GameObject>(s_gameObjects);
                s_gameObjects.Clear(); s_components.Clear(); s_coroutines.Clear(); s_invokes.Clear();
                s_pendingDestroy.Clear(); s_scenes.Clear(); s_exceptions.Clear();
            }
            foreach (GameObject go in all)
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components) c.m_destroyed = true;
            }
            s_levelRequest = -1; s_quitRequested = false; s_quit = false;
            Application.s_loadedLevel = 0;
            Time.Reset();
        }
    }
}
