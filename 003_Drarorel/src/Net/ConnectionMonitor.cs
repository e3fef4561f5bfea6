/*
 * Tracks the communicators created for each endpoint and the times of the latest requests, all in
 * static state shared across the process. OnCommunicatorCreated files a new ServerConnection under
 * the endpoint's ID. OnCommunicatorDestroyed marks the matching entry as destroyed but leaves it
 * in the list. Both methods notify subscribers asynchronously through BeginInvoke on each handler.
 * OnRequest stamps the UTC time of the last event or service request, and the two TimeSince
 * properties turn those stamps into elapsed spans.
 */
using System.Collections.Generic;

namespace Drarorel.Net
{
    using Drarorel.Framework.Net;
    using Drarorel.Net.Servers.Endpoint;
    using Drarorel.Runtime.Services;
    using Drarorel.Collections;
    using Drarorel.Utilities;
    using System;
    using Drarorel.Utilities.Extensions;

    public class ConnectionMonitor
    {
        #region inner classes
        /// <summary>
        /// Pairs an endpoint with one communicator; after destruction the entry stays in its
        /// endpoint's list and only destroyed changes to true.
        /// </summary>
        public class ServerConnection
        {
            public GwEndpoint gwEndpoint;
            public ICommunicator client;

            public bool destroyed = false;

            public ServerConnection(GwEndpoint gwEndpoint, ICommunicator client)
            {
                this.gwEndpoint = gwEndpoint;
                this.client = client;
            }
            
            public void SetDestroyed()
            {
                destroyed = true;
            }
        }
        #endregion inner classes

        #region fields
        /// <summary>
        /// Keyed by endpoint ID; each list holds every connection created for that endpoint, in
        /// creation order, including destroyed ones.
        /// </summary>
        private static SyncTable<int, List<ServerConnection>> communicators = new SyncTable<int, List<ServerConnection>>();

        private static DateTime lastCometRequest;
        private static DateTime lastServiceRequest;
        #endregion fields

        #region events
        public static event Action<ServerConnection> CommunicatorCreated;
        public static event Action<ServerConnection> CommunicatorDestroyed;
        #endregion events


        #region properties
        public static TimeSpan TimeSinceLastRequest
        {
            get
            {
                // A value still at DateTime.MinValue means no service request has been seen yet,
                // so zero is returned instead of the span since year one.
                return (lastServiceRequest.Equals(DateTime.MinValue)) ? TimeSpan.Zero : DateTimeUtil.SubtractNow(lastServiceRequest);
            }
        }

        public static TimeSpan TimeSinceLastComet
        {
            get { return (lastCometRequest.Equals(DateTime.MinValue)) ? TimeSpan.Zero : DateTimeUtil.SubtractNow(lastCometRequest); }
        }
        #endregion properties

        public static void OnCommunicatorCreated(GwEndpoint server, ICommunicator client)
        {
            List<ServerConnection> endpointClients;
            // The first communicator for an endpoint creates that endpoint's list, and later ones
            // append to it.
            if (!communicators.TryGetValue(server.ID, out endpointClients))
                communicators.Add(server.ID, endpointClients = new List<ServerConnection>());

            ServerConnection thisConnection;
            endpointClients.Add(thisConnection = new ServerConnection(server, client));
                      
            // Each subscriber is started separately through BeginInvoke, so the handlers run
            // asynchronously and this method returns without waiting for them.
            if (CommunicatorCreated != null) foreach (Action<ServerConnection> handler in CommunicatorCreated.GetInvocationList()) handler.BeginInvoke(thisConnection, null, null);
        }

        public static void OnCommunicatorDestroyed(GwEndpoint server, ICommunicator client)
        {
            ServerConnection destroyedConnection = null;
            
            // Searches linearly by communicator ID; setting i to Count ends the loop at the first
            // match, so only one entry is marked.
            for(int i=0; i<communicators[server.ID].Count; i++)
            {
                if(communicators[server.ID][i].client.ID == client.ID)
                {
                    destroyedConnection = communicators[server.ID][i];
                    communicators[server.ID][i].SetDestroyed();
                    i = communicators[server.ID].Count;
                }
            }

            // If no entry matched, each handler receives null.
            if (CommunicatorDestroyed != null) foreach (Action<ServerConnection> handler in CommunicatorDestroyed.GetInvocationList()) handler.BeginInvoke(destroyedConnection, null, null);
        }

        public static void OnCommunicatorTimeout(ICommunicator client, int timeoutMilis)
        {
        }

        public static void OnRequest(IServer server, HeaderTable headers)
        {
            // Requests are sorted by substring: a URI containing "event", such as
            // ".../event/poll", updates lastCometRequest, and any other URI, such as
            // ".../service", updates lastServiceRequest.
            if(server.Uri.Contains("event"))
                lastCometRequest = DateTime.UtcNow;
            else lastServiceRequest = DateTime.UtcNow;
        }
    }
}
