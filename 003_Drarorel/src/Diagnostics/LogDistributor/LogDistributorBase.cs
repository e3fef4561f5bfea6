/*
 * Serves as the base for log distributors, each of which has a worker loop in ThreadHandler. Every
 * constructed instance joins a static list, and the static On* hooks forward application and
 * connection events to all of them. The first time the application reaches Running, an instance
 * calls OnInit and then passes itself to ThreadMultiworkerEmulator.Spawn. It is closed when the
 * application reaches Quitting.
 */
using Drarorel.Net;
using Drarorel.Runtime;
using Drarorel.Threading;
using System.Collections.Generic;

namespace Drarorel.Diagnostics.LogDistributor
{
  abstract class LogDistributorBase : IMultiWorkerItem
  {
    #region Variables

    /// <summary>
    /// Instances are added in the constructor and stay here; the hooks iterate this list without
    /// locking.
    /// </summary>
    static List<LogDistributorBase> instances = new List<LogDistributorBase>();

    #endregion Variables

    protected bool initialized;
    protected bool stopped;

    public abstract void ThreadHandler();

    protected abstract void OnInit();


    protected abstract void OnClose();


    protected LogDistributorBase()
    {
      instances.Add(this);
    }
    

    internal static void OnApplicationStart()
    {
      foreach (LogDistributorBase instance in instances)
      {
        instance.ApplicationStart();
      }
    }

    internal static void OnApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus)
    {
      foreach (LogDistributorBase instance in instances)
      {
        instance.ApplicationStatusChanged(oldStatus, newStatus);
      }
    }

    internal static void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus)
    {
      foreach (LogDistributorBase instance in instances)
      {
        instance.ConnectionStatusChanged(oldStatus, newStatus);
      }
    }

    #region IMultiWorkerItem implementation

    public bool Stopped
    {
      get { return this.stopped; }
      set { this.stopped = value; }
    }
    #endregion IMultiWorkerItem implementation

    #region Internals

    protected virtual void ApplicationStart()
    {
    }

    protected virtual void ApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus)
    {
      if(newStatus == ApplicationStatus.Running && !this.initialized)
      {
        // The flag is set before Init, so a repeated Running status neither reopens resources nor
        // spawns again; Close does not reset it, so a closed distributor is not restarted.
        this.initialized = true;
        Init();
      }
      else if(newStatus == ApplicationStatus.Quitting && this.initialized)
      {
        Close();
      }
    }

    protected void ConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus)
    {
      if(newStatus == ConnectionStatus.Online)
      {
      }
    }

    protected void Init()
    {
      OnInit();
      ThreadMultiworkerEmulator.Spawn(this);
    }

    private void Close()
    {
      // stopped is set before OnClose so the worker loop ends at its next check.
      this.stopped = true;
      OnClose();
    }
    #endregion Internals
  }
}
