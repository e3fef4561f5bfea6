/*
 * Acts as an application-aware context for the Drarorel context system. Every callback is empty,
 * so it does nothing on a timer tick, on application start, stop or status change, or on a
 * connection status change.
 */
using Drarorel;
using Drarorel.Context;
using Drarorel.Net;
using System;
using Drarorel.Multiplayer.Maths;
using ApplicationStatus = Drarorel.Runtime.ApplicationStatus;

namespace Assets.Scripts.Pool.Service.DrarorelPlatform.Room
{
    public class PlatformAppAwareContext : IContext, IApplicationAwareContext
    {
        public PlatformAppAwareContext()
        {
        }

        public string Name
        {
            get { throw new NotImplementedException(); }
        }

        public bool TimerEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// The value is in milliseconds, so 5000 asks for a tick every 5 seconds, and OnTimer does
        /// nothing on each tick.
        /// </summary>
        public int TimerIntervalMilis
        {
            get { return 5000; }
        }

        public void OnTimer()
        {
        }

        public void OnApplicationStart()
        {
        }

        public void OnApplicationStop()
        {
        }

        public void OnApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus)
        {

        }


        public void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus)
        {
        }


    }
}
