/*
 * Keeps static, process-wide records of network activity: ping times per URL, every communicator
 * created per server ID, and the timestamps of the last comet and service requests. Creation and
 * destruction of communicators are recorded here and rebroadcast through static events, with each
 * handler call queued on a thread-pool task so the caller is not blocked. Destroyed communicators
 * stay in the per-server lists and are only flagged. Callers read averages and elapsed times for
 * diagnostics.
 */
using System;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using Drarorel.Runtime.Services;
using Drarorel.Context;
using Drarorel.Core;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Utilities;
using Drarorel.Net;
using Drarorel.Principal;
using Drarorel.Framework.Net;

namespace Drarorel.Net
{
    public class ConnectionMonitor
    {
        public static event Action<ServerConnection> CommunicatorCreated;
        public static event Action<ServerConnection> CommunicatorDestroyed;

        static SyncTable<string, List<int>> pingTimes;
        static SyncTable<int, List<ServerConnection>> communicators;
        static DateTime lastCometRequest, lastServiceRequest;

        static ConnectionMonitor()
        {
            communicators = new SyncTable<int, List<ServerConnection>>();
            pingTimes = new SyncTable<string, List<int>>();
        }

        public static void AddPingTime(string url, int time)
        {
            if (url.IsNullOrEmpty())
            {
                return;
            }

            List<int> list;

            // The list is created on the first sample for a URL, so every stored list holds at
            // least one value.
            if (!pingTimes.TryGetValue(url, out list))
            {
                pingTimes.Add(url, list = new List<int>());
            }

            list.Add(time);
        }

        public static string GetPingTimeStats()
        {
            if (pingTimes.IsNullOrEmpty())
            {
                return string.Empty;
            }

            string result = string.Empty;
            double av = 0;

            foreach (var keyVal in pingTimes)
            {
                av = 0;

                for (int i = 0; i < keyVal.Value.Count; i++)
                {
                    av += keyVal.Value[i];
                }

                av /= keyVal.Value.Count;

                // Each entry is prefixed with " ;" and gives the mean to one decimal place. For
                // example, samples 120 and 135 under url give " ;url:127.5".
                result += " ;" + keyVal.Key + ":" + av.ToString("###0.0");
            }

            return result;
        }

        public static TimeSpan TimeSinceLastRequest
        {
            get
            {
                var mn = DateTime.MinValue;

                // The field still holds its default DateTime.MinValue until OnRequest runs, so
                // "never" is reported as zero, not as a huge span.
                if (mn.Equals(lastServiceRequest))//obviously no request
                {
                    return TimeSpan.Zero;
                }

                return lastServiceRequest.SubtractNow();
            }
        }

        public static TimeSpan TimeSinceLastComet
        {
            get
            {
                var mn = DateTime.MinValue;

                if (mn.Equals(lastCometRequest))//obviously no request
                {
                    return TimeSpan.Zero;
                }
                return lastCometRequest.SubtractNow();
            }
        }

        public class ServerConnection
        {
            public IServer gwEndpoint;
            public ICommunicator client;
            public bool destroyed;

            public ServerConnection(IServer gwEndpoint, ICommunicator client)
            {
                this.gwEndpoint = gwEndpoint;
                this.client = client;
            }

            public void SetDestroyed()
            {
                this.destroyed = true;
            }
        }

        /// <summary>
        /// Registers the connection under the server's ID, even when client is null, and queues the
        /// handler call on a task. The handler delegate is copied first, so an unsubscribe after
        /// the null check cannot make the call fail.
        /// </summary>
        public static void OnCommunicatorCreated(IServer server, ICommunicator client)
        {
            List<ServerConnection> list;

            if (!communicators.TryGetValue(server.ID, out list))
            {
                communicators.Add(server.ID, list = new List<ServerConnection>());
            }

            var sc = new ServerConnection(server, client);

            list.Add(sc);

            if (ConnectionMonitor.CommunicatorCreated != null)
            {
                { var h = ConnectionMonitor.CommunicatorCreated; var a = sc; System.Threading.Tasks.Task.Run(() => h(a)); }
            }
        }

        public static void OnCommunicatorDestroyed(IServer server, ICommunicator client)
        {
            ConnectionMonitor.ServerConnection serverCon = null;

            // Scans for the first entry whose client ID matches, flags it destroyed and ends the
            // loop by pushing i to Count. The entry stays in the list.
            for(int i = 0; i < communicators[server.ID].Count; i++)
            {
                // A failed creation is registered with a null client, which matches no client.
                if(communicators[server.ID][i].client != null && communicators[server.ID][i].client.ID == client.ID)
                {
                    serverCon = communicators[server.ID][i];
                    communicators[server.ID][i].SetDestroyed();
                    i = communicators[server.ID].Count;
                }
            }

            // If nothing matched, the handlers receive null.
            if (ConnectionMonitor.CommunicatorDestroyed != null)
            {
                { var h = ConnectionMonitor.CommunicatorDestroyed; var a = serverCon; System.Threading.Tasks.Task.Run(() => h(a)); }
            }
        }

        public static void OnCommunicatorTimeout(ICommunicator client, int timeoutMilis)
        {
        }

        public static void OnRequest(IServer server, HeaderTable headers)
        {
            // Requests are sorted by a substring of the URI. Any URI containing "event" counts as
            // a comet request, and all others count as service requests.
            if(server.Uri.Contains("event"))
            {
                lastCometRequest = DateTime.UtcNow;
            }
            else
            {
                lastServiceRequest = DateTime.UtcNow;
            }
        }
    }

}
