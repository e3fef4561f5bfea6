/*
 * Static entry point that lazily creates one Android ITrialpay implementation and forwards each
 * call to it. It also exposes the shared profile state object, a parser for the '|key:value|'
 * strings returned from Java, and the tracing hook that the Android wrappers call first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class Trialpay
{
    static string appKey;
    static ITrialpay instance = null;
    static bool verbose;

    /// <summary>
    /// Created when the class is first used, which also creates its Java class handle.
    /// </summary>
    public static readonly IState state = new AndroidState();

    public static ITrialpay GetInstance()
    {
        if(instance == null)
        {
            instance = new AndroidTrialpay();
        }

        return instance;
    }

    public static void InitApp(string appKey)
    {
        // Cached so GetAppKey can answer without Java; GetAppKey returns null until InitApp has
        // run.
        Trialpay.appKey = appKey;
        GetInstance().InitApp(appKey);
    }

    public static void InitApp(string appKey, string sid)
    {
        Trialpay.appKey = appKey;
        GetInstance().InitApp(appKey, sid);
    }

    public static void SetSid(string sid)
    {
        GetInstance().SetSid(sid);
    }

    public static string GetSid()
    {
        return GetInstance().GetSid();
    }

    public static string GetAppKey()
    {
        return appKey;
    }

    public static string GetSdkVersion()
    {
        return GetInstance().GetSdkVersion();
    }

    public static void SetEventsDelegate(MonoBehaviour obj)
    {
        GetInstance().SetEventsDelegate(obj);
    }

    public static void SetRewardsDelegate(MonoBehaviour obj)
    {
        GetInstance().SetRewardsDelegate(obj);
    }

    public static bool HasRewards()
    {
        return GetInstance().HasRewards ();
    }

    public static void ShowRewards()
    {
        GetInstance().ShowRewards();
    }

    public static void SetAdColonyCustomUserID(string customUserId)
    {
        GetInstance().SetAdColonyCustomUserID(customUserId);
    }

    public static void SetVerboseLogging(bool setting)
    {
        // Also switches TPLogger, which must be verbose for EnterFunction output to appear.
        TPLogger.SetVerbose (setting);
        GetInstance ().SetVerboseLogging (setting);
    }

    public static void SetVerboseBrain(bool setting)
    {
        GetInstance().SetVerboseBrain(setting);
    }

    public static Dictionary<string, string> ParseStringForDict(string message)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();

        if( message == null || message.Length == 0)
        {
            return dict;
        }

        String [] params1 = message.Split( '|' );

        foreach(string param in params1 )
        {
            // Splits only at the first ':'. For '|a:1|b:x:y|', the pieces '', 'a:1', 'b:x:y' and
            // '' give a='1' and b='x:y'. Pieces without ':' are skipped, and a repeated key keeps
            // its last value.
            String [] params2 = param.Split( new char[] { ':' }, 2);

            if( params2.Length == 2)
            {
                dict[params2[0]] = params2[1];
            }
        }

        return dict;
    }

    public static void EnterFunction( MethodBase function)
    {
        if(verbose)
        {
            // Logs only when this class's verbose flag is set, and TPLogger.d then applies its own
            // verbose and logger checks.
            TPLogger.d("{0}", function);
        }
    }
}
