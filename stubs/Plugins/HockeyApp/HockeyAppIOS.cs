// Stands in for the HockeyApp crash-reporting plugin for iOS (HockeyAppIOS). There is no crash
// server here: the settings are kept and no report is sent.
using UnityEngine;

public class HockeyAppIOS : MonoBehaviour
{
    public enum AuthenticatorType
    {
        Anonymous
    }

    public string appID;
    public string secret;
    public string serverURL;
    public bool autoUpload;
    public bool exceptionLogging;
    public bool updateManager;
    public AuthenticatorType authenticatorType;

    /// <summary>Starts nothing: no report is sent from this machine.</summary>
    public void Init()
    {
    }
}
