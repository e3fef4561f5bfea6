// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// Screen, Input, SystemInfo, Random: a desktop with a fixed-size window, a mouse that does nothing and no touches.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Gives fixed or host-fed platform values: a 1280×720 screen, mouse state that the host sets
    /// each frame, and a lock-guarded System.Random.
    /// </summary>
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        /// <summary>
        /// Fixed at 96, whereas Unity reports the display's DPI, or 0 when it is unknown.
        /// </summary>
        public static float dpi { get { return 96f; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        /// <summary>
        /// The full argument is ignored; in Unity it switches fullscreen mode.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { None = 0, Escape = 27, R = 114 }

    public static class Input
    {
        public static Touch[] touches { get { return Headless.Engine.Touches; } }
        public static int touchCount { get { return Headless.Engine.Touches.Length; } }
        // The mouse a host moves and presses (Headless.Engine.SetMouse); a press or release shows for one frame.
        static bool s_pressed, s_down, s_up;
        public static Vector3 mousePosition { get; private set; }

        internal static void SetMouse(Vector3 position, bool pressed) { mousePosition = position; s_down |= pressed && !s_pressed; s_up |= !pressed && s_pressed; s_pressed = pressed; }
        internal static void EndFrame() { s_down = s_up = false; }

        public static Touch GetTouch(int index) { return Headless.Engine.Touches[index]; }
        /// <summary>
        /// Only button 0 works; Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_pressed; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_up; }
        /// <summary>
        /// Always false, because no keyboard is read, unlike Unity.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return false; }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceModel { get { return "PC (" + RuntimeInformation.OSArchitecture + ")"; } }

        /// <summary>Stable for this machine: a hash of its machine id (or its name where it has none).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = Environment.MachineName;
                try { if (File.Exists("/etc/machine-id")) id = File.ReadAllText("/etc/machine-id").Trim(); } catch (IOException) { }
                byte[] h = SHA1.HashData(Encoding.UTF8.GetBytes(id));
                return Convert.ToHexString(h).ToLowerInvariant();
            }
        }
    }

    public static class Random
    {
        static System.Random s_rng = new System.Random();
        static readonly object s_lock = new object();

        /// <summary>
        /// Seeds System.Random, so a seed gives other numbers than Unity's generator gives for the
        /// same seed.
        /// </summary>
        public static void InitState(int seed) { lock (s_lock) s_rng = new System.Random(seed); }

        static float Next() { lock (s_lock) return (float)s_rng.NextDouble(); }

        /// <summary>0..1 inclusive.</summary>
        public static float value { get { lock (s_lock) return (float)(s_rng.Next(0, 0x1000001) / (double)0x1000000); } }

        /// <summary>min..max, both inclusive.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>min..max-1 (max exclusive); min when max &lt;= min.</summary>
        public static int Range(int min, int max) { if (max <= min) return min; lock (s_lock) return s_rng.Next(min, max); }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = Next() * 2.0 * Math.PI, r = Math.Sqrt(Next());
                return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
            }
        }

        /// <summary>A rotation picked uniformly.</summary>
        public static Quaternion rotation
        {
            get
            {
                double u1 = Next(), u2 = Next() * 2.0 * Math.PI, u3 = Next() * 2.0 * Math.PI;
                double a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
