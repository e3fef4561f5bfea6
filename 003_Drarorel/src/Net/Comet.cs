/*
 * Keeps one long-poll loop running against a server's comet endpoint and hands received events to
 * the event consumer. Register stores the timeout and game context in static fields, terminates
 * any previous poll, builds headers and a fresh CometState, and passes the instance to
 * ThreadMultiworkerEmulator.Spawn. ThreadHandler then calls OnComet until that state is cancelled.
 * Each OnComet call enforces a minimum gap between requests, refreshes the headers, sends the
 * request and handles errors or events. Terminate cancels the state under a lock, and the
 * cancelled flag is checked between steps so that a terminated poll delivers no events.
 */
#region Usings

using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Collections;
using Drarorel.Principal;
using Drarorel.Runtime;
using Drarorel.Runtime.Events;
using Drarorel.Runtime.Services;
using Drarorel.Service;
using Drarorel.Utilities;
using System;
using System.Collections.Generic;
using System.Threading;
using Drarorel.Diagnostics;
using Drarorel.Diagnostics.Configuration;
using Drarorel.Net.Servers;

#endregion Usings

namespace Drarorel.Net
{
  public class Comet : Threading.IMultiWorkerItem
  {
    /// <summary>
    /// A new instance is made on every Register, so a worker still holding an old state sees it
    /// cancelled without affecting the new one.
    /// </summary>
    private class CometState
    {
      #region Variables

      /// <summary>
      /// Shared by all states and incremented atomically, so each state gets a distinct id that
      /// ties together the log lines of one poll.
      /// </summary>
      protected static int idCtr;//the counter for state ids;used to identify comet log operations

      internal int id;
      /// <summary>
      /// Volatile because Terminate sets it on another thread while the worker reads it.
      /// </summary>
      internal volatile bool cancelled;

      internal HeaderTable headers;
      internal Server server;
      internal long userID;
      internal string sessionID;

      internal TimeSpan timeout;
      internal string cometID;
      internal DateTime lastRequestTime;
      internal TimeSpan lastRequestDuration;
      internal int lastRequestEventsCount;

      #endregion Variables

      public CometState(HeaderTable headers, Server server, long user, string sessionID, string cometID, TimeSpan timeout)
      {

        this.id = InterlockedUtil.Increment(ref idCtr);

        this.headers = headers;
        this.server = server;
        this.userID = user;
        this.sessionID = sessionID;

        this.cometID = cometID;
        this.timeout = timeout;
      }
    }
    #region Variables

    /// <summary>
    /// Static, so Terminate calls on any Comet instance are serialized against each other.
    /// </summary>
    static object syncRoot = new object();

    CometState state;

    /// <summary>
    /// Set by Register and read by OnComet and the log helpers for the current session id.
    /// </summary>
    static IGameContext game;
    static TimeSpan timeout;

    #endregion Variables

    #region Constructors and Destructor

    public Comet()
    {
    }

    #endregion Constructors and Destructor

    #region Methods

    private void OnComet(CometState cometState)
    {

      if (cometState.cancelled)
      {
        return;
      }

      Stopwatch sw = Stopwatch.Start();

      try
      {
        //adjust polling interval
        int minInterval = CommunicationSection.Instance.HttpCometGuardMinDelayMilis;
        //GUARD AGAINST MASSIVE HTTP POSTS
        int nextDelay = minInterval - (int)(DateTime.UtcNow - cometState.lastRequestTime).TotalMilliseconds;

        // The wait applies only when the server is offline or the previous poll returned no
        // events; a poll that delivered events is followed at once, and returning after the sleep
        // lets ThreadHandler check cancellation before the next attempt.
        if (nextDelay > 0)
        {
          if (!cometState.server.IsOnline())
          {
            Thread.Sleep(nextDelay);
            return;
          }
          if (cometState.lastRequestEventsCount == 0)
          {
            Thread.Sleep(nextDelay);
            return;
          }
        }

        cometState.lastRequestTime = DateTime.UtcNow;
        // The count is reset before the request, so a failed or empty response makes the next call
        // wait out the guard delay.
        cometState.lastRequestEventsCount = 0;

        // Session, request id and last read event id are refreshed on every poll so each request
        // carries the current values.
        cometState.headers.CometID = cometState.cometID;
        cometState.headers.SessionID = game.SessionID;
        cometState.headers.RequestID = ApplicationFramework.NextRequestID;
        cometState.headers.LastReadEventID = EventConsumerBase.lastReadEventID;

        if (cometState.cancelled)
        {
          return;
        }

        CometServiceRequest req = new CometServiceRequest();

        Logger.WriteDebug("Comet.Start", ToLog(cometState, cometState.timeout));

        ServiceEventResponse resp = ServiceUtil.GetEventResponse((Net.Servers.Endpoint.GwEndpoint)cometState.server.cometEndpoint, Collections.CustomTable.Empty, cometState.headers, req);

        // Checked after the blocking call so a poll terminated while waiting delivers nothing.
        if (cometState.cancelled)
        {
          return;
        }

        if (resp == null)
        {
          Logger.WriteWarning("Comet.OnComet", "Empty ServiceEventResponse!!!");
        }
        else if (resp.Error != null)
        {
          Logger.WriteWarning("Comet.OnComet", "Error in ServiceEventResponse: " + Serialization.Serializer.ToString(resp.Error, true));

          switch (resp.Error.Type)
          {
            case ServiceErrorType.SessionRequired:
            case ServiceErrorType.SessionBad:
              // A missing or bad session ends this poll and hands the error to the application's
              // service error handling.
              Terminate(resp.Error.Type.ToString());
              ApplicationManager.Get<ApplicationFramework>().HandleServiceInvokerError(new NetErrorArgs("comet", resp.Error));
              break;
          }
        }
        else if (CollectionUtil.IsNotNullOrEmpty(resp.Events))
        {
          List<Event> list = new List<Event>();
          foreach (Event e in resp.Events)
          {
            list.Add(e);
          }
          cometState.lastRequestEventsCount = list.Count;

          if (!cometState.cancelled)
          {
            InstanceProvider.Get<EventConsumerBase>().IncomingEvent(list);
          }
        }
      }
      catch (Exception ex)
      {
        if (!cometState.cancelled)
        {
          Logger.WriteError(ex, "Comet.OnComet", ToLog(sw, cometState));
          // Only failures of a non-cancelled poll are logged and wait for the connection check; a
          // cancelled poll fails silently.
          ContextContainer.CommunicatorSettings.WaitForNextEnsure(null);
        }
      }
      finally
      {
        if (cometState.cancelled)
        {
          Logger.WriteDebug("Comet.End CANCELLED ", ToLog(sw, cometState));
        }
        else
        {
          Logger.WriteDebug("Comet.End", ToLog(sw, cometState));
          // The duration is measured from lastRequestTime, which was set just before the request.
          cometState.lastRequestDuration = DateTime.UtcNow - cometState.lastRequestTime;
        }
      }
    }

    #region Internals

    //called when new comet registers
    internal void Register(Server gwServer, TimeSpan timeout, string cometID)
    {
      Logger.WriteDebug("Comet.Register", "Registering comet to endpoint " + gwServer.cometEndpoint.Uri);

      Comet.timeout = timeout;
      game = ContextContainer.GameContext;

      // Ends any previous poll first, so this instance has at most one live state.
      Terminate("RegisterNew");

      // Example: a 30 second timeout gives CometTimeout 30 and Timeout 40, so the request timeout
      // is ten seconds longer than the comet timeout.
      var headers = new HeaderTable(40, "application/octet-stream", false)
      {
        SessionID = game.SessionID,
        Version = ContextContainer.CommunicatorSettings.ProtocolVersion,
        LastReadEventID = EventConsumerBase.lastReadEventID,
        ContentFormat = ContextContainer.CommunicatorSettings.ContentFormat,
        CometTimeout = (int)timeout.TotalSeconds,
        Timeout = (int)timeout.TotalSeconds + 10
      };

      // lastRequestTime is backdated by the guard delay, so the first OnComet computes a nextDelay
      // at or below zero and sends immediately.
      this.state = new CometState(headers, gwServer, game.UserIndex, game.SessionID, cometID, timeout)
      {
        lastRequestTime = DateTime.UtcNow.AddMilliseconds(-CommunicationSection.Instance.HttpCometGuardMinDelayMilis)
      };

      Threading.ThreadMultiworkerEmulator.Spawn(this);
    }

    internal void Terminate(string reason)
    {
      lock (syncRoot)
      {
        if (this.state != null)
        {
          this.state.cancelled = true;
          Logger.WriteDebug("Comet.Terminate", "Terminating " +
                                                    "COMET_ID: " + this.state.cometID + "; COMET_STATE_ID: " + this.state.id + "; COMET_COMMUNICATOR_ID: " + this.state.server.cometEndpoint.CommunicatorID + Environment.NewLine +
                                                    "Endpoint: " + this.state.server.cometEndpoint.Uri + Environment.NewLine +
                                                    "REASON: " + reason);
          // Clearing the field lets ThreadHandler's finally see that its state is no longer
          // current.
          this.state = null;
        }

        Threading.ThreadMultiworkerEmulator.Destroy(this);
      }
    }

    #endregion Internals

    #region Static Internals

    private static string ToLog(Stopwatch sw, CometState cometState)
    {
      return
        "DURATION: " + DateTimeUtil.ToString(sw.ToDuration()) + Environment.NewLine +
        "URL: " + cometState.server.cometEndpoint.Uri + Environment.NewLine +
        "SESSION_ID: " + (StringUtil.IsNullOrEmpty(game.SessionID) ? string.Empty : "***") + Environment.NewLine +
        "LREID: " + EventConsumerBase.lastReadEventID + Environment.NewLine +
        "COMET_ID: " + cometState.cometID + "; COMET_STATE_ID: " + cometState.id + "; COMET_COMMUNICATOR_ID: " + cometState.server.cometEndpoint.CommunicatorID;
    }

    private static string ToLog(CometState cometState, TimeSpan interval)
    {
      return
        "URL: " + cometState.server.cometEndpoint.Uri + Environment.NewLine +
        "INTERVAL: " + DateTimeUtil.ToString(cometState.timeout, true) + Environment.NewLine +
        "SESSION_ID: " + (StringUtil.IsNullOrEmpty(game.SessionID) ? string.Empty : "***") + Environment.NewLine +
        "LREID: " + EventConsumerBase.lastReadEventID + Environment.NewLine +
        "COMET_ID: " + cometState.cometID + "; COMET_STATE_ID: " + cometState.id + "; COMET_COMMUNICATOR_ID: " + cometState.server.cometEndpoint.CommunicatorID;
    }

    public void ThreadHandler()
    {
      CometState cometState = this.state;
      try
      {
        // The state is read once, so this worker only ever polls the state it was spawned for.
        while (cometState != null && !cometState.cancelled)
        {
          OnComet(cometState);
        }
      }
      finally
      {
        CometState current = this.state;
        // Destroy is skipped when a newer state is current, so after Terminate and a new Register,
        // the old worker's exit leaves the new registration running.
        if (current == null || current == cometState)
        {
          Threading.ThreadMultiworkerEmulator.Destroy(this);
        }
      }
    }

    public bool Stopped
    {
      get;
      set;
    }

    #endregion Static Internals

    #endregion Methods
  }
}
