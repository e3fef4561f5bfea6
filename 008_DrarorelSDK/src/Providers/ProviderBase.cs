/*
 * Generic base for providers that owns their settings and lifecycle state and runs the Init,
 * DeInit and Destroy transitions. Init loads settings, marks the provider Initializing and calls
 * the subclass OnInit, which must end by calling InitFinished so the state becomes Initialized or
 * FailedToInitialize. A thrown OnInit exception ends initialization as failed. Each lifecycle hook
 * can be routed to the main thread through MainThreadRequired. Public operations use
 * CheckInitialization to refuse work until init succeeds, and EnqueueWork to queue background
 * work. Init results are traced to the analytics provider when a subclass supplies an event name.
 */
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Net;
using Drarorel.Providers;
using Drarorel.Providers.Models;
using Drarorel.Runtime;
using Drarorel.Utilities;
using System;
using System.Diagnostics;
using System.Threading;
using Drarorel.SDK.Providers.Analytics;
using Drarorel.Context;
using Drarorel.Multiplayer.Providers;
using Drarorel.Context.Game;
using Drarorel.Data;
using Drarorel.Multiplayer.Users;
using Drarorel.Threading;
using Drarorel.Core;
using Drarorel.Principal;

namespace Drarorel.SDK.Providers
{
    /// <summary>
    /// Provider base implementation. The implementing provider class should have a meaningfull constructor defined.
    /// </summary>
    public abstract class ProviderBase<TSettings> : IProvider, 
        IApplicationAwareProvider,
        IUserAwareProvider,
        IContext
        where TSettings: ProviderSettings, new()
    {
        #region Constants
        
        /// <summary>
        /// Every provider queues its background work under this one worker section name.
        /// </summary>
        protected const string PROVIDER_WORKER_SECTION = "provider_worker";

        #endregion
        
        #region Members

        /// <summary>
        /// state information of this provider.
        /// </summary>
        protected ProviderState state;

        /// <summary>
        /// Provider settings received from settings file.
        /// </summary>
        protected TSettings settings;

        /// <summary>
        /// Tag name of this provider
        /// </summary>
        private string tag;

        /// <summary>
        /// Specify that this provider requires the usage of the main thread.
        /// </summary>
        private bool mainThreadRequired;

        #endregion
        
        /// <summary>
        /// Runs with status already Initializing; it must call InitFinished, now or later, or the
        /// provider stays Initializing and Init refuses to run again.
        /// </summary>
        protected abstract void OnInit();
        
        /// <summary>
        /// Default constructor.
        /// </summary>
        protected ProviderBase()
        {
            // Both objects are created here, so state and settings start out non-null.
            this.state = new ProviderState();
            this.settings = new TSettings();
        }
        
        #region Properties

        public ProviderStatusType Status { get { return state.status; } }

        public bool DebugEnabled { get { return settings.DebugEnabled; } }

        public bool IsInitialized { get { return state.status == ProviderStatusType.Initialized; } }

        public bool IsInitializationFailed { get { return state.status == ProviderStatusType.FailedToInitialize; } }
        public bool IsInitializing { get { return state.status == ProviderStatusType.Initializing; } }
       
        /// <summary>
        /// True during destruction as well as after it.
        /// </summary>
        public bool IsDestroyed { get { return state.status == ProviderStatusType.Destroyed || state.status == ProviderStatusType.Destroying; } }
        public string TAG { get { return tag; } set { tag = value; } }
       
        public string Name { get { return TAG; } }

        #region Timer

        /// <summary>
        /// Timer support is off by default; a subclass enables it by overriding both properties.
        /// </summary>
        public virtual bool TimerEnabled { get { return false; } }
        public virtual int TimerIntervalMilis { get { return -1; } }

        #endregion

        #region Worker & Threading

        /// <summary>
        /// When true, OnInit, OnUpdateSettings, OnDeInit and OnDestroy are handed to
        /// DispatcherX.MainThreadExecute instead of being called directly.
        /// </summary>
        protected virtual bool MainThreadRequired { get { return false; } }

        #endregion

        protected string GetTag(string postfix = null)
        {
            // GetTag("Init") returns TAG + ".Init"; a null or empty postfix returns TAG unchanged.
            return StringUtil.IsNullOrEmpty(postfix) ? TAG : TAG + "." + postfix;
        }
        
        #endregion
        
        #region Analytics

        /// <summary>
        /// Override this method to control what is logged for the init event. If nothing is returned, then nothing is logged.
        /// </summary>
        public virtual string AnalyticsInitLogEvent() { return string.Empty; }

        #endregion

        #region Private Helpers
        
        /// <summary>
        /// A null result means the provider is ready and the caller may proceed; otherwise the
        /// caller returns the given error completion. The cast through object only succeeds when
        /// TError is the enum type of the IProviderError values, and throws InvalidCastException
        /// for any other type.
        /// </summary>
        protected virtual RuntimeCompletion<TResult, TError> CheckInitialization<TResult, TError>() where TError : System.IConvertible, System.IFormattable, System.IComparable
        {
            if (!this.IsInitialized)
            {
                if (this.IsInitializationFailed)
                {
                    // The failure completion carries the message and status code stored when
                    // initialization failed.
                    return new RuntimeCompletion<TResult, TError>((TError)(object)IProviderError.InitializationFailed, "Provider initialization failed. Message: " + state.initMessage, state.initStatusCode);
                }
                else
                {
                    return new RuntimeCompletion<TResult, TError>((TError)(object)IProviderError.NotInitialized, "Provider not yet initialized.");
                }
            }
            
            return null;
        }

        #endregion
        
        #region IProvider interface implementation
       

        #region Init

        /// <summary>
        /// Settings are loaded before the status check, so even a skipped Init replaces the
        /// settings values.
        /// </summary>
        public void Init(CustomTable settings)
        {
            // update settings.
            this.settings.Load(settings);

            // DeInitialized and FailedToInitialize are not in this list, so both allow Init to run
            // again.
            if (this.state.status == ProviderStatusType.Initialized ||
                this.state.status == ProviderStatusType.Initializing ||
                this.state.status == ProviderStatusType.Destroying ||
                this.state.status == ProviderStatusType.Destroyed)
            {
                Logger.WriteDebug(GetTag("Init"), 
                    string.Format("Init will be skipped. Provider is in {0} state.", state.status), 
                    null, null, LogOutputFlags.None, null);
                return;
            }
            
            // The status must be Initializing before OnInit runs, because InitFinished ignores
            // calls in any other state.
            state.status = ProviderStatusType.Initializing;
            // Start time for the init duration reported in TraceProviderInitialized.
            state.initStartTime = DateTime.UtcNow;

            try
            {
                // Checking if provider implementation explicitly requires main thread:
                if (MainThreadRequired)
                {
                    ApplicationFrameworkCore.DispatcherX.MainThreadExecute(OnInit);
                }
                else
                {
                    this.OnInit();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex, GetTag("Init"), "OnInit failed!");
                // The exception header and message become initMessage, which CheckInitialization
                // later returns to callers.
                this.InitFinished(false, ExceptionUtil.ToHeader(ex) + Environment.NewLine + ExceptionUtil.ToMessage(ex, false));
            }
        }
        
        /// <summary>
        /// Only the first call while Initializing takes effect; repeated or late calls in another
        /// state are ignored, so the first result wins.
        /// </summary>
        protected void InitFinished(bool success, string data = null)
        {
            if (this.state.status == ProviderStatusType.Initializing)
            {
                this.state.status = success ? ProviderStatusType.Initialized : ProviderStatusType.FailedToInitialize;
                this.state.initEndTime = DateTime.UtcNow;
                this.state.initMessage = data;
                
                // trace.
                if (this.settings.TraceProviderInit || this.state.status != ProviderStatusType.Initialized)
                {
                    // Successful inits are traced only when TraceProviderInit is set, but failures
                    // are always traced.
                    this.TraceProviderInitialized();
                }
                
                try
                {
                    // An exception here is logged only; the status already written stays as it is.
                    this.OnInitFinished(success);
                }
                catch (Exception ex)
                {
                    Logger.WriteError(ex, GetTag("OnInitFinished"));
                }
            }
            else
            {
                // ignore the call (already processed).
            }
        }
        
        protected virtual void OnInitFinished(bool success)
        {
        }

        #endregion

        #region UpdateSettings

        /// <summary>
        /// Builds a fresh settings object and hands it to OnUpdateSettings; this.settings itself is
        /// not replaced, and the status is not checked first.
        /// </summary>
        public void UpdateSettings(CustomTable settings)
        {
            TSettings newSettings = new TSettings();
            newSettings.Load(settings);
            
            // update
            try
            {
                // Checking if provider implementation explicitly requires main thread:
                if (MainThreadRequired)
                {
                    ApplicationFrameworkCore.DispatcherX.MainThreadExecute(() =>
                    {
                        this.OnUpdateSettings(newSettings);
                    });
                    
                }
                else
                {
                    this.OnUpdateSettings(newSettings);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex, GetTag("UpdateSettings"));
            }
        }
        
        /// <summary>
        /// By default the new settings are ignored; a subclass must apply them itself.
        /// </summary>
        protected virtual void OnUpdateSettings(TSettings newSettings)
        {
        }

        #endregion

        #region DeInit

        /// <summary>
        /// Only an initialized provider is torn down; in every other state this call does nothing.
        /// </summary>
        public void DeInit()
        {
            if (this.state.status != ProviderStatusType.Initialized)
            {
                // this provider is not initialized (right now).
                return;
            }

            // DeInitialized is set in finally even if OnDeInit throws, and Init accepts that
            // state, so the provider can be initialized again.
            this.state.status = ProviderStatusType.DeInitializing;
            
            try
            {
                // Checking if provider implementation explicitly requires main thread:
                if (MainThreadRequired)
                {
                    ApplicationFrameworkCore.DispatcherX.MainThreadExecute(OnDeInit);
                }
                else
                {
                    this.OnDeInit();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex, GetTag("DeInit"), "OnDeInit failed.");
            }
            finally
            {
                this.state.status = ProviderStatusType.DeInitialized;
            }
        }
        
        protected virtual void OnDeInit()
        {
        }

        #endregion

        #region Destroy

        /// <summary>
        /// Runs from any state except Destroying or Destroyed, and calls OnDestroy without calling
        /// OnDeInit first.
        /// </summary>
        public void Destroy()
        {
            if (this.state.status == ProviderStatusType.Destroying ||
                this.state.status == ProviderStatusType.Destroyed)
            {
                return;
            }

            this.state.status = ProviderStatusType.Destroying;
            
            try
            {
                // Checking if provider implementation explicitly requires main thread:
                if (MainThreadRequired)
                {
                    ApplicationFrameworkCore.DispatcherX.MainThreadExecute(OnDestroy);
                }
                else
                {
                    this.OnDestroy();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex, GetTag("Destroy"), "OnDestroy failed.");
            }
            finally
            {
                // Destroyed is final: Init skips this state, and a second Destroy returns early.
                this.state.status = ProviderStatusType.Destroyed;
            }
        }
        
        protected virtual void OnDestroy()
        {
        }
        
        #endregion
        
        #region Worker support

        /// <summary>
        /// Each overload passes the target, up to three arguments and the completion handler to
        /// WorkerFactory under the shared provider section.
        /// </summary>
        protected void EnqueueWork<T, TErrorEnum>(Action<RuntimeCompletionHandler<T, TErrorEnum>> target, RuntimeCompletionHandler<T, TErrorEnum> onCompleted)
            where TErrorEnum : System.IConvertible, System.IFormattable, System.IComparable
        {
            WorkerFactory.Enqueue(PROVIDER_WORKER_SECTION, target, onCompleted);
        }

        protected void EnqueueWork<P1, T, TErrorEnum>(Action<P1, RuntimeCompletionHandler<T, TErrorEnum>> target, P1 p1, RuntimeCompletionHandler<T, TErrorEnum> onCompleted)
            where TErrorEnum : System.IConvertible, System.IFormattable, System.IComparable
        {
            WorkerFactory.Enqueue(PROVIDER_WORKER_SECTION, target, p1, onCompleted);
        }

        protected void EnqueueWork<P1, P2, T, TErrorEnum>(Action<P1, P2, RuntimeCompletionHandler<T, TErrorEnum>> target, P1 p1, P2 p2, RuntimeCompletionHandler<T, TErrorEnum> onCompleted)
            where TErrorEnum : System.IConvertible, System.IFormattable, System.IComparable
        {
            WorkerFactory.Enqueue(PROVIDER_WORKER_SECTION, target, p1, p2, onCompleted);
        }

        protected void EnqueueWork<P1, P2, P3, T, TErrorEnum>(Action<P1, P2, P3, RuntimeCompletionHandler<T, TErrorEnum>> target, P1 p1, P2 p2, P3 p3, RuntimeCompletionHandler<T, TErrorEnum> onCompleted)
            where TErrorEnum : System.IConvertible, System.IFormattable, System.IComparable
        {
            WorkerFactory.Enqueue(PROVIDER_WORKER_SECTION, target, p1, p2, p3, onCompleted);
        }
        
        #endregion

        #region Events

        public virtual void OnTimer()
        {
        }
        
        #region App
        

        public virtual void OnApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus)
        {
        }
        public virtual void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus)
        {
        }
        /// <summary>
        /// Time spent suspended during init accumulates in the stopwatch, which is started here and
        /// stopped in OnApplicationResume; outside Initializing both calls do nothing.
        /// </summary>
        public virtual void OnApplicationSuspend()
        {
            if (this.state.status == ProviderStatusType.Initializing) // not really necessary but safe
            {
                this.state.initSuspendedTime.Start();
            }

        }
        public virtual void OnApplicationSuspended()
        {
        }
        public virtual void OnApplicationResume()
        {
            if (this.state.status == ProviderStatusType.Initializing) // not really necessary but safe
            {
                this.state.initSuspendedTime.Stop();
            }
        }
        public virtual void OnApplicationResumed(ApplicationResumeArgs args)
        {
        }
        public virtual void OnSessionReleased(SessionReleasedMode type)
        {
        }
        #endregion

        #region User events
        
        public virtual void OnUserConnected(Multiplayer.Users.UserModel user, Drarorel.Data.ConnectionSetup connectionSetup, Context.Game.GameContextSetup gameContextSetup)
        {
        }
        
        public virtual void OnUserDisconnected(Multiplayer.Users.UserModel user)
        {
        }
        
        public virtual void OnFriendsUpdated(Collection<long> friendIDs)
        {
        }
        
        #endregion
        
        #endregion
   
        /// <summary>
        /// Mutable lifecycle record, one per provider, written by the lifecycle methods above.
        /// </summary>
        protected class ProviderState
        {
            public ProviderStatusType status;
            /// <summary>
            /// Flag held alongside the status; none of the methods shown read it.
            /// </summary>
            protected internal bool enabled;

            protected internal DateTime initStartTime;
            protected internal DateTime initEndTime;
            protected internal System.Diagnostics.Stopwatch initSuspendedTime;
            protected internal string initMessage;
            protected internal short initStatusCode;

            public ProviderState()
            {
                // The stopwatch is created up front, so suspend and resume never meet a null.
                initSuspendedTime  = new System.Diagnostics.Stopwatch();
            }
        }

        #region Tracing

        /// <summary>
        /// Adds an init tracing event using the settings provided by the override.
        /// </summary>
        private void TraceProviderInitialized()
        {
            // The default AnalyticsInitLogEvent returns an empty string, which turns off tracing
            // unless a subclass overrides it.
            string traceEvent = this.AnalyticsInitLogEvent();

            if (StringUtil.IsNullOrEmpty(traceEvent))
            {
                // nothing required to trace by overriden method.
                return;
            }

            // Stays -1 when either timestamp is still DateTime.MinValue; otherwise it is the span
            // in milliseconds, and the result is logged as persistent with the tag, success flag
            // and initMessage.
            long initDuration = -1;
            if (state.initEndTime != DateTime.MinValue)
            {
                if (state.initStartTime != DateTime.MinValue)
                {
                    // The cast drops fractions: a start at 10.000 s and an end at 11.2504 s give
                    // 1250.
                    initDuration = (long)(state.initEndTime - state.initStartTime).TotalMilliseconds;
                }
                // else: init start time does not have been set (yet).
            }
            // else: init end time has not yet been set.

            // log init finished:
            ProviderContainer.Get<AnalyticsProviderBase>().LogInitialization(traceEvent, initDuration, this.TAG, this.state.status == ProviderStatusType.Initialized, this.state.initMessage, AnalyticsProviderDestination.Persistent);
        }

        #endregion
        
        #endregion
    }
}
