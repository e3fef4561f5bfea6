/*
 * Runs service requests on one background worker per server type and reports each outcome through
 * a completion handler on the main thread. Find returns the cached invoker for a server's TypeID
 * and records that server. Invoke then queues a RequestTask on the worker; the task bundles the
 * request, a pooled per-result-type RegisteredInvoker and an optional wait event. The worker calls
 * OnServiceInvokerItem, which runs OnInvoke and then returns the RegisteredInvoker to its pool.
 * OnInvoke waits briefly for an online connection, sends the request, classifies any failure as a
 * ServiceError type, logs it and asks the application framework whether to retry.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Net;
using Drarorel.Net.Http;
using Drarorel.Net.Tcp;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Runtime.Services
{
	internal class ServiceInvoker
	{
		/// <summary>
		/// At 100 ms per poll, OnInvoke waits at most about one second for the connection to become
		/// online or forced offline.
		/// </summary>
		private const int MAX_CONNECT_RETRIES = 10;
		private static object syncRoot;
		/// <summary>
		/// Holds one invoker per server TypeID, keyed as a string. Reset clears it when connections
		/// are closed, so the next Find builds new invokers.
		/// </summary>
		private static SyncTable<String, ServiceInvoker> invokerTable;
		/// <summary>
		/// Pools of RegisteredInvoker&lt;T&gt;, keyed by the result type T.
		/// </summary>
		private static SyncTable<Type, ReusableStack> invokerCache;
		private static SyncTable<Byte, Threading.WorkerModel> workers;

		private Threading.Worker<RequestTask> worker;
		private IServer server;

		private class InvokeArgs
		{
			internal IServer server;
			internal ServiceRequest sr;
			internal HeaderTable headers;
			internal ManualResetEvent completed;

			public InvokeArgs(IServer server, ServiceRequest sr, HeaderTable headers, ManualResetEvent completed)
			{
				this.server = server;
				this.sr = sr;
				this.headers = headers;
				this.completed = completed;
			}

			public Boolean IsTracing
			{
				// True when the service method name contains "Tracing". Such calls are logged at
				// debug level and skip the framework's error handler, so they are never retried.
				get { return CollectionUtil.IsNotNullOrEmpty(headers) && StringUtil.IsNotNullOrEmpty(headers.ServiceMethod) && headers.ServiceMethod.Contains("Tracing"); }
			}
			
			/// <summary>
			/// Runs before every attempt, so each retry gets a fresh request ID and the current
			/// session ID, while a version already set on the headers is kept.
			/// </summary>
			internal void PrepareRequest()
			{
				var sis = Context.ContextContainer.CommunicatorSettings;

				// Make sure that always the latest version of the client will be use, unless during message generation is is changed
				if (!headers.HasVersion())
					headers.Version = sis.ProtocolVersion;

				headers.RepeatIfFails = true;
				headers.ContentFormat = sis.ContentFormat;
				headers.SessionID = Context.ContextContainer.GameContext.SessionID;
				headers.RequestID = ApplicationFramework.NextRequestID;
				// GZip is flagged only when the configured threshold is above zero.
				headers.GZipEnabled = Diagnostics.Configuration.CommunicationSection.Instance.GzipThresholdBytes > 0;
			}
		}

		private class RequestTask
		{
			private IServer Server;
			private ServiceRequest Request;
			internal IRegisteredInvoker Invoker;
			private HeaderTable headers;
			private Int32 retryCount;
			private ManualResetEvent completed;

			public RequestTask(IRegisteredInvoker invoker, ServiceRequest request, IServer server, HeaderTable headers, Int32 retryCount, ManualResetEvent completed)
			{
				Invoker = invoker;
				Request = request;
				Server = server;
				this.headers = headers;
				this.retryCount = retryCount;
				this.completed = completed;
			}

			public void Perform()
			{
				Invoker.Invoke(new InvokeArgs(Server, Request, headers, completed));
			}

			public Boolean Retry()
			{
				retryCount--;
				return retryCount >= 0;
			}
		}


		static ServiceInvoker()
		{
			workers = new SyncTable<Byte, Threading.WorkerModel>();
			syncRoot = new Object();
			invokerTable = new SyncTable<String, ServiceInvoker>();
			invokerCache = new SyncTable<Type, ReusableStack>();
		}

		/// <summary>
		/// Worker callback: it performs the task, then disposes the task's RegisteredInvoker, which
		/// returns it to the per-type pool. Disposal errors are only logged, and Invoker is nulled
		/// so a second pass skips disposal.
		/// </summary>
		private static void OnServiceInvokerItem(RequestTask requestTask)
		{
			requestTask.Perform();

			try
			{
				if (requestTask.Invoker != null)
				{
					requestTask.Invoker.Dispose();
					requestTask.Invoker = null;
				}
			}
			catch (Exception ex)
			{
				Logger.WriteError(ex);
			}
		}

		/// <summary>
		/// Find a request handler for a specific service
		/// </summary>
		internal static ServiceInvoker Find(IService service, IServer server)
		{
			// The TypeID becomes a string key, so servers sharing a TypeID share one invoker and
			// one worker.
			var key = server.TypeID + "";

			ServiceInvoker invoker;
			if (!invokerTable.TryGetValue(key, out invoker))
				invokerTable.Add(key, (invoker = new ServiceInvoker()));

			// A worker with this name may already exist in the factory, as after Reset empties
			// invokerTable, so it is looked up before a new one is created.
			if (invoker.worker == null)
			{
				var name = "serverType_" + server.TypeID + ".invoker";
				invoker.worker = Threading.WorkerFactory.Find(name) as Threading.Worker<RequestTask>;
				if (invoker.worker == null)
					invoker.worker = Threading.WorkerFactory.Create<RequestTask>(name, OnServiceInvokerItem, 1, false, true, -1);
			}

			// Overwritten on each Find, so Invoke sends to whichever server the latest Find
			// passed; Find must come right before Invoke.
			invoker.server = server;

			return invoker;
		}

		/// <summary>
		/// Resets the service invoker.
		/// </summary>
		/// <param name="flags"></param>
		internal static void Reset(ResetFlags flags)
		{
			// Without CloseConnections only the workers are cleaned. With the flag, every cached
			// invoker's server connection is closed and the table is emptied.
			lock (syncRoot)
			{
				foreach (var kvp in workers)
					kvp.Value.Clean();

				// close communication connection only if it is allowed
				if ((flags & ResetFlags.CloseConnections) == ResetFlags.CloseConnections)
				{
					if (Context.ContextContainer.CommunicatorSettings != null)
						Context.ContextContainer.CommunicatorSettings.ResetConnections(flags);

					foreach (var si in invokerTable)
						si.Value.server.CloseConnection();

					invokerTable.Clear();
				}
			}
		}

		private static void OnInvoke<TResult>(InvokeArgs args, CompletionHandler<TResult> callback)
			where TResult : ISerializable, new()
		{
			var repeat = true;
			while (repeat)
			{
				var logOutputFlags = LogOutputFlags.None;

				var start = DateTime.UtcNow;
				ServiceResponse<TResult> response = null;
				ServiceError err = null;
				var status = Context.ContextContainer.CommunicatorSettings.ConnectionStatus;
				// Polls every 100 ms while the status is neither Online nor OfflineForced, up to
				// MAX_CONNECT_RETRIES times, re-reading the status after each sleep.
				for (int i = 0; status != ConnectionStatus.OfflineForced && status != ConnectionStatus.Online && i < MAX_CONNECT_RETRIES; i++, status = Context.ContextContainer.CommunicatorSettings.ConnectionStatus)
					Thread.Sleep(100);

				try
				{
					if (status != ConnectionStatus.Online)
					{
						err = new ServiceError(ServiceErrorType.Offline, 99, "Cannot call service methods while not online! ConnectionStatus: " + Context.ContextContainer.CommunicatorSettings.ConnectionStatus);
						// Each continue still runs the finally block below, which reports the
						// error and decides whether the loop repeats.
						continue;
					}

					// everything rest is done on client-level, members are mandatory
					args.PrepareRequest();

					response = ServiceUtil.GetResponse<TResult>(args.server, null, args.headers, args.sr);
				}
				catch (SocketException ex)
				{
					ServiceErrorType type;
					// Timeouts are logged as Internal, a not-connected socket maps to Offline, and
					// other socket errors map to ServiceInvokeFail.
					if (ex.SocketErrorCode == SocketError.TimedOut)
					{
						logOutputFlags = LogOutputFlags.Internal;
						type = ServiceErrorType.TimeOut;
					}
					else if (ex.SocketErrorCode == SocketError.NotConnected)
					{
						type = ServiceErrorType.Offline;
					}
					else
						type = ServiceErrorType.ServiceInvokeFail;

					err = new ServiceError(type, 0, ex);
					continue;
				}
				catch (SerializationException ex)
				{
					err = new ServiceError(ServiceErrorType.Deserialize, 0, ex);
					continue;
				}
				catch (HttpException ex)
				{
					ServiceErrorType type;
					// HTTP 404 is treated as Offline and 408 as TimeOut, both logged as Internal;
					// other status codes become ServiceInvokeFail.
					if (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
					{
						logOutputFlags = LogOutputFlags.Internal;
						type = ServiceErrorType.Offline;
					}
					else if (ex.StatusCode == System.Net.HttpStatusCode.RequestTimeout)
					{
						logOutputFlags = LogOutputFlags.Internal;
						type = ServiceErrorType.TimeOut;
					}
					else
						type = ServiceErrorType.ServiceInvokeFail;

					err = new ServiceError(type, 0, ex);
					continue;
				}
				catch (Exception ex)
				{
					err = new ServiceError(ServiceErrorType.ServiceInvokeFail, 0, ex);
					continue;
				}
				finally
				{
					// When no exception was caught, a response supplies its own Error, which is
					// null on success, and a null response becomes a Deserialize error.
					if (err == null)
						err = response != null ? response.Error : new ServiceError(ServiceErrorType.Deserialize, 0, "Empty response!");
					NetErrorArgs ar = null;
					if (err != null)
					{
						if (args.IsTracing)
						{
							logOutputFlags |= LogOutputFlags.Internal;
							Logger.WriteDebug(err.Ex, "Invoke." + args.headers.ServiceMethod,
								"DURATION: " + DateTimeUtil.ToDurationString(start) + Environment.NewLine +
								"URL: " + args.server.Uri + Environment.NewLine +
								"REQUEST: " + args.sr + Environment.NewLine +
								"SERVICE_ERROR: " + Serializer.ToString(err, true), null, logOutputFlags);
						}
						else
						{
							logOutputFlags |= LogOutputFlags.IncudeStackTrace;
							Logger.WriteError(err.Ex, "Invoke." + args.headers.ServiceMethod,
								"DURATION: " + DateTimeUtil.ToDurationString(start) + Environment.NewLine +
								"URL: " + args.server.Uri + Environment.NewLine +
								"REQUEST: " + args.sr + Environment.NewLine +
								"SERVICE_ERROR: " + Serializer.ToString(err, true), null, logOutputFlags);

							// Only non-tracing failures reach the framework's handler; its Retry
							// flag decides whether the loop sends the request again.
							ar = ApplicationManager.Get<ApplicationFramework>().HandleServiceInvokerError(new NetErrorArgs(args.headers.ServiceMethod, err));
						}
					}

					// The loop ends on success, on tracing errors or when no retry is asked for;
					// only then are the error and result delivered, once.
					if (ar == null || !ar.Retry)
					{
						repeat = false;

						try
						{
							if (callback != null)
							{
								// The callback is queued to run later on the main thread through
								// the dispatcher; exceptions raised while queuing it are only
								// logged.
								var errCpy = err;
								var resCpy = response != null ? response.Result : default(TResult);

								ApplicationManager.Get<ApplicationFramework>().Dispatcher.MainThreadExecute(() => callback(new CompletionArgs<TResult>(errCpy, resCpy)));
							}
						}
						catch (Exception ex)
						{
							Logger.WriteError(ex, "Invoke.completionHandler");
						}
						finally
						{
							// Signals a synchronous Invoke waiting on this event, even when
							// dispatching the callback failed.
							if (args.completed != null)
								args.completed.Set();
						}
					}
				}
			}
		}

		#region Register different invokers for each request type (cached)
		private interface IRegisteredInvoker : IDisposable, IPoolable
		{
			void Invoke(InvokeArgs args);
		}

		/// <summary>
		/// Binds a completion handler of type T to OnInvoke, so tasks of any result type can be
		/// queued behind the non-generic IRegisteredInvoker.
		/// </summary>
		private class RegisteredInvoker<T> : Poolable, IRegisteredInvoker
			where T : ISerializable
		{
			public CompletionHandler<T> Callback;
			public Action<InvokeArgs, CompletionHandler<T>> Invoker;

			/// <summary>
			/// Returns this instance to its type's pool; if there is no pool or the push is
			/// refused, only the callback is cleared.
			/// </summary>
			public override void Dispose()
			{
				var isCached = false;
				ReusableStack cache;
				if (invokerCache.TryGetValue(GetType(), out cache))
					isCached = cache.Push(this);

				if (!isCached)
					Reset();
			}

			public override void Reset()
			{
				Callback = null;
			}

			public void Invoke(InvokeArgs args)
			{
				Invoker(args, Callback);
			}
		}

		/// <summary>
		/// Creates the pool for TResult on first use, takes an instance from it and sets its
		/// callback. Invoker is assigned once and kept across reuse, since Reset clears only
		/// Callback.
		/// </summary>
		private static IRegisteredInvoker GetInvoker<TResult>(CompletionHandler<TResult> completeHandler = null)
			where TResult : ISerializable, new()
		{
			ReusableStack cache;
			if (!invokerCache.TryGetValue(typeof (TResult), out cache))
				invokerCache.Add(typeof (TResult), cache = new ReusableStack(typeof (RegisteredInvoker<TResult>)));

			var invoker = cache.Pop(true) as RegisteredInvoker<TResult>;
			invoker.Callback = completeHandler;
			if (invoker.Invoker == null)
				invoker.Invoker = OnInvoke;
			return invoker;
		}
		#endregion Register different invokers for each request type (cached)

		/// <summary>
		/// When synchronous, blocks on an event that OnInvoke sets after the callback is
		/// dispatched, not after it has run; the event is closed in finally. If queuing fails, the
		/// error is logged and the handler is called directly on this thread with a
		/// ServiceInvokeFail error.
		/// </summary>
		public void Invoke<T>(ServiceRequest request, HeaderTable headers, CompletionHandler<T> completionHandler, Int32 retryCount, Boolean synchronous)
			where T : ISerializable, new()
		{
			var start = DateTime.UtcNow;
			ManualResetEvent completed = null;
			try
			{
				if (synchronous)
					completed = new ManualResetEvent(false);

				worker.Enqueue(new RequestTask(GetInvoker(completionHandler), request, server, headers, retryCount, completed));

				if (completed != null)
					completed.WaitOne();
			}
			catch (Exception ex)
			{
				Logger.WriteError(ex, "ServiceInvoker.Invoke",
					"DURATION: " + DateTimeUtil.ToDurationString(start) + Environment.NewLine +
					"URL: " + (server != null ? server.Uri : "?") + "METHOD: " + headers.ServiceMethod + Environment.NewLine +
					"PARAMS: " + request.Parameters);
				if (completionHandler != null)
					completionHandler(new CompletionArgs<T>(new ServiceError(ServiceErrorType.ServiceInvokeFail, 0, 
						ExceptionUtil.ToMessage(ex, false) + Environment.NewLine +
						ExceptionUtil.ToTrace(ex, false)), default(T)));
			}
			finally
			{
				if (completed != null)
					completed.Close();
			}
		}
	}
}
