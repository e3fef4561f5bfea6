// Stands in for the HockeyApp crash-reporting plugin for Android (HockeyAppAndroid). There is no
// crash server here: the settings are kept and no report is sent.
using UnityEngine;

public class HockeyAppAndroid : MonoBehaviour
{
    public string appID;
    public string packageID;
    public string serverURL;
    public bool autoUpload;
    public bool exceptionLogging;
    public bool updateManager;

    /// <summary>Starts nothing: no report is sent from this machine.</summary>
    public void Init()
    {
    }
}
