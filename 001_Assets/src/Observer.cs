/*
 * A type-keyed publish/subscribe hub: listeners register an Action<T> under the event type T, and
 * FireEvent calls the listeners registered for exactly that type. Dispatch goes by the static type
 * argument, so an event fired as a base type does not reach listeners registered for a derived
 * type, and the reverse also holds. An exception in one listener is logged and does not stop the
 * others. Game exceptions travel separately, on a multicast event raised by ThrowException.
 */
using System;
using System.Collections.Generic;

using Drarorel.Diagnostics;

public class Observer : IGlobalObserver
{
    private Dictionary<Type, System.Collections.IList> events;

    public Observer()
    {
        events = new Dictionary<Type, System.Collections.IList>();
    }

    public void Reset()
    {
        events = new Dictionary<Type, System.Collections.IList>();
    }

    /// <summary>
    /// Add listener to event T
    /// </summary>
    public void AddListener<T>(Action<T> a)
    {
        var type = typeof(T);
        if (events.ContainsKey(type))
        {
            var listeners = events[type];
            // Delegates with the same target and method count as equal, so a repeat is rejected
            // with a warning and each action runs once per fire.
            if (listeners.Contains(a)) Logger.WriteWarning("Observer.AddListener", string.Format("OBSERVER WARNING: Event {0} is already registerd with action {1}", type.ToString(), a.ToString()));
            else listeners.Add(a);
        }
        else
        {
            // The list is typed as List<Action<T>>, which is what lets FireEvent cast each entry
            // back to Action<T>.
            events.Add(type, new List<Action<T>> { a });
        }
    }

    public bool HasListener<T>(Action<T> a)
    {
        Type type = typeof(T);
        if (events.ContainsKey(type))
        {
            System.Collections.IList listeners = events[type];
            return listeners.Contains(a);
        }
        return false;
    }

    public void RemoveListener<T>(Action<T> a)
    {
        var type = typeof(T);
        if (events.ContainsKey(type))
        {
            var listeners = events[type];
            listeners.Remove(a);
        }
    }

    public void FireEvent<T>(T e)
    {
        var type = typeof(T);
        if (events.ContainsKey(type))
        {
            var listeners = events[type];
            // Iterates backwards, so the newest listener runs first. A listener that removes
            // itself, or one already called, does not cause others to be skipped, and listeners
            // added during dispatch are not called this time.
            for (int i = listeners.Count - 1; i > -1; i--)
            {
                Action<T> a = (Action<T>)listeners[i];
                try
                {
                    a(e);
                }
                catch (Exception ex)
                {
                    Logger.WriteError(ex, "Observer.FireEvent", "Error when reacting to event " + e.GetType().Name, null, 0);
                }
            }
        }
    }

    private Action<ExceptionEventBase> gameExceptionHandlers;
    public event Action<ExceptionEventBase> OnGameException
    {
        // Combining and removing delegates under a lock keeps concurrent subscriptions from losing
        // each other.
        add { lock (this) { gameExceptionHandlers += value; } }
        remove { lock (this) { gameExceptionHandlers -= value; } }
    }

    public void ThrowException(ExceptionEventBase error)
    {
        Logger.WriteDebug("Observer.ThrowException", string.Format("Error dispatched {0}", error.GetType().Name));
        if (gameExceptionHandlers != null)
        {
            try
            {
                // A multicast call: unlike FireEvent, an exception in one handler stops the
                // handlers after it, and it is logged once.
                gameExceptionHandlers(error);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex, "Observer.ThrowException", "Error when throwing exception " + error.GetType().Name, null, 0);
            }
        }
    }
}
