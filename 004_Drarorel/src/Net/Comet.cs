/*
 * Runs a long-poll event loop against a comet endpoint on its own worker thread and feeds every
 * received batch to the registered IEventConsumer. Register builds a CometState holding headers,
 * server, IDs and timeout, then spawns this object. ThreadHandler calls OnComet repeatedly until
 * that state is cancelled or, while the static suspend flag is set, idles. Terminate cancels the
 * current state under a static lock and moves it to pastStates, so a re-registration stops the old
 * loop before the new one starts. Session errors in a response terminate the loop and are passed
 * to the application's error handler. Other exceptions make the loop wait for the connection to be
 * re-ensured.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using Drarorel.Core;
using Drarorel.Principal;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Serialization;
using Drarorel.Service;
using Drarorel.Runtime.Services;
using Drarorel.Context.Game;
using Drarorel.Framework.Core.Runtime.Events;
using Drarorel.Runtime;
using Drarorel.Threading;
using Drarorel.Net.Servers;
using Drarorel.Context;
using Drarorel.Utilities;

namespace Drarorel.Net
{
    public class Comet : IMultiWorkerItem
    {
        private static object syncRoot = new object();
        /// <summary>
        /// The active poll state. It is replaced by Register and set to null by Terminate, both
        /// under syncRoot. A worker thread keeps its own reference to the state it started with.
        /// </summary>
        private CometState state;
        private SyncTable<long, CometState> pastStates;
        /// <summary>
        /// Static, so every Comet instance reads the game context captured by the most recent
        /// Register.
        /// </summary>
        private static IGameContext game;
        private static TimeSpan timeout;
        /// <summary>
        /// Global pause switch. While it is set, every Comet loop polls it every 200 ms and sends
        /// no requests.
        /// </summary>
        private static bool suspend;

        public Comet()
        {
            this.pastStates = new SyncTable<long, CometState>();
        }

        /// <summary>
        /// Performs one poll round. It can return early without a request when the guard delay
        /// applies. The finally block runs after every path except the initial cancelled check.
        /// </summary>
        private void OnComet(CometState cometState)
        {
            if (cometState.cancelled)
            {
                return;
            }

            Stopwatch sw = Stopwatch.Start();
            ServiceError serviceError = null;
            ServiceEventResponse eventResponse = null;

            try
            {
                // Guard delay: the configured minimum gap minus the time since the last request.
                // For example, with a 1000 ms minimum and a request 300 ms ago, d = 700.
                int d = Drarorel.Diagnostics.Configuration.CommunicationSection.Instance.HttpCometGuardMinDelayMilis - (int)(DateTime.UtcNow - cometState.lastRequestTime).TotalMilliseconds;

                // Waits out the remaining gap only when the server is offline or the previous poll
                // brought no events. After a poll that returned events, the next request goes out
                // at once.
                if (d > 0)
                {
                    if (!cometState.server.IsOnline())
                    {
                        Thread.Sleep(d);
                        // Returning sends no request. ThreadHandler then calls OnComet again, and
                        // by then d is usually no longer positive.
                        return;
                    }
                    if (cometState.lastRequestEventsCount == 0)
                    {
                        Thread.Sleep(d);
                        return;
                    }
                }

                // The count is reset before the request, so a failed or empty response counts as
                // "no events" for the next guard check.
                cometState.lastRequestTime = DateTime.UtcNow;
                cometState.lastRequestEventsCount = 0;

                cometState.headers.CometID = cometState.cometID;
                cometState.headers.SessionID = game.SessionID;
                cometState.headers.RequestID = ApplicationManager.Main.NextRequestID;
                // Each request asks for events after the last one the consumer has already
                // received, so a new poll resumes where the previous one stopped.
                cometState.headers.LastReadEventID = InstanceProvider.Get<IEventConsumer>().GetLastReceivedEventID(cometState.server.cometEndpoint.TypeID);

                // Cancellation can happen on another thread at any moment. It is checked again
                // before and after the blocking request, so a terminated loop does not send or
                // deliver anything.
                if (cometState.cancelled)
                {
                    return;
                }

                CometServiceRequest request = new CometServiceRequest();

                Logger.WriteDebug("Comet.Start", ToLog(cometState, cometState.timeout), null, null, LogOutputFlags.Default, null);

                eventResponse = ServiceUtil.GetEventResponse(cometState.server.cometEndpoint, CustomTable.Empty, cometState.headers, request);

                if (cometState.cancelled)
                {
                    return;
                }

                if (eventResponse == null)
                {
                    Logger.WriteWarning("Comet.OnComet", "Empty ServiceEventResponse!!!", null, null, LogOutputFlags.Default, null);
                }
                else if (eventResponse.Error != null)
                {
                    serviceError = eventResponse.Error;
                    Logger.WriteWarning("Comet.OnComet", "Error in ServiceEventResponse: " + Serializer.ToString(eventResponse.Error, true), null, null, LogOutputFlags.Default, null);

                    // Only session failures stop the loop. Passing serverCommunicatorID cancels
                    // this state only if it is still the current state for that communicator.
                    if (eventResponse.Error.Type == ServiceErrorType.SessionBad
                        || eventResponse.Error.Type == ServiceErrorType.SessionRequired)
                    {
                        this.Terminate(eventResponse.Error.Type.ToString(), cometState.serverCommunicatorID);

                        ApplicationManager.Get<ApplicationFrameworkCore>().HandleServiceInvokerError(new NetErrorArgs("comet", eventResponse.Error));
                    }
                }
                else
                {
                    if (CollectionUtil.IsNotNullOrEmpty(eventResponse.Events))
                    {
                        // The received events are copied into a new collection before being handed
                        // to the consumer.
                        Collection<Event> events = new Collection<Event>();

                        foreach (Event received in eventResponse.Events)
                        {
                            events.Add(received);
                        }

                        // Records that events arrived, which lets the next round skip the guard
                        // delay.
                        cometState.lastRequestEventsCount = events.Count;

                        // A poll cancelled while its events were being read drops them instead of
                        // delivering them.
                        if (!cometState.cancelled)
                        {
                            InstanceProvider.Get<IEventConsumer>().IncomingEvent(events, cometState.server.cometEndpoint.TypeID);
                        }
                    }

                    // The latency reported by the server is stored in the shared communicator
                    // settings.
                    ContextContainer.CommunicatorSettings.Latency = eventResponse.Latency;
                }

            }
            catch (Exception ex)
            {
                if (!cometState.cancelled)
                {
                    Logger.WriteError(ex, "Comet.OnComet", ToLog(sw, cometState, eventResponse));
                    // Blocks this worker until the connection is re-ensured, so a failing endpoint
                    // is not polled in a tight loop. Exceptions from cancelled polls are ignored.
                    ContextContainer.CommunicatorSettings.WaitForNextEnsure(null);
                }
            }
            finally
            {
                this.OnCometFinished(serviceError);

                if (cometState.cancelled)
                {
                    Logger.WriteDebug("Comet.End CANCELLED ", ToLog(sw, cometState), null, null, LogOutputFlags.Default, null);
                }
                else
                {
                    Logger.WriteDebug("Comet.End", ToLog(sw, cometState), null, null, LogOutputFlags.Default, null);
                    // The duration is measured from the start of this round's request. On a
                    // guard-delay return it runs from the previous request's start instead.
                    cometState.lastRequestDuration = DateTime.UtcNow - cometState.lastRequestTime;
                }

            }
        }

        private void OnCometFinished(ServiceError serviceError)
        {
        }

        /// <summary>
        /// The request timeout is the comet timeout plus 5 s. For example, 30 s gives CometTimeout
        /// 30 and TimeoutMillis 35000. Any running state is terminated first.
        /// </summary>
        internal void Register(Drarorel.Net.Servers.Server gwServer, TimeSpan timeout, string cometID)
        {
            Logger.WriteDebug("Comet.Register", "Registering comet to endpoint " + gwServer.cometEndpoint.Uri, null, null, LogOutputFlags.Default, null);
            Comet.timeout = timeout;

            game = ContextContainer.GameContext;

            this.Terminate("RegisterNew");
            state = new CometState(
                new HeaderTable("application/octet-stream", 20000, true)
                {
                    RepeatIfFails = false,
                    SessionID = game.SessionID,
                    Version = ContextContainer.CommunicatorSettings.ProtocolVersion,
                    LastReadEventID = InstanceProvider.Get<IEventConsumer>().GetLastReceivedEventID(gwServer.cometEndpoint.TypeID),
                    ContentFormat = ContextContainer.CommunicatorSettings.ContentFormat,
                    CometTimeout = (int)timeout.TotalSeconds,
                    TimeoutMillis = (int)timeout.TotalMilliseconds + 5000
                },
                gwServer,
                game.UserIndex,
                game.SessionID,
                cometID,
                timeout);

            //lets the first comet go through without waiting
            state.lastRequestTime = DateTime.UtcNow.AddMilliseconds(-Drarorel.Diagnostics.Configuration.CommunicationSection.Instance.HttpCometGuardMinDelayMilis);
            
            // Starts ThreadHandler on a worker. That handler captures the state assigned just
            // above.
            ThreadMultiworkerEmulator.Spawn(this);
        }

        /// <summary>
        /// With the default -1, any current state is cancelled. Otherwise only a state whose
        /// serverCommunicatorID matches is cancelled. The Destroy call runs in both cases, even
        /// when nothing matched.
        /// </summary>
        internal void Terminate(string reason, long communicatorID = -1)
        {
            lock (Comet.syncRoot)
            {
                if (state != null)
                {
                    if (communicatorID == -1 || state.serverCommunicatorID == communicatorID)
                    {
                        // Setting this volatile flag under the lock is how the worker thread
                        // learns to stop. It reads the flag without locking.
                        state.cancelled = true;
                        Logger.WriteDebug("Comet.Terminate",
                            "Terminating " +
                            "COMET_ID: " + state.cometID + "; COMET_STATE_ID: " + state.id + "; COMET_COMMUNICATOR_ID: " + state.server.cometEndpoint.CommunicatorID + Environment.NewLine +
                            "Endpoint: " + state.server.cometEndpoint.Uri + Environment.NewLine +
                            "REASON: " + reason, null, null, LogOutputFlags.Default, null);

                        // The cancelled state is moved aside, keyed by its communicator ID, and no
                        // longer drives the loop.
                        pastStates.Add(state.serverCommunicatorID, state);
                        state = null;
                    } 
                }

                ThreadMultiworkerEmulator.Destroy(this);
            }
        }

        internal static void Suspend()
        {
            suspend = true;
        }

        internal static void Resume()
        {
            suspend = false;
        }

        private static string ToLog(Stopwatch sw, CometState cometState)
        {
            return
                "DURATION: " + DateTimeUtil.ToString(sw.ToDuration()) + Environment.NewLine +
                "URL: " + cometState.server.cometEndpoint.Uri + Environment.NewLine +
                "SESSION_ID: " + game.SessionID + Environment.NewLine +
                "LREID: " + InstanceProvider.Get<IEventConsumer>().GetLastReceivedEventID(cometState.server.cometEndpoint.TypeID) + Environment.NewLine +
                "COMET_ID: " + cometState.cometID + "; COMET_STATE_ID: " + cometState.id + "; COMET_COMMUNICATOR_ID: " + cometState.server.cometEndpoint.CommunicatorID
                ;
        }

        /// <summary>
        /// Same as the two-argument overload, plus the response text when a response exists.
        /// </summary>
        private static string ToLog(Stopwatch sw, CometState cometState, ServiceEventResponse serviceResponse)
        {
            return
                "DURATION: " + DateTimeUtil.ToString(sw.ToDuration()) + Environment.NewLine +
                "URL: " + cometState.server.cometEndpoint.Uri + Environment.NewLine +
                "SESSION_ID: " + game.SessionID + Environment.NewLine +
                "LREID: " + InstanceProvider.Get<IEventConsumer>().GetLastReceivedEventID(cometState.server.cometEndpoint.TypeID) + Environment.NewLine +
                "COMET_ID: " + cometState.cometID + "; COMET_STATE_ID: " + cometState.id + "; COMET_COMMUNICATOR_ID: " + cometState.server.cometEndpoint.CommunicatorID +
                (serviceResponse == null ? string.Empty : Environment.NewLine + "DATA:" + Environment.NewLine + serviceResponse.ToString())
                ;
        }

        private static string ToLog(CometState cometState, TimeSpan interval)
        {
            return
                "URL: " + cometState.server.cometEndpoint.Uri + Environment.NewLine +
                "INTERVAL: " + DateTimeUtil.ToString(cometState.timeout, true) + Environment.NewLine +
                "SESSION_ID: " + game.SessionID + Environment.NewLine +
                "LREID: " + InstanceProvider.Get<IEventConsumer>().GetLastReceivedEventID(cometState.server.cometEndpoint.TypeID) + Environment.NewLine +
                "COMET_ID: " + cometState.cometID + "; COMET_STATE_ID: " + cometState.id + "; COMET_COMMUNICATOR_ID: " + cometState.server.cometEndpoint.CommunicatorID
                ;
        }

        /// <summary>
        /// Per-registration data. A new instance is created on each Register, so cancelling one
        /// leaves the next unaffected.
        /// </summary>
        private class CometState
        {
            /// <summary>
            /// Shared counter for the id field, incremented atomically so each state gets a
            /// distinct id in the log lines.
            /// </summary>
            protected static int idCtr = 0;

            internal int id;
            /// <summary>
            /// Volatile because Terminate writes it under a lock while the worker thread reads it
            /// without one.
            /// </summary>
            internal volatile bool cancelled;
            internal HeaderTable headers;
            internal Drarorel.Net.Servers.Server server;
            internal long serverCommunicatorID;
            internal long userID;
            internal string sessionID;
            internal TimeSpan timeout;
            internal string cometID;

            internal DateTime lastRequestTime; //comet guard
            internal TimeSpan lastRequestDuration;
            internal int lastRequestEventsCount;

            private List<WaitFirstResult> toNotify = new List<WaitFirstResult>();
            
            public CometState(HeaderTable headers, Drarorel.Net.Servers.Server server, long user, string sessionID, string cometID, TimeSpan timeout)
            {
                this.id = InterlockedUtil.Increment(ref idCtr);
                this.headers = headers;
                this.server = server;
                this.SetCommunicatorID();
                this.userID = user;
                this.sessionID = sessionID;
                this.cometID = cometID;
                this.timeout = timeout;
            }

            internal void SetCommunicatorID()
            {
                // -1 when the server has no comet endpoint. Terminate also uses -1 to mean "match
                // any state".
                this.serverCommunicatorID = this.server.cometEndpoint == null ? -1 : this.server.cometEndpoint.CommunicatorID;
            }
        }

        private class WaitFirstResult
        {
            internal ManualResetEvent mre;
            internal ServiceError serviceError;

            public WaitFirstResult()
            {
                this.mre = new ManualResetEvent(false);
            }
        }

        #region IMultiWorkerItem Members

        /// <summary>
        /// Runs until the state captured at start is cancelled. A re-registration does not move
        /// this loop onto the new state.
        /// </summary>
        public void ThreadHandler()
        {
            CometState current = this.state;
            try
            {
                // The loop ends when Terminate cancels the state this thread started with.
                while (current != null && !current.cancelled)
                {
                    if (suspend)
                    {
                        Thread.Sleep(200); //idle polling
                        continue;
                    }

                    OnComet(current);
                }
            }
            finally
            {
                lock (Comet.syncRoot)
                {
                    // Destroy is skipped when Register has already installed a newer state for
                    // this same Comet, so the newly spawned loop is not torn down by the old one.
                    if (this.state == null || this.state == current)
                    {
                        ThreadMultiworkerEmulator.Destroy(this);
                    }
                }
            }
        }

        public bool Stopped { get; set; }

        #endregion
    }
}
