/*
 * Defines the operations each platform implementation must provide and owns one shared game object
 * that survives scene loads. Construction adds a TrialpayDelegate component to that object, and
 * the two delegate setters hand the given MonoBehaviour to that component.
 */
using System;
using UnityEngine;

public abstract class ITrialpay
{
    public static GameObject tpGameObject = new GameObject("TrialPayGameObject");

    public ITrialpay()
    {
        // Each construction adds another component, and GetComponent below returns the first one.
        tpGameObject.AddComponent<TrialpayDelegate>();
        UnityEngine.Object.DontDestroyOnLoad(tpGameObject);
    }

    abstract public void SetVerboseLogging(bool verbose);
	abstract public void SetVerboseBrain(bool verbose);
    abstract public string GetSdkVersion();
    abstract public void InitApp(string appKey);
    abstract public void InitApp(string appKey, string sid);
    abstract public void SetSid(string sid);
    abstract public string GetSid();
    abstract public string GetAppKey();
    abstract public void SetAdColonyCustomUserID(string customUserId);
    abstract public bool HasRewards();
    abstract public void ShowRewards();

    public void SetEventsDelegate(MonoBehaviour obj)
    {
        tpGameObject.GetComponent<TrialpayDelegate>().SetEventsDelegate (obj);
    }

    public void SetRewardsDelegate(MonoBehaviour obj)
    {
        tpGameObject.GetComponent<TrialpayDelegate>().SetRewardsDelegate (obj);
    }
}
