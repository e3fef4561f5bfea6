/*
 * Builds a communicator for each gateway endpoint and tracks how long each request has been
 * running, so stalled requests can be timed out. Pop chooses an HTTP or TCP communicator from the
 * endpoint's URI, initializes it and reports its creation. Push disposes a communicator and
 * reports its destruction. Requests wrap their work in OnBeginAction and OnEndAction, which add
 * and remove entries in a shared list that is always locked before use. A job registered by the
 * static constructor scans that list on the DateTimeUtil.TS_MILLISECONDS_500 period and raises a
 * timeout for every entry past its deadline, so an OnBeginAction with no matching OnEndAction ends
 * up raising a timeout.
 */
#region Using Directives
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Framework.Net;
using Drarorel.Net.Servers.Endpoint;
using Drarorel.Threading;
using Drarorel.Net.Servers;
using Drarorel.Net.Sockets.Protocols.Tcp;
using Drarorel.Runtime;
using Drarorel.Utilities;

#endregion

namespace Drarorel.Net.Http
{
    /// <summary>
    /// Creates communicators for server endpoints, disposes them when they are released and watches running actions for timeouts.
    /// </summary>
    class ConnectionManager
    {

        #region Members
        /// <summary>
        /// One pending action: the communicator running it and its deadline. The deadline is fixed
        /// when the object is built, as startTime plus timeoutMilis; for example, a start at time t
        /// with 2000 ms expires at t + 2 s.
        /// </summary>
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

                this.expireTime = this.startTime.AddMilliseconds(timeoutMilis);
            }
        }
        #endregion Members



        #region Fields
        private static object syncRoot = new object();

        private static SyncTable<string, ConcurrentStack<ICommunicator>> connections = new SyncTable<string, ConcurrentStack<ICommunicator>>();
        #endregion Fields

        #region Constructors
        /// <summary>
        /// The monitor job, OnBeginAction and OnEndAction all use this list, and each one locks the
        /// list object itself before touching it.
        /// </summary>
        private static List<MonitoredClient> monitoredClients = new List<MonitoredClient>();

        public ConnectionManager()
        {
        }
        /// <summary>
        /// Runs once, before the class is first used, so the monitor job is registered as soon as
        /// any member is touched.
        /// </summary>
        static ConnectionManager()
        {
            JobFactory.Create("connectionsMonitor", OnConnectionsMonitor, DateTimeUtil.TS_MILLISECONDS_500);
        }


        /// <summary>
        /// Collects expired entries while holding the lock and raises their timeouts only after
        /// releasing it, so the timeout handlers never run while holding the list lock.
        /// </summary>
        private static void OnConnectionsMonitor(object o)
        {
            DateTime now = DateTime.UtcNow;
            List<MonitoredClient> timeoutedClients = null;

            //removed expired clients off the monitor list
            lock (monitoredClients) {
                // Walks the list backwards so that RemoveAt does not shift entries that have not
                // been checked yet.
                for (int i = monitoredClients.Count - 1; i > -1; i--) {
                    // Uses a strict comparison, so an entry whose deadline equals now waits for
                    // the next run.
                    if (now > monitoredClients[i].expireTime) {
                        if (timeoutedClients == null) {
                            timeoutedClients = new List<MonitoredClient>();
                        }
                        timeoutedClients.Add(monitoredClients[i]);
                        monitoredClients.RemoveAt(i);
                    }
                }
            }

            if (timeoutedClients != null) {
                for (int i = 0; i < timeoutedClients.Count; i++) {
                    if (timeoutedClients[i].client != null) {

                        //raise timeout events from connection monitor
                        ConnectionMonitor.OnCommunicatorTimeout(timeoutedClients[i].client, timeoutedClients[i].timeoutMilis);

                        // The monitor is told first, then the communicator itself receives the
                        // same timeout value.
                        timeoutedClients[i].client.RaiseTimeout(timeoutedClients[i].timeoutMilis);
                    }
                }
            }
        }
        #endregion Constructors

        #region Public - Methods

        #region Internal - Methods
        /// <summary>
        /// Creates a new communicator on every call. HTTP URIs, as judged by Server.IsHttp, get an
        /// IHttpCommunicator and all others get an ITcpCommunicator. An exception from Init is
        /// logged, not rethrown, and the communicator is returned anyway.
        /// </summary>
        internal static ICommunicator Pop(GwEndpoint server)
        {
            if (server == null) return null;
            ICommunicator client = null;

            try
            {
                if(Server.IsHttp(server.Uri))
                {
                    client = InstanceProvider.Get<IHttpCommunicator>();
                } else
                {
                    client = InstanceProvider.Get<ITcpCommunicator>();
                }
                    
                  
                client.Init(new Uri(server.Uri), server.TypeID, server.connectionStateChangedHandler);
            }
            catch (Exception e)
            {
                Logger.WriteError(e, "ConnectionManager.Pop", "Error popping connection to server " + server);
            }
            finally
            {

                Logger.WriteDebug("ConnectionManager.Pop", "Created communicator with ID " + client.ID);
                ConnectionMonitor.OnCommunicatorCreated(server, client);

            }
            return client;
        }

        /// <summary>
        /// Disposes the communicator instead of keeping it for reuse. A null client returns early
        /// and produces no destroyed notification.
        /// </summary>
        internal static void Push(GwEndpoint server, ICommunicator client)
        {
           if (client == null) return;

            client.Dispose();

            ConnectionMonitor.OnCommunicatorDestroyed(server, client);
        }




        /// <summary>
        /// Does nothing when timeouts are disabled in configuration, so the monitor never sees this
        /// action and never raises a timeout for it.
        /// </summary>
        internal static void OnBeginAction(ICommunicator communicator, int timeoutMilis)
        {
            if (Drarorel.Diagnostics.Configuration.CommunicationSection.Instance.TimeoutEnabled == false) {
                return;
            }

            lock (monitoredClients) {
                monitoredClients.Add(new MonitoredClient(communicator, DateTime.UtcNow, timeoutMilis));
            }
        }
        internal static void OnEndAction(ICommunicator communicator)
        {
            OnEndAction(communicator.ID);
        }
        /// <summary>
        /// Removes only the first entry with this ID and then stops. An ID that is not in the list,
        /// because it already expired or was never added, is ignored.
        /// </summary>
        internal static void OnEndAction(long requestClientID)
        {
            lock (monitoredClients) {
                for (int i = 0; i < monitoredClients.Count; i++) {
                    if (monitoredClients[i].client.ID == requestClientID) {
                        monitoredClients.RemoveAt(i);
                        return;
                    }
                }
            }
        }
        #endregion Internal - Methods

        #endregion Public - Methods
    }
}
