/*
 * Analytics logging contract: game actions and named events go to the destinations picked by
 * AnalyticsProviderDestination bit flags, and every method defaults to All.
 */
using Drarorel.Collections;
using System;

namespace Drarorel.Providers.Models {
    [Flags]
    public enum AnalyticsProviderDestination {
        None = 0x00,
        Tracing = 0x01,
        AppsFlyer = 0x02,
        Facebook = 0x04,
        Google = 0x08,
        SdkLocal = 0x10,
        SdkRemote = 0x20,
        External = 0x40,
        Transport = 0x80,
        Authenticated = 0x100,
        Persistent = 0x200,
        SERVER = 0x400,
        /// <summary>
        /// Composite value 0x410: the SERVER bit plus the SdkLocal bit.
        /// </summary>
        SERVER_AND_CLIENT_LOCAL = SERVER | SdkLocal,
        /// <summary>
        /// Composite value 0x60: the SdkRemote bit plus the External bit.
        /// </summary>
        DrarorelAndAnalytics = SdkRemote | External,
        /// <summary>
        /// All is exactly the union of the destination bits.
        /// </summary>
        All = 0x7FF,
    }

    public interface IAnalyticsProvider {
        /// <summary>
        /// Every argument after the action name is optional, so a caller fills only the string,
        /// level and numeric slots it uses and can skip earlier ones with named arguments.
        /// </summary>
        void LogGameAction(
            String action,
            String st1 = null,
            String st2 = null,
            String st3 = null,
            byte level = 0,
            long value = 0L,
            long value2 = 0L,
            long value3 = 0L,
            String s1 = null,
            String s2 = null,
            String s3 = null,
            Object data = null, AnalyticsProviderDestination destination = AnalyticsProviderDestination.All);

        /// <summary>
        /// Takes the same optional slots as the overload above, with two required DateTime values
        /// after the action name.
        /// </summary>
        void LogGameAction(
            String action,
            DateTime date1, DateTime date2,
            String st1 = null,
            String st2 = null,
            String st3 = null,
            byte level = 0,
            long value = 0L,
            long value2 = 0L,
            long value3 = 0L,
            String s1 = null,
            String s2 = null,
            String s3 = null,
            Object data = null, AnalyticsProviderDestination destination = AnalyticsProviderDestination.All);


        /// <summary>
        /// Parameters travel as a CustomLogEventData instead of the fixed slots of LogGameAction.
        /// </summary>
        void LogEvent(string eventName, CustomLogEventData parameters, AnalyticsProviderDestination destination = AnalyticsProviderDestination.All);
    }
}
