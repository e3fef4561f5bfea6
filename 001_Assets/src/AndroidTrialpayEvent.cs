/*
 * Represents one named event on Android, identified by an integer index that either the Java side
 * assigns or the caller supplies. Each constructor first calls setup to store the name and create
 * the shared Java class handle, then obtains the index and passes it to Register. Later calls,
 * such as firing, offer navigation and listener changes, send only that index to the matching
 * static Java method.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class AndroidTrialpayEvent : TrialpayEvent
{
    static AndroidJavaClass java;

    public AndroidTrialpayEvent (string name, int _eventIndex)
    {
		// Uses an index the caller already has, so no lookup call is made to Java.
		setup(name);
        eventIndex = _eventIndex;
        Register(eventIndex);
    }

    public AndroidTrialpayEvent (string name)
    {
		setup(name);
        // An empty parameter string requests the event with no key-value pairs, and Java returns
        // its index.
        eventIndex = java.CallStatic<int>("staticEventWithName", name, String.Empty );
        Register(eventIndex);
    }

    public AndroidTrialpayEvent (string name, Dictionary<string, string> dict)
    {
		setup(name);
        string kvps = string.Empty;

        foreach (var keyValues in dict)
        {
            // Keys and values are inserted as is, with no escaping of '|' or ':'. For {a:1, b:2}
            // the result is '|a:1|b:2|', and an empty dictionary gives just '|'. A null dictionary
            // throws at the foreach.
            kvps += ( "|" + keyValues.Key + ":" + keyValues.Value );
        }

        kvps += "|";

        eventIndex = java.CallStatic<int>("staticEventWithName", name, kvps );
        Register(eventIndex);
    }
	
	/// <summary>
	/// Must run before any java.CallStatic in the constructors, because the static handle is
	/// created here lazily on first use.
	/// </summary>
	void setup(string name){
		eventName = name;
		if( java == null){
            java = new AndroidJavaClass("com.trialpay.android.unity.UnityEvent");
		}
	}

    override public void _IsAvailable()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        java.CallStatic("staticIsAvailable", eventIndex);
    }

    override public void Fire()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        java.CallStatic("staticFire", eventIndex);
    }

    override public Dictionary<string, string> TouchpointInfo()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        String message = java.CallStatic<String>("staticTouchpointInfo", eventIndex );

        return Trialpay.ParseStringForDict(message);
    }

    override public void FireImpression()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        java.CallStatic("staticFireImpression", eventIndex);
    }

    /// <summary>
    /// Answers from the stored name, without a Java call or tracing.
    /// </summary>
    override public string GetName()
    {
        return eventName;
    }

    override public int NextOffer()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        return java.CallStatic<int>("staticNextOffer", eventIndex);
    }

    override public int PreviousOffer()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        return java.CallStatic<int>("staticPreviousOffer", eventIndex);
    }

    override public int GetOfferCount()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        return java.CallStatic<int>("staticGetOfferCount", eventIndex);
    }

    override public int GetOfferIndex()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        return java.CallStatic<int>("staticGetOfferIndex", eventIndex);
    }

    override public void _SetOnStatusChangeListener()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        java.CallStatic("staticSetOnStatusChange", eventIndex);
    }

    override public void _ResetOnStatusChangeListener()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        java.CallStatic("staticResetOnStatusChange", eventIndex);
    }
}
