/*
 * Queues analytics events and sends them later on a 200 ms provider timer. LogEvent checks and
 * tags each event, then enqueues it. OnTimer works through the events that were queued when the
 * tick started. It writes the SdkRemote part through the logger and forwards the Transport part to
 * the third-party analytics provider once that provider is initialized. Any event that still has
 * destination flags left is put back for a later tick.
 */
namespace Drarorel.ClientSDK.Analytics
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using Drarorel.Collections;
    using Drarorel.Diagnostics;
    using Drarorel.Providers;
    using Drarorel.Providers.Models;
    using Drarorel.Utilities;
    using Drarorel.SDK.Providers.Analytics;
    using Drarorel.Multiplayer.Providers.Models;
    using Drarorel.SDK.Providers;

    [Provider(true, "Analytics", "AnalyticsProvider", ProviderForceInitializationType.Client)]
    [ProviderRegistration(typeof(AnalyticsProviderBase), typeof(IAnalyticsProvider))]
    public class DefaultAnalyticsProvider : AnalyticsProviderBase
    {
        public DefaultAnalyticsProvider()
        {
            this.sendQueue = new ConcurrentQueue<CustomLogEventData>();
        }

        public override bool TimerEnabled
        {
            get
            {
                return true;
            }
        }

        public override int TimerIntervalMilis
        {
            get
            {
                return 200;
            }
        }

        /// <summary>
        /// Null data or an empty name is logged as a warning and dropped. The parameters object
        /// itself is changed, with Action and Destination set, before it is queued.
        /// </summary>
        public override void LogEvent(string eventName, CustomLogEventData parameters, AnalyticsProviderDestination destination = AnalyticsProviderDestination.All)
        {

            if (parameters == null)
            {
                Logger.WriteWarning(this.GetTag("LogEvent"), "Attempting to log null event data for eventName '" + eventName + "'");
                return;
            }
            if (StringUtil.IsNullOrEmpty(eventName))
            {
                Logger.WriteWarning(this.GetTag("LogEvent"), "Attempting to log empty eventName with data " + parameters);
                return;
            }

            // This provider never handles the local or external destinations, so those flags are
            // removed before the event is queued.
            destination &= ~AnalyticsProviderDestination.SdkLocal;
            destination &= ~AnalyticsProviderDestination.External;

            // Only "sdk-ready" keeps the Transport flag. Every other event, even one sent with
            // All, is left with the remaining flags, such as SdkRemote.
            if (!eventName.Equals("sdk-ready"))
            {
                destination &= ~AnalyticsProviderDestination.Transport;
            }

            parameters.Action = eventName;
            parameters.Destination = destination;

            this.sendQueue.Enqueue(parameters);
        }

        /// <summary>
        /// InitFinished(true) runs in the finally block, so initialization reports success even
        /// when base.OnInit throws and the error is only logged.
        /// </summary>
        protected override void OnInit()
        {
            try
            {
                base.OnInit();

                this.IsBlackList = true;
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception, this.GetTag("OnInit"));
            }
            finally
            {
                this.InitFinished(true);
            }
        }

        public override void OnTimer()
        {
            base.OnTimer();

            CustomLogEventData data = default(CustomLogEventData);
            // The count is read once, so the loop stops after the events present at the start of
            // the tick. Events added meanwhile, and events put back, wait for the next tick.
            int workingCount = this.sendQueue.Count;
            List<CustomLogEventData> requeue = new List<CustomLogEventData>();
            try
            {
                while (workingCount-- > 0 && this.sendQueue.TryDequeue(out data))
                {
                    try
                    {
                        if (FlagUtil.Contains(data.Destination, AnalyticsProviderDestination.SdkRemote))
                        {
                            // If this throws, the inner finally still queues the event again with
                            // SdkRemote set, and the exception then leaves OnTimer after the
                            // requeue.
                            Logger.WriteEvent(0, data.Action, data.Origin, data.Date1, data.Date2, data.ST1, data.ST2, data.ST3, data.Level, data.Value1, data.Value2, data.Value3, data.S1, data.S2, data.S3, data.Data);
                            data.Destination &= ~AnalyticsProviderDestination.SdkRemote;

                        }
                        if (FlagUtil.Contains(data.Destination, AnalyticsProviderDestination.Transport))
                        {
                            IAppsFlyerAnalyticsProvider provider = ProviderContainer.TryGet<IAppsFlyerAnalyticsProvider>();
                            // While the provider is missing or not yet initialized, Transport
                            // stays set, so the event is kept and retried on each tick.
                            if (provider != null && provider.Status == ProviderStatusType.Initialized)
                            {
                                provider.LogEvent(data.Action, data, AnalyticsProviderDestination.All);
                                data.Destination &= ~AnalyticsProviderDestination.Transport;
                            }
                        }
                    }
                    finally
                    {
                        // An event is retried only while at least one destination flag is still
                        // set; a fully delivered event is dropped.
                        if (data.Destination != AnalyticsProviderDestination.None)
                        {
                            requeue.Add(data);
                        }
                    }
                }
            }
            finally
            {
                if (CollectionUtil.IsNotNullOrEmpty(requeue))
                {
                    // Leftover events are passed to the queue's Prepend so they are processed on a
                    // later tick.
                    this.sendQueue.Prepend(requeue);
                }
            }
        }

        /// <summary>
        /// Concurrent queue, so LogEvent can add events while the timer tick removes them.
        /// </summary>
        private ConcurrentQueue<CustomLogEventData> sendQueue;
    }
}
