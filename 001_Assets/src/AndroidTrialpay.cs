/*
 * Implements the ITrialpay operations for Android by calling static methods of one Java class,
 * with a single class handle shared by all instances. Construction first runs the ITrialpay base
 * constructor, which attaches the delegate component to the shared game object, and then gives
 * that object's name to the Java side. Every other method traces itself through
 * Trialpay.EnterFunction and then forwards its arguments unchanged.
 */
using System.Reflection;
using UnityEngine;

public class AndroidTrialpay : ITrialpay
{
    /// <summary>
    /// Static so the Java class lookup happens once; the null check in the constructor creates the
    /// handle only for the first instance.
    /// </summary>
    static AndroidJavaClass trialpay;

    public AndroidTrialpay()
    {
		if( trialpay == null )
		{
			trialpay = new AndroidJavaClass( "com.trialpay.android.unity.UnityTrialpay" );
		}

		// Runs on every construction, not only the first. It sends the name of
		// ITrialpay.tpGameObject, whose component the base constructor has already added.
		trialpay.CallStatic( "staticRegisterUnityDelegate", tpGameObject.name );
    }

    override public void InitApp(string appKey)
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        trialpay.CallStatic("staticInitApp", appKey);
    }

    override public void InitApp(string appKey, string sid)
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        trialpay.CallStatic("staticInitApp", appKey, sid);
    }

    override public void SetSid(string sid)
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        trialpay.CallStatic("staticSetSid", sid);
    }
    
    override public void ShowRewards()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        trialpay.CallStatic("staticShowRewards" );
    }
    
    override public bool HasRewards()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        return trialpay.CallStatic<bool>("staticHasRewards" );
    }

    override public string GetSdkVersion()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        return trialpay.CallStatic<string> ("staticGetSdkVersion");
    }

    override public string GetSid()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        return trialpay.CallStatic<string> ("staticGetSid");
    }

    override public string GetAppKey()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        // The Java method asked for here is staticGetAppId. Trialpay.GetAppKey does not call this
        // method and instead returns the key cached by Trialpay.InitApp.
        return trialpay.CallStatic<string> ("staticGetAppId");
    }

    override public void SetAdColonyCustomUserID(string customUserId)
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        trialpay.CallStatic ("staticSetAdColonyCustomUserID", customUserId);
    }

    override public void SetVerboseLogging(bool setting)
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        trialpay.CallStatic ("staticSetVerboseLogging", setting);
    }
	
   	override public void SetVerboseBrain(bool setting)
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        trialpay.CallStatic ("staticSetVerboseBrain", setting);
    }
}
