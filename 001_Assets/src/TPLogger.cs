/*
 * Writes debug lines to an external logger that is found by reflection at type initialization.
 * Logging happens only when an assembly whose full name contains TPUnityDebug is loaded and
 * SetVerbose has switched verbose output on.
 */
using System;
using System.Linq;
using System.Reflection;

public class TPLogger 
{
    static bool verbose;
    static bool appendNL = true;
    static Type externalLoggerType = null;

    static TPLogger()
    {
        try
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            Assembly assembly = assemblies.Where(t => t.FullName.Contains("TPUnityDebug")).FirstOrDefault();

            // Any failure in the lookup is swallowed and leaves externalLoggerType null, which
            // turns d into a no-op.
            if (assembly != null)
            {
                externalLoggerType = assembly.GetType("TPUnityDebug.ExternalLogger");
            }
        }
        catch (Exception)
        {
        }
    }

    public static void d(String format)
    {
        if(verbose && externalLoggerType != null)
        {
            MethodInfo write = externalLoggerType.GetMethod("WriteLine");
            object[] parametersArray = new object[] { format + (appendNL ? "\n" : string.Empty) };
            write.Invoke( null, parametersArray);
        }
    }

    public static void d(String format, params object[] values)
    {
        if(verbose && externalLoggerType != null)
        {
            MethodInfo write = externalLoggerType.GetMethod("WriteLineP");	
            // The format and the values array are passed as two separate arguments to the static
            // WriteLineP, invoked with a null target.
            object[] parametersArray = new object[] { format + (appendNL ? "\n" : string.Empty), values };
            write.Invoke( null, parametersArray);
        }
    }

    public static void SetVerbose(bool v)
    {
        verbose = v;
    }

}
