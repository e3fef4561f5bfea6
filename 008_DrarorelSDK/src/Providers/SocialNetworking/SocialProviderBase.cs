/*
 * Base class for social login providers, turning subclass callback operations into the
 * ISocialProvider interface. Login checks initialization and rejects a new call while
 * isLoginRunning is set. On success it hands the resulting ConnectionSetup to the game context's
 * Connect. The public UpdateConnectionSetup queues the abstract callback overload on the
 * main-thread dispatcher. It then blocks the calling thread on a ManualResetEvent until the
 * callback reports back through UpdateConnectionSetupArgs. Subclasses supply LoginInternal, Logout
 * and the callback-based UpdateConnectionSetup.
 */
using System;
using System.Threading;
using Drarorel.Runtime;
using Drarorel.Providers;
using Drarorel.Data;
using Drarorel.Core;
using Drarorel.Communication;
using Drarorel.Context;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Multiplayer.Providers;
using Drarorel.Net;
using Drarorel.Diagnostics;
using UnityEngine;
using Drarorel.Data.Persisted;
using Drarorel.Collections;
using Logger = Drarorel.Diagnostics.Logger;

namespace Drarorel.SDK.Providers.SocialNetworking
{
	public abstract class SocialProviderBase<TSettings> : ProviderBase<TSettings>, ISocialProvider where TSettings : ProviderSettings, new()
	{
		protected bool isLoginRunning;
		protected bool pluginInitialized;

		/// <summary>
		/// Shared between the waiting thread and the main-thread callback. It stores the outcome
		/// and releases the waiter once Done is called.
		/// </summary>
		protected class UpdateConnectionSetupArgs
		{
			private ConnectionSetup setup;
			private bool saveSetup;
			private ManualResetEvent mre;
			private Exception error;
			private RuntimeCompletionError<SocialProviderErrorTypes> runtimeError;

			public bool IsDone { get; private set; }

			public void Done(Exception ex)
			{
				this.error = ex;
				Done(false);
			}

			public void Done(RuntimeCompletionError<SocialProviderErrorTypes> err)
			{
				this.runtimeError = err;
				Done(false);
			}

			/// <summary>
			/// Only this overload sets IsDone and signals the event. The error overloads pass
			/// false, so a failed update leaves Save cleared on the setup.
			/// </summary>
			public void Done(bool save)
			{
				IsDone = true;
				saveSetup = save;

				// setup is null when the caller's IConnectionSetup was not a ConnectionSetup.
				if (setup != null)
					setup.Save = saveSetup;

				mre.Set();
			}

			public void Wait()
			{
				mre.WaitOne();
			}

			public ConnectionSetup Setup
			{
				get { return setup; }
				set { setup = value; }
			}

			public UpdateConnectionSetupArgs(ConnectionSetup connectionSetup)
			{
				setup = connectionSetup;
				saveSetup = true;
				mre = new ManualResetEvent(false);
			}

			/// <summary>
			/// Precedence runs: runtime error first, then an exception reported as PlatformError,
			/// then success carrying setup.
			/// </summary>
			public RuntimeCompletion<IConnectionSetup, SocialProviderErrorTypes> ToCompletion()
			{
				if (runtimeError != null)
					return new RuntimeCompletion<IConnectionSetup, SocialProviderErrorTypes>(runtimeError);

				if (error != null)
					return new RuntimeCompletion<IConnectionSetup, SocialProviderErrorTypes>(SocialProviderErrorTypes.PlatformError, error);

				return new RuntimeCompletion<IConnectionSetup, SocialProviderErrorTypes>(setup);
			}
		}

		public RuntimeCompletion<IConnectionSetup, SocialProviderErrorTypes> UpdateConnectionSetup(IConnectionSetup connectionSetup)
		{
			// The as cast yields null for any other IConnectionSetup implementation.
			var args = new UpdateConnectionSetupArgs(connectionSetup as ConnectionSetup);

			ApplicationFrameworkCore.DispatcherX.MainThreadExecute(() =>
			{
				// The completion's result is not stored. On success the caller gets back the same
				// setup object it passed in, with Save set to true.
				UpdateConnectionSetup(args.Setup, (completion) =>
				{
					if (completion.HasRuntimeError)
						args.Done(completion.RuntimeError);
					else
						args.Done(true);
				});
			});

            // Blocks the caller until the queued callback calls one of the Done overloads.
            args.Wait();
            return args.ToCompletion();
        }

        public void Login(RuntimeCompletionHandler<VoidResult, SocialProviderErrorTypes> onCompleted)
        {
            // CheckInitialization returns null when the provider is ready; otherwise it returns
            // the failure to dispatch.
            RuntimeCompletion<VoidResult, SocialProviderErrorTypes> failed = CheckInitialization<VoidResult, SocialProviderErrorTypes>();

            if (failed != null)
            {
                onCompleted.Dispatch(failed);
                return;
            }

            if (isLoginRunning)
            {
                // A second login gets Cancelled with "LoginInProgress" and does not touch the one
                // already running.
                onCompleted.Dispatch(new RuntimeCompletion<VoidResult, SocialProviderErrorTypes>(SocialProviderErrorTypes.Cancelled, "LoginInProgress"));
            }
            else
            {
                isLoginRunning = true;
                LoginInternal((args) => OnLogin(args, onCompleted));
            }
        }

        void OnLogin(RuntimeCompletion<ConnectionSetup, SocialProviderErrorTypes> args, RuntimeCompletionHandler<VoidResult, SocialProviderErrorTypes> onCompleted)
        {
            if (args.HasRuntimeError)
            {
                onCompleted.DispatchError(args.RuntimeError);
                return;
            }
            try
            {
                // Success is dispatched before Connect. An exception from the handler is only
                // logged, so Connect still runs.
                onCompleted.DispatchSuccess(VoidResult.Instance);
            }
            catch (Exception ex)
            {
                Logger.WriteWarning(ex, "SocialProviderBase.OnLogin", "Error invoking login completion handler!");
            }
            
            // Connect is reached only on the success path, with the ConnectionSetup produced by
            // LoginInternal.
            InstanceProvider.Get<Drarorel.Context.Game.IGameContext>().Connect(args.Result);
        }

        protected abstract void LoginInternal(RuntimeCompletionHandler<ConnectionSetup, SocialProviderErrorTypes> onCompleted); 
		public abstract void Logout(RuntimeCompletionHandler<VoidResult, SocialProviderErrorTypes> onCompleted);
		protected abstract void UpdateConnectionSetup(ConnectionSetup args, RuntimeCompletionHandler<ConnectionSetup, SocialProviderErrorTypes> onCompleted);

	}
}
