/*
 * Base class for Trialpay events. Subclasses implement the platform calls, while this class keeps
 * a static index-to-event map so native responses can find their event, and routes availability
 * and status replies to listeners. All three links are weak references, so the map, the
 * availability delegate and the status listener keep nothing alive, and callers must hold their
 * own references. A request made through IsAvailable or SetOnStatusChangeListener is answered
 * later, when TrialpayDelegate calls IsAvailableResponse or OnStatusChangeResponse with the parsed
 * value.
 */
using System;
using System.Collections.Generic;

public abstract class TrialpayEvent : ITrialpayEvent
{
    protected int eventIndex;
    protected String eventName;
    protected WeakReference eventDelegate;
    protected WeakReference eventListener;

    abstract public void Fire();

    abstract public void _IsAvailable();

    abstract public Dictionary<string,string> TouchpointInfo();

    abstract public void FireImpression();

    abstract public String GetName();

    abstract public int NextOffer();

    abstract public int PreviousOffer();

    abstract public int GetOfferCount();

    abstract public int GetOfferIndex();

    abstract public void _SetOnStatusChangeListener();

    abstract public void _ResetOnStatusChangeListener();

	protected static Dictionary<int, WeakReference> eventMap =  new Dictionary<int, WeakReference>();

    public static TrialpayEvent CreateEvent(String name)
    {
		return CreateEvent (name, new Dictionary <string, string> ());
    }

    /// <summary>
    /// Always builds an AndroidTrialpayEvent. The one-argument overload passes an empty dictionary.
    /// </summary>
    public static TrialpayEvent CreateEvent(String name, Dictionary<string, string> dict)
    {
        return new AndroidTrialpayEvent(name, dict);
    }
	
	/// <summary>
	/// Re-registering an index replaces the earlier entry, so GetEvent finds the latest event
	/// registered with that index.
	/// </summary>
	protected void Register(int event_index)
	{
		eventIndex = event_index;

		TPLogger.d ("Registering event '" + GetName () + "' event_index:" + eventIndex);
		if (eventMap.ContainsKey(eventIndex)) 
		{
			eventMap.Remove(eventIndex);
		}
		eventMap.Add(eventIndex, new WeakReference(this));
	}
	
	/// <summary>
	/// Returns null both for an unregistered index and for a registered event that has been
	/// garbage-collected, since casting a null Target gives null.
	/// </summary>
	public static TrialpayEvent GetEvent(int index)
	{
		if (eventMap.ContainsKey(index)) 
		{
            WeakReference wr = eventMap[index];

            object o = wr.Target;
            
            return (TrialpayEvent)o;
		}

		TPLogger.d ("Event with index " + index + " was not registered on Unity side -- ignoring");

		return null;
	}
	
    public static void WriteMap()
    {
        foreach (KeyValuePair<int, WeakReference> mi in eventMap)
        {
            TPLogger.d("{0}, {1}", mi.Key, mi.Value.Target);
        }
    }

	public int GetEventIndex()
	{
		return eventIndex;
	}

	/// <summary>
	/// A null argument reuses the previously stored delegate if it is still alive. If there is
	/// neither a new nor a live stored delegate, no request is sent.
	/// </summary>
	public void IsAvailable(IEventDelegate _eventDelegate)
	{
		if(_eventDelegate == null && (this.eventDelegate == null || !this.eventDelegate.IsAlive))
		{
			TPLogger.d("Refusing to call IsAvailable as no listener was provided");
			return;
		}

		if(_eventDelegate != null)
		{
			this.eventDelegate = new WeakReference(_eventDelegate);
		}
		else
		{
			TPLogger.d ("Using previous IsAvailable listener " + this.eventDelegate.Target);
		}

		TPLogger.d ("calling isAvailable with delegate " + this.eventDelegate.Target + " for event " + eventIndex + " " + this);
		_IsAvailable();
	}

	public void IsAvailableResponse(Boolean isAvailable)
	{
		if (this.eventDelegate != null && this.eventDelegate.IsAlive) 
		{
			TPLogger.d ("IsAvailable response with delegate " + this.eventDelegate.Target + " for event " + eventIndex + " " + this);
			((IEventDelegate)this.eventDelegate.Target).IsAvailable (this, isAvailable);
		} 
		else 
		{
			TPLogger.d("IsAvailable response lost as there is no listener");
		}
	}

    public void SetOnStatusChangeListener(IEventStatusChangeListener listener)
    {
        if (listener == null)
        {
			// Passing null clears the listener and asks the platform side to stop sending status
			// updates.
			this.eventListener = null;
            TPLogger.d("Reset EventListener with " + listener);
            _ResetOnStatusChangeListener();
            return;
        }

		this.eventListener = new WeakReference (listener);

        TPLogger.d("SetOnStatusChangeListener with delegate " + listener + " for event " + eventIndex + " " + this);
        _SetOnStatusChangeListener();
    }

    public void OnStatusChangeResponse(int status)
    {
        // The raw status int is cast to TPEventStatus without a range check.
        if (this.eventListener != null && this.eventListener.IsAlive)
        {
			((IEventStatusChangeListener) this.eventListener.Target).OnStatusChange (this, (TPEventStatus)status);
        } 
		else 
		{
			TPLogger.d ("OnStatusChange response lost as there is no listener");
		}
    }
}
