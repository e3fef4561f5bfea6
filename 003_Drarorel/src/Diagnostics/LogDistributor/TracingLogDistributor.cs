/*
 * Sends queued client trace events to the trace service from a worker loop. Each outer pass waits
 * for a game context and obtains a trace service. It then sends events in batches of up to five,
 * each filled from the game context, for as long as the application is Running, the service's
 * server is connected and the last send succeeded. A failed send passes the batch back toward the
 * queue and ends the inner loop until the next outer pass.
 */
using Drarorel.Collections;
using Drarorel.Diagnostics.Configuration;
using Drarorel.Framework.Net;
using Drarorel.Net;
using Drarorel.Threading;
using Drarorel.Utilities;
using System;
using System.Collections.Generic;
using System.Threading;
using Drarorel.Tracing;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Multiplayer.Tracing.Services;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Context.Game;
using Drarorel.Net.Handlers;

namespace Drarorel.Diagnostics.LogDistributor
{
  internal class TracingLogDistributor : LogDistributorT<ClientTraceEvent>
  {
    public TracingLogDistributor()
      : base()
    {
    }

    public override void ThreadHandler()
    {
      // Both lists are reused across passes and cleared after use, with a capacity that matches
      // the batch size of five.
      List<TraceEvent> dequeued = new List<TraceEvent>(5);
      List<ClientTraceEvent> requeue = new List<ClientTraceEvent>(5);

      while (!this.stopped)
      {
        try
        {
          bool success = true;

          IGameContext gameCtx = ContextContainer.GameContext;
          if (gameCtx == null)
          {
            // Without a game context no event can be filled or addressed, so the pass is retried
            // after two seconds.
            Thread.Sleep(2000);
            continue;
          }
          // The service is disposed at the end of each outer pass and fetched again on the next
          // one.
          using (ITraceService traceService = ServiceProvider.Get<ITraceService>(null))
          {
            traceService.SetExecutionMode(true);

            while (success && ApplicationFramework.applicationStatus == ApplicationStatus.Running 
              && traceService.ServerSelector(traceService).GetConnectionState() == ConnectionState.Connected)
            {
              try
              {
                int dequeueCount = this.queue.Count;
                while (dequeueCount > 0)
                {
                  for (int i = 0; i < 5 && dequeueCount-- > 0 && this.queue.TryDequeue(out ClientTraceEvent logLine);++i)
                  {
                    logLine.Fill(gameCtx);
                    dequeued.Add(logLine);
                  }

                  // The callback records whether the send failed; success is read right after Send
                  // and also ends the inner loop when false.
                  void handler(CompletionArgs<NullObject> args)
                  {
                    success = !args.HasError;
                  }
                  traceService.Send(gameCtx.UserIndex, dequeued, handler);

                  try
                  {
                    if (success)
                    {
                      dequeueCount = this.queue.Count;
                    }
                    else
                    {
                      // Failed events are copied into requeue and passed to queue.Prepend;
                      // dequeueCount is zeroed so no further batch is taken in this pass.
                      foreach (ClientTraceEvent log in dequeued)
                      {
                        requeue.Add(log);
                      }
                      this.queue.Prepend(requeue);
                      requeue.Clear();
                      success = false;
                      dequeueCount = 0;
                    }
                  }
                  finally
                  {
                    dequeued.Clear();
                  }
                }
              }
              finally
              {
                // Half-second pause between inner passes, including ones that threw.
                Thread.Sleep(500);
              }
            }
          }

          if (ApplicationFramework.applicationStatus == ApplicationStatus.Quitting)
          {
            this.stopped = true;
          }
          else
          {
            // When the loop ended because of status, connection or a failed send and the
            // application is not quitting, the worker waits two seconds before fetching a new
            // service.
            Thread.Sleep(2000);
          }
        }
        catch (ThreadAbortException)
        {
          this.stopped = true;
        }
        catch (ThreadInterruptedException)
        {
          this.stopped = true;
        }
        catch (Exception ex)
        {
          Logger.WriteError(ex, "TracingLogDistributor.Handler", logOutput: LogOutputFlags.Internal);
        }
        if (ApplicationFramework.applicationStatus == ApplicationStatus.Quitting)
        {
          this.stopped = true;
        }
      }
    }

    protected override void OnInit()
    {
    }

    protected override void OnClose()
    {
    }
  }
}
