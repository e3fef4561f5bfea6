// The host of the game: does what the Unity player does with the game's scene and nothing more. It builds the
// scene (the UI roots that ViewStarter's serialized fields point at, an EventSystem, the main camera with the
// sound effects' SfxManager, and the start components GameStarter, ViewStarter and CoroutineRunner), then steps
// the engine stand-in's frame loop in real time until the game quits, or until the frames or seconds given on the
// command line have passed.
// Usage: Example [--frames N] [--seconds S]
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Headless;

namespace Example
{
    public static class Program
    {
        /// <summary>The scene's name in the build settings (level 0; a restart of the game reloads it).</summary>
        public const string SceneName = "SceneTable";

        public static int Main(string[] args)
        {
            int frames = int.MaxValue;
            double seconds = double.PositiveInfinity;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--frames") frames = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
                else if (args[i] == "--seconds") seconds = double.Parse(args[i + 1], CultureInfo.InvariantCulture);
                else { Console.Error.WriteLine("usage: Example [--frames N] [--seconds S]"); return 2; }
            }

            DefineLayers();
            Engine.AddScene(SceneName, BuildScene);
            Application.LoadLevel(SceneName);

            // Frames are paced to the wall clock, so the game's timers keep step with the server's answers.
            Stopwatch clock = Stopwatch.StartNew();
            int stepped = 0;
            while (stepped < frames && !Engine.HasQuit && clock.Elapsed.TotalSeconds < seconds)
            {
                float frameTime = Engine.FrameTime;
                long due = clock.ElapsedTicks + (long)(frameTime * Stopwatch.Frequency);
                Engine.Step(frameTime);
                stepped++;
                long wait = due - clock.ElapsedTicks;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds((double)wait / Stopwatch.Frequency));
            }

            int errors = Engine.Exceptions.Count;
            Console.WriteLine("host: " + stepped + " frames in " + clock.Elapsed.TotalSeconds.ToString("0.0", CultureInfo.InvariantCulture)
                + " s, " + errors + " script exception(s)" + (Engine.HasQuit ? ", quit" : ""));
            return errors == 0 ? 0 : 1;
        }

        /// <summary>The project's user layers (its layer settings), named as the code looks them up.</summary>
        public static void DefineLayers()
        {
            Engine.DefineLayer(8, "Floor");
            Engine.DefineLayer(9, "Cue");
            Engine.DefineLayer(10, "MatchCue");
            Engine.DefineLayer(11, "SamplerBalls");
        }

        /// <summary>The scene: what Unity creates from it before the first frame.</summary>
        public static void BuildScene()
        {
            GameObject canvas = new GameObject("MainCanvas", typeof(Canvas));
            GameObject avatarParent = new GameObject("AvatarParent");
            new GameObject("EventSystem", typeof(EventSystem));
            GameObject mainCamera = new GameObject("Main Camera", typeof(Camera));
            mainCamera.tag = "MainCamera";

            // The sound effects play through the audio sources under the camera.
            GameObject sfx = new GameObject("SfxManager", typeof(SfxManager));
            sfx.transform.SetParent(mainCamera.transform, false);
            for (int i = 1; i <= 8; i++) new GameObject("AudioSource" + i, typeof(AudioSource)).transform.SetParent(sfx.transform, false);

            // Serialized fields are set before Awake: the object is built inactive and then activated.
            GameObject starter = new GameObject("Starter");
            starter.SetActive(false);
            ViewStarter view = starter.AddComponent<ViewStarter>();
            Set(view, "MainCanvas", canvas);
            Set(view, "AvatarParent", avatarParent);
            Set(view, "GuiParent", UiRoot("GuiParent", canvas));
            Set(view, "PopUpParent", UiRoot("PopUpParent", canvas));
            Set(view, "SpecialPopUpParent", UiRoot("SpecialPopUpParent", canvas));
            Set(view, "NotificationParent", UiRoot("NotificationParent", canvas));
            Set(view, "SpecialNotificationParent", UiRoot("SpecialNotificationParent", canvas));
            Set(view, "AvatarDefPrefab", Resources.Load<GameObject>("AvatarViewDef"));
            starter.AddComponent<GameStarter>();
            starter.AddComponent<CoroutineRunner>();
            starter.SetActive(true);
        }

        static GameObject UiRoot(string name, GameObject canvas)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(canvas.transform, false);
            return go;
        }

        /// <summary>Sets a serialized field as the scene file would.</summary>
        static void Set(Component component, string field, object value)
        {
            FieldInfo f = component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            f.SetValue(component, value);
        }
    }
}
