/*
 * Receives string messages from the native Trialpay layer and turns them into C# calls, parsing
 * each message into a key/value map with Trialpay.ParseStringForDict. handleMessage picks the
 * events or rewards delegate by delegate_type, resolves the named method by reflection and caches
 * it in delegateMap. It then converts the arguments as methodParamMap lists them and invokes the
 * method. IsAvailableResponse and OnEventStatusChangeResponse instead route by event_index to the
 * registered TrialpayEvent. SetEventsDelegate or SetRewardsDelegate must be called before
 * handleMessage can dispatch anything.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;

public class TrialpayDelegate: MonoBehaviour
{
	private object rewardsDelegate = null;
	private object eventsDelegate = null;
	private Type rewardsType = null;
	private Type eventsType = null;
	/// <summary>
	/// For each delegate method name, lists the message keys whose converted values form its
	/// argument list, in order. A method name missing here throws KeyNotFoundException in
	/// handleMessage.
	/// </summary>
	private Dictionary<string, string[]> methodParamMap = new Dictionary<string, string[]>{
		{"DidOpenEvent", new string[]{"event_index"}},
		{"DidCloseEvent", new string[]{"event_index"}},
		{"EventIsUnavailable", new string[]{"event_index"}},
		{"OpenFlow", new string[]{"event_index", "flow_id"}},
		{"Rewards", new string[]{"rewardId", "reward"}},
		{"RewardsAreAvailable", new string[]{}}
	};
	/// <summary>
	/// Caches resolved MethodInfo by method name across both delegate types. It is cleared whenever
	/// either delegate is replaced, so a method from the old type is not reused.
	/// </summary>
	private Dictionary <string, MethodInfo> delegateMap = new Dictionary <string, MethodInfo> ();

	public void handleMessage(String message) 
	{
		TPLogger.d ("handleMessage " + message);

		Dictionary <string, string> mp = Trialpay.ParseStringForDict(message);

		Type t;
		object o;

		if(mp ["delegate_type"] == "events") 
		{
			t = eventsType;
			o = eventsDelegate;
			TPLogger.d ("events " + t + " on " + o);
		}
		else
		{
			t = rewardsType;
			o = rewardsDelegate;
			TPLogger.d ("not events " + t + " on " + o);
		}

		if ((t == null) || (o == null)) 
		{
			TPLogger.d("Cannot proceed without a delegate for " + t);
			return;
		}

		foreach (KeyValuePair<string, string> mi in mp) 
		{
			TPLogger.d("mi {0}, {1}", mi.Key, mi.Value);
		}

		foreach (KeyValuePair<string, MethodInfo> mi in delegateMap) 
		{
			TPLogger.d("dm {0}, {1}", mi.Key, mi.Value);
		}

		MethodInfo mmi;

		if (!delegateMap.ContainsKey (mp ["method"])) 
		{
			TPLogger.d ("get delegate method2 ");
			mmi = t.GetMethod (mp ["method"]);
			if (mmi != null) 
			{
				delegateMap [mp ["method"]] = mmi;
			}
			else
			{
				TPLogger.d ("Delegate does not implement method " + mp ["method"]);
				return;
			}
		} 
		else 
		{
			mmi = delegateMap [mp ["method"]];
		}

        	string[] paramNames = methodParamMap[mp["method"]];
		object[] paramValues = new object[paramNames.Length];

		int i = 0;
		foreach(String paramName in paramNames)
		{
			if (paramName == "event_index") 
			{
				// event_index is resolved to the registered event. An unknown or collected event
				// drops the whole message without invoking anything.
				int eventIndex = ParseInt(mp [paramName]);
                TrialpayEvent tpEvent = TrialpayEvent.GetEvent(eventIndex);
              
				if (tpEvent == null) 
				{
					return;
				}

				paramValues [i++] = tpEvent;
			} 
			else if (paramName == "rewardId") 
			{
				// rewardId and flow_id are URL-unescaped, reward is parsed as an int, and any
				// other key is passed as the raw string.
				paramValues [i++] = ParseString (mp [paramName]);
			} 
			else if (paramName == "reward") 
			{
				paramValues [i++] = ParseInt (mp [paramName]);
			} 
			else if (paramName == "flow_id") 
			{
				paramValues [i++] = ParseString (mp [paramName]);
			} 
			else 
			{
				paramValues [i++] = mp [paramName];
			}
		}

		TPLogger.d ("invoke " + mmi + " on " + o + " " + paramValues);
		if (mmi != null) 
		{
			mmi.Invoke (o, paramValues);
			TPLogger.d ("Invoke returned");
		}
	}

	public void SetEventsDelegate(MonoBehaviour obj)
	{
		delegateMap.Clear ();
		eventsDelegate = obj;
		eventsType = eventsDelegate.GetType();
	}
	
	public void SetRewardsDelegate(MonoBehaviour obj)
	{
		delegateMap.Clear ();
		rewardsDelegate = obj;
		rewardsType = rewardsDelegate.GetType();
	}

	private string ParseString(String str)
	{
		return WWW.UnEscapeURL (str);
	}
	
	private int ParseInt(String str)
	{
		return int.Parse (str);
	}

	private bool ParseBool(String str)
	{
		return bool.Parse (str);
	}

	public void IsAvailableResponse(String message) 
	{
		TPLogger.d ("IsAvailableResponse " + message);

		Dictionary <string, string> mp = Trialpay.ParseStringForDict(message);

		// A missing key or a non-numeric index throws. An unregistered index is ignored.
		int index = ParseInt (mp ["event_index"]);

		TrialpayEvent tpEvent = TrialpayEvent.GetEvent(index);
		if (tpEvent != null) 
		{
			bool isAvailable = ParseBool (mp ["available"]);

			tpEvent.IsAvailableResponse (isAvailable);
		}
	}

	public void OnEventStatusChangeResponse(String message) 
	{
		TPLogger.d ("OnEventStatusChangeResponse " + message);

		Dictionary <string, string> mp = Trialpay.ParseStringForDict(message);

		int index = ParseInt (mp ["event_index"]);

		TrialpayEvent tpEvent = TrialpayEvent.GetEvent(index);
		if (tpEvent != null) 
		{
			int status = ParseInt (mp ["status"]);

			tpEvent.OnStatusChangeResponse (status);
		}
	}
}
