/*
 * Creates and disposes communicators for servers or URLs, and runs a 500 ms looping job that
 * raises timeouts on communicators whose actions overrun. OnBeginAction registers a communicator
 * with an expiry time, OnEndAction removes it, and the monitor job takes expired entries out of
 * the list and calls RaiseTimeout on them. Creation and disposal by server are reported to
 * ConnectionMonitor. Creation by URL is only logged. The monitored list is guarded by locking the
 * list itself.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using Drarorel.Core;
using Drarorel.Diagnostics;
using Drarorel.Collections;
using Drarorel.Principal;
using Drarorel.Context;
using Drarorel.Net;
using Drarorel.Runtime.Services;
using Drarorel.Utilities;
using Drarorel.Runtime;
using Drarorel.Framework.Core.Communication;
using Drarorel.Framework.Net;
using Drarorel.Threading;

namespace Drarorel.Net.Http
{
    public class ConnectionManager
    {
        private static object syncRoot = new object();
        /// <summary>
        /// Not read or written in the code here. Communicators are obtained from
        /// ICommunicatorProvider, not from these stacks.
        /// </summary>
        private static SyncTable<string, ConcurrentStack<ICommunicator>> connections = new SyncTable<string,ConcurrentStack<ICommunicator>>();
        private static List<MonitoredClient> monitoredClients = new List<MonitoredClient>();

        static ConnectionManager()
        {
            // The static constructor starts the monitor loop once, the first time
            // ConnectionManager is touched.
            JobFactory.Create("connectionsMonitor", DateTimeUtil.TS_MILLISECONDS_500, OnConnectionsMonitor, JobFlags.Empty | JobFlags.Loop | JobFlags.ParentOwned);
        }

        public static bool IsHttp(string url)
        {
            return StringUtil.StartsWith(url, "http");
        }

        public static bool IsHttps(string url)
        {
            // "https" URLs also start with "http", so IsHttp is true for them as well.
            return StringUtil.StartsWith(url, "https");
        }

        /// <summary>
        /// Finds expired entries under the lock, then raises timeouts outside it, so timeout
        /// handlers never run while OnBeginAction and OnEndAction callers are waiting. For example,
        /// an action begun at t with 3000 ms expires at t+3000 ms and is raised at the first tick
        /// after that, up to about 500 ms later.
        /// </summary>
        private static void OnConnectionsMonitor(object o)
        {
            DateTime now = DateTime.UtcNow;
            List<MonitoredClient> toTerminate = null;

            lock (monitoredClients)
            {//monitoredClients is being looped and if any client makes a request that will add another to monitor
                // Iterates backwards so RemoveAt does not shift entries that are still to be
                // checked.
                for (int i = monitoredClients.Count - 1; i > -1; i--)
                {
                    if (now > monitoredClients[i].expireTime)
                    {
                        if (toTerminate == null)
                        {
                            toTerminate = new List<MonitoredClient>();
                        }
                        toTerminate.Add(monitoredClients[i]);
                        monitoredClients.RemoveAt(i);
                    }
                }
            }

            if (toTerminate != null)
            {
                for (int i = 0; i < toTerminate.Count; i++)
                {
                    if (toTerminate[i].client != null)
                    {
                        ConnectionMonitor.OnCommunicatorTimeout(toTerminate[i].client, toTerminate[i].timeoutMilis);
                        toTerminate[i].client.RaiseTimeout(toTerminate[i].timeoutMilis);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null on a null server or when the provider throws. The finally block reports the
        /// creation to ConnectionMonitor in every case except a null server, including when the
        /// communicator is null.
        /// </summary>
        public static ICommunicator Pop(IServer server)
        {
            if (server == null)
            {
                return null;
            }

            ICommunicator loCommunicator = null;

            try
            {
                loCommunicator = InstanceProvider.Get<ICommunicatorProvider>().GetForServer(server);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex, "ConnectionManager.Pop", "Error popping connection to server " + server);
            }
            finally
            {
                Logger.WriteDebug("ConnectionManager.Pop", "Created communicator with ID " + (loCommunicator == null ? "none" : loCommunicator.ID.ToString()));
                ConnectionMonitor.OnCommunicatorCreated(server, loCommunicator);
            }

            return loCommunicator;
        }

        public static ICommunicator Pop(string url)
        {
            if (url.IsNullOrEmpty())
            {
                return null;
            }

            ICommunicator loCommunicator = null;

            try
            {
                loCommunicator = InstanceProvider.Get<Drarorel.Framework.Core.Communication.ICommunicatorProvider>().GetForUrl(url);
                // Init runs inside the try, so a bad URL or init failure is logged instead of
                // thrown.
                loCommunicator.Init(new Uri(url), 0, null);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex, "ConnectionManager.Pop", "Error popping connection to url " + url);
            }
            finally
            {
                Logger.WriteDebug("ConnectionManager.Pop", "Created communicator to url " + url + " with ID " + (loCommunicator == null ? "none" : loCommunicator.ID.ToString()));
            }

            return loCommunicator;
        }

        /// <summary>
        /// Disposes first, then marks the matching ConnectionMonitor entry destroyed and raises
        /// CommunicatorDestroyed.
        /// </summary>
        internal static void Push(IServer server, ICommunicator client)
        {
            if (client == null)
            {
                return;
            }

            client.Dispose();

            ConnectionMonitor.OnCommunicatorDestroyed(server, client);
        }

        /// <summary>
        /// When timeouts are disabled in configuration, nothing is tracked, and the matching
        /// OnEndAction finds nothing to remove.
        /// </summary>
        public static void OnBeginAction(ICommunicator communicator, int timeoutMilis)
        {
            if (!Drarorel.Diagnostics.Configuration.CommunicationSection.Instance.TimeoutEnabled)
            {
                return;
            }

            lock (monitoredClients)
            {
                monitoredClients.Add(new MonitoredClient(communicator, DateTime.UtcNow, timeoutMilis));
            }
        }

        public static void OnEndAction(ICommunicator communicator)
        {
            OnEndAction(communicator.ID);
        }

        /// <summary>
        /// Removes only the first entry with this ID. If the entry already timed out and was
        /// removed, the call does nothing.
        /// </summary>
        public static void OnEndAction(long requestClientID)
        {
            lock (monitoredClients)
            {
                for (int i = 0; i < monitoredClients.Count; i++)
                {
                    if (monitoredClients[i].client.ID == requestClientID)
                    {
                        monitoredClients.RemoveAt(i);
                        return;
                    }
                }
            }
        }

        private class MonitoredClient
        {
            internal ICommunicator client;
            internal DateTime startTime;
            internal DateTime expireTime;
            internal int timeoutMilis;

            public MonitoredClient(ICommunicator client, DateTime startTime, int timeoutMilis)
            {
                this.client = client;
                this.startTime = startTime;
                this.timeoutMilis = timeoutMilis;
                // The expiry is fixed at construction. For example, a start at t with 5000 ms
                // gives t+5000 ms.
                this.expireTime = this.startTime.AddMilliseconds(timeoutMilis);
            }
        }
    }
}
