// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// Animator and audio as plain data: parameters are kept, nothing plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_params = new Dictionary<int, object>();

        public float speed { get; set; } = 1f;

        /// <summary>The state last asked for with Play (none before).</summary>
        internal string currentState { get; private set; }

        /// <summary>A stable 32-bit hash of a state or parameter name (CRC-32).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        T Get<T>(string name) { object v; return m_params.TryGetValue(StringToHash(name), out v) && v is T ? (T)v : default(T); }

        /// <summary>
        /// The trigger stays set until ResetTrigger, since no transition consumes it as one would
        /// in Unity.
        /// </summary>
        public void SetTrigger(string name) { m_params[StringToHash(name)] = true; }
        public void ResetTrigger(string name) { m_params[StringToHash(name)] = false; }
        public void SetBool(string name, bool value) { m_params[StringToHash(name)] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetFloat(string name, float value) { m_params[StringToHash(name)] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetInteger(string name, int value) { m_params[StringToHash(name)] = value; }
        public void Play(string stateName) { currentState = stateName; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class ScriptableObject : Object { }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only flags playing when a clip is set; no sound is made and time never advances, unlike
        /// Unity, where time follows playback.
        /// </summary>
        public void Play() { isPlaying = clip != null; time = 0f; }
        public void Stop() { isPlaying = false; time = 0f; }
    }
}
