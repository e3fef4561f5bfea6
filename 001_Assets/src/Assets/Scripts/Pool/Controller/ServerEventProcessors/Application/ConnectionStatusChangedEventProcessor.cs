/*
 * Reacts to connection status changes. On a loss it records the time, tells the sync controller
 * unless a sync is running, and logs analytics. On reconnect it measures how long the connection
 * was down, logs that, and passes the duration to the sync controller.
 */
using System;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Events.Platform;
using Drarorel.Net;
using Assets.Scripts.Common.Events;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Application
{
    class ConnectionStatusChangedEventProcessor : SingleEventProcessor<ConnectionStatusChangedServerEvent>
    {
        private SyncController syncController;
        /// <summary>
        /// Time of the latest loss; null before any loss and after a reconnect.
        /// </summary>
        DateTime? lastConnectionLost;

        public ConnectionStatusChangedEventProcessor(SyncController syncController)
        {
            this.syncController = syncController;
        }

        public override void ProcessEvent(ConnectionStatusChangedServerEvent e)
        {
            if (e.NewStatus != ConnectionStatus.Connected)
            {
                // Repeated loss events overwrite this, so the outage is measured from the last
                // one.
                lastConnectionLost = DateTime.Now;

			    if (!syncController.IsSyncInProgress)
                {
                    syncController.OnLostConnection();
                }

				PoolAnalytics.LogGameAction("no-network", 
				                            "connectivity",
				                            null, null, 0, 0);
                return;
            }

            // Stays zero when no loss was recorded. Example: a loss, then Connected five seconds
            // later, gives 5000 milliseconds.
            TimeSpan suspendDuration = new TimeSpan();
            if (lastConnectionLost != null)
            {
                suspendDuration += (DateTime.Now - lastConnectionLost.Value);
                lastConnectionLost = null;
            }

			PoolAnalytics.LogGameAction("establishing-connection", 
			                            "connectivity",
			                            null, null, (long) suspendDuration.TotalMilliseconds, 0);
            syncController.OnResumeFinished(suspendDuration);
        }

        /// <summary>
        /// Equal to the Critical value of ProcessorPriority.
        /// </summary>
        public override int Priority()
        {
            return 100;
        }
    }
}
