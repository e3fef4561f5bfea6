// Stands in for iTween, the tweening library: MoveTo, RotateTo, ValueTo, Stop and Hash as the game
// calls them. Each tween is an iTween component on the tweened object that advances on the frame
// loop by Time.deltaTime; onupdate and oncomplete are called by method name on the scripts of their
// target object (the tweened object unless a target is given), like SendMessage.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Runs each tween as a component that Launch adds to the object, reading time, easetype and
/// islocal from the hash. On its first Update, Begin takes the start values and kills any other
/// started tween of the same kind. Each frame then adds Time.deltaTime, eases elapsed/duration and
/// applies the result. On the last frame the component kills itself before oncomplete is called by
/// reflection on the receiver's scripts.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        /// <summary>
        /// Only five ease types exist here, while iTween has many more, such as linear, spring and
        /// bounce; a string naming one not listed makes Enum.Parse in ReadEase throw.
        /// </summary>
        easeInQuad,
        easeOutCubic,
        easeOutQuint,
        easeInOutCubic,
        easeOutExpo
    }

    private enum Kind
    {
        Move,
        Rotate,
        Value
    }

    private const float DefaultTime = 1f;
    private const EaseType DefaultEase = EaseType.easeOutExpo;

    private Kind kind;
    private Hashtable args;
    private float duration;
    private EaseType ease;
    private bool isLocal;
    private bool started;
    private bool stopped;
    private float elapsed;
    private Vector3 fromVector;
    private Vector3 toVector;
    private float fromValue;
    private float toValue;

    /// <summary>Pairs up the arguments: key, value, key, value...</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length; i += 2)
        {
            table.Add(args[i], args[i + 1]);
        }
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Move, args);
    }

    public static void RotateTo(GameObject target, Vector3 rotation, float time)
    {
        RotateTo(target, Hash("rotation", rotation, "time", time));
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Rotate, args);
    }

    /// <summary>Tweens a number from "from" to "to"; "onupdate" gets the current value every frame.</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Value, args);
    }

    /// <summary>Stops every tween on the object; their callbacks do not fire.</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.Kill();
        }
    }

    private static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        if (target == null || args == null)
        {
            return;
        }
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        // Only time, easetype and islocal are read here, plus each kind's own keys in Begin.
        // iTween's delay, speed and looptype are ignored, so such a tween starts at once and runs
        // once.
        tween.duration = args.Contains("time") ? Convert.ToSingle(args["time"]) : DefaultTime;
        tween.ease = ReadEase(args["easetype"]);
        tween.isLocal = args.Contains("islocal") && (bool)args["islocal"];
    }

    private static EaseType ReadEase(object value)
    {
        if (value is EaseType)
        {
            return (EaseType)value;
        }
        if (value is string)
        {
            return (EaseType)Enum.Parse(typeof(EaseType), (string)value, true);
        }
        return DefaultEase;
    }

    private void Update()
    {
        if (stopped)
        {
            return;
        }
        if (!started)
        {
            Begin();
        }

        elapsed += Time.deltaTime;
        bool done = elapsed >= duration;
        float t = done ? 1f : Ease(ease, elapsed / duration);
        Apply(t);

        if (kind == Kind.Value)
        {
            Call("onupdate", "onupdatetarget", Lerp(fromValue, toValue, t), true);
        }

        if (done)
        {
            Kill();
            Call("oncomplete", "oncompletetarget", args["oncompleteparams"], args.Contains("oncompleteparams"));
        }
    }

    /// <summary>
    /// Takes the start values when the tween first runs; a newer tween of the same kind on the
    /// object takes over from an older one.
    /// </summary>
    private void Begin()
    {
        started = true;
        foreach (iTween other in GetComponents<iTween>())
        {
            if (other != this && other.kind == kind && other.started && !other.stopped)
            {
                other.Kill();
            }
        }

        switch (kind)
        {
            case Kind.Move:
                fromVector = isLocal ? transform.localPosition : transform.position;
                toVector = (Vector3)args["position"];
                break;
            case Kind.Rotate:
                fromVector = isLocal ? transform.localEulerAngles : transform.eulerAngles;
                Vector3 to = (Vector3)args["rotation"];
                // Each angle turns the short way round.
                toVector = new Vector3(fromVector.x + DeltaAngle(fromVector.x, to.x),
                                       fromVector.y + DeltaAngle(fromVector.y, to.y),
                                       fromVector.z + DeltaAngle(fromVector.z, to.z));
                break;
            case Kind.Value:
                fromValue = Convert.ToSingle(args["from"]);
                toValue = Convert.ToSingle(args["to"]);
                break;
        }
    }

    private void Apply(float t)
    {
        if (kind == Kind.Value)
        {
            return;
        }
        Vector3 value = new Vector3(Lerp(fromVector.x, toVector.x, t),
                                    Lerp(fromVector.y, toVector.y, t),
                                    Lerp(fromVector.z, toVector.z, t));
        if (kind == Kind.Move)
        {
            if (isLocal) transform.localPosition = value;
            else transform.position = value;
        }
        else
        {
            if (isLocal) transform.localEulerAngles = value;
            else transform.eulerAngles = value;
        }
    }

    private void Kill()
    {
        stopped = true;
        Destroy(this);
    }

    private static float Lerp(float from, float to, float t)
    {
        return from + (to - from) * t;
    }

    private static float DeltaAngle(float from, float to)
    {
        float delta = (to - from) % 360f;
        if (delta > 180f) delta -= 360f;
        if (delta < -180f) delta += 360f;
        return delta;
    }

    private static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.easeInQuad:
                return t * t;
            case EaseType.easeOutCubic:
                t -= 1f;
                return t * t * t + 1f;
            case EaseType.easeOutQuint:
                t -= 1f;
                return t * t * t * t * t + 1f;
            case EaseType.easeInOutCubic:
                t *= 2f;
                if (t < 1f) return 0.5f * t * t * t;
                t -= 2f;
                return 0.5f * (t * t * t + 2f);
            default:
                return 1f - Mathf.Pow(2f, -10f * t);
        }
    }

    /// <summary>
    /// Calls the method named under nameKey on every script of the target object (targetKey, else
    /// this object) that has it, passing the value when one is given. A missing receiver is fine.
    /// </summary>
    private void Call(string nameKey, string targetKey, object value, bool withValue)
    {
        string method = args[nameKey] as string;
        if (string.IsNullOrEmpty(method))
        {
            return;
        }
        GameObject receiver = args[targetKey] as GameObject;
        if (receiver == null)
        {
            receiver = gameObject;
        }
        if (receiver == null)
        {
            return;
        }
        foreach (MonoBehaviour script in receiver.GetComponents<MonoBehaviour>())
        {
            MethodInfo info = FindMethod(script.GetType(), method, withValue);
            if (info != null)
            {
                info.Invoke(script, info.GetParameters().Length == 1 ? new[] { value } : null);
            }
        }
    }

    private static MethodInfo FindMethod(Type type, string name, bool withValue)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        MethodInfo fallback = null;
        for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (MethodInfo info in type.GetMethods(flags))
            {
                if (info.Name != name || info.GetParameters().Length > 1)
                {
                    continue;
                }
                if ((info.GetParameters().Length == 1) == withValue)
                {
                    return info;
                }
                fallback = fallback ?? info;
            }
        }
        return fallback;
    }
}
