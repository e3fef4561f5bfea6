/*
 * Queues service requests onto named background workers: one per server type for normal calls, and
 * a separate ad-hoc worker for priority calls. A request travels as a RequestTask that holds a
 * pooled RegisteredInvoker typed by its result. The worker runs OnInvoke through that invoker and
 * then returns the invoker to its pool. OnInvoke waits briefly for the connection status to
 * settle, fetches the response, turns failures into a ServiceError, logs them and lets the
 * application decide whether to repeat. When it stops, the callback is posted to the main thread
 * and a synchronous caller's wait handle is set.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Drarorel.Collections;

using Drarorel.Context;
using Drarorel.Context.Game;

using Drarorel.Diagnostics;
using Drarorel.Diagnostics.Configuration;


using Drarorel.Net;
using Drarorel.Net.Http;

using Drarorel.Utilities;

using Drarorel.Runtime;
using Drarorel.Runtime.Models;

using Drarorel.Serialization;

using Drarorel.Threading;

using Drarorel.Runtime.Services;


using Poolable = Drarorel.Runtime.Poolable;

namespace Drarorel.Runtime.Services
{
    public class ServiceInvoker : Framework.Core.Runtime.Services.IServiceInvoker, Framework.Core.Runtime.ISuspendable
    {
		/// <summary>
		/// Static, so Reset calls on any instance are serialized against each other.
		/// </summary>
		private static object syncRoot = new object();

        /// <summary>
        /// Invokers for normal calls, keyed by the server TypeID as a string. Find fills it, Reset
        /// clears it, and Suspend and Resume walk it.
        /// </summary>
        Collections.SyncTable<string, ServiceInvoker> invokerTable = new Collections.SyncTable<string, ServiceInvoker>();
        /// <summary>
        /// Pools of RegisteredInvoker objects keyed by result type. Dispose looks up the pool on
        /// the ServiceInvoker that InstanceProvider returns.
        /// </summary>
        Collections.SyncTable<Type, PoolableStack> invokerCache = new Collections.SyncTable<Type, PoolableStack>();

		/// <summary>
		/// Number of 100 ms polls OnInvoke makes while the status is neither Offline nor Login, so
		/// the wait lasts at most about one second.
		/// </summary>
		private const int MAX_CONNECT_RETRIES = 10;

        /// <summary>
        /// Everything one invocation needs on the worker thread. completed is null unless the
        /// caller waits synchronously.
        /// </summary>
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

            /// <summary>
            /// True only when the headers are non-empty and the service method name contains
            /// "Tracing". Such errors are logged as debug and skip the application error handler,
            /// so they are never retried.
            /// </summary>
            public bool IsTracing
            {
                get
                {
                    return headers.IsNotNullOrEmpty() && headers.ServiceMethod.IsNotNullOrEmpty() && headers.ServiceMethod.Contains("Tracing");
                }
            }

			/// <summary>
			/// Called once per attempt inside OnInvoke, so every retry gets a new RequestID and the
			/// current session ID. A version already above zero is kept, and gzip is enabled
			/// whenever the configured threshold is above zero.
			/// </summary>
			internal void PrepareRequest()
			{
                var communicatorSettings = InstanceProvider.Get<ICommunicatorSettings>();

                if (headers.Version <= 0)
                {
                    headers.Version = communicatorSettings.ProtocolVersion;
                }

                headers.RepeatIfFails = true;

                headers.ContentFormat = communicatorSettings.ContentFormat;

                headers.SessionID = InstanceProvider.Get<IGameContext>().SessionID;

                headers.RequestID = ApplicationManager.Main.NextRequestID;

                headers.GZipEnabled = CommunicationSection.Instance.GzipThresholdBytes > 0;
			}
        }

        /// <summary>
        /// Worker queue item binding a pooled invoker to its request, target server, headers and
        /// optional wait handle.
        /// </summary>
        class RequestTask
        {
            IServer Server;
            ServiceRequest Request;
            internal IRegisteredInvoker Invoker;

            HeaderTable headers;
			int retryCount;
			ManualResetEvent completed;

            public RequestTask(IRegisteredInvoker invoker, ServiceRequest request, IServer server, HeaderTable headers, int retryCount, ManualResetEvent completed)
            {
                this.Invoker = invoker;
                this.Request = request;
                this.Server = server;
                this.headers = headers;
				this.retryCount = retryCount;
				this.completed = completed;
            }

            public void Perform()
            {
                this.Invoker.Invoke(new InvokeArgs(this.Server, this.Request, this.headers, this.completed));
            }

			/// <summary>
			/// Counts down the remaining retries. With retryCount 2, successive calls return true,
			/// true, then false.
			/// </summary>
			public bool Retry()
			{
                retryCount--; return retryCount >= 0;
			}
        }

        Worker<RequestTask> worker;
        IServer server;

        /// <summary>
        /// Worker callback for every queued task: runs the request, then disposes the invoker so it
        /// goes back to its pool. The field is nulled so the same invoker is not disposed twice,
        /// and dispose errors are only logged.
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
                ex.WriteError();
            }
        }

        /// <summary>
        /// Returns the invoker registered on this instance for the server's type, creating it on
        /// first use. Its worker is looked up by name in WorkerFactory before a new one is created,
        /// so invokers for the same type share one queue. The server is reassigned on every call,
        /// so the latest server object for a type wins.
        /// </summary>
        internal ServiceInvoker Find(IService service, IServer server)
        {
            string serverTypeID = "" + server.TypeID;

            ServiceInvoker inv;

			if (!invokerTable.TryGetValue(serverTypeID, out inv))
            {
                invokerTable.Add(serverTypeID, inv = new ServiceInvoker());
            }

            if (inv.worker == null)
            {
                var workerName = "serverType_" + server.TypeID + ".invoker";

                inv.worker = WorkerFactory.Find(workerName) as Worker<RequestTask>;

                if (inv.worker == null)
                {
                    inv.worker = WorkerFactory.Create<RequestTask>(workerName, OnServiceInvokerItem, 1, false, true, -1);
                }
            }

            inv.server = server;

            return inv;
        }

        /// <summary>
        /// Builds a new invoker on every call and does not put it in the table, so Reset, Suspend
        /// and Resume do not reach it. Its worker is shared by name per server type under an
        /// "_adhoc" suffix, separate from the queue Find uses.
        /// </summary>
        internal static ServiceInvoker Create(IService service, IServer server)
        {
            var inv = new ServiceInvoker();

            var workerName = "serverType_" + server.TypeID + "_adhoc" + ".invoker";

            inv.worker = WorkerFactory.Find(workerName) as Worker<RequestTask>;

            if (inv.worker == null)
            {
                inv.worker = WorkerFactory.Create<RequestTask>(workerName, OnServiceInvokerItem, 1, false, true, -1);
            }

            inv.server = server;

            return inv;
        }

        /// <summary>
        /// The two flags are checked independently, so one call can do both; when both are set,
        /// connections are closed before the table is cleared.
        /// </summary>
        public void Reset(ResetFlags flags)
        {
			lock(syncRoot)
			{
	            if ((flags & ResetFlags.Connections) == ResetFlags.Connections)
	            {
                    var communicatorSettings = InstanceProvider.TryGet<ICommunicatorSettings>();

                    if (communicatorSettings != null)
                    {
                        communicatorSettings.ResetConnections(flags);
                    }

	                foreach (var key in invokerTable)
	                {
	                    key.Value.server.CloseConnection();
	                }
	            }

	            if ((flags & ResetFlags.Invokers) == ResetFlags.Invokers)
	            {
					invokerTable.Clear();
	            }
			}
        }

        /// <summary>
        /// Pauses the worker of each invoker in this instance's table. Ad-hoc invokers from Create
        /// are not included.
        /// </summary>
        public void Suspend()
        {
            for (int i = 0; i < invokerTable.Values.Count; i++)
            {
                var inv = invokerTable.Values[i];
                inv.worker.Suspend();
            }
        }

        public void Resume()
        {
            for (int i = 0; i < invokerTable.Values.Count; i++)
            {
                var inv = invokerTable.Values[i];
                inv.worker.Resume();
            }
        }

        /// <summary>
        /// Runs on the worker thread and loops until no retry is requested; each pass starts a new
        /// timer and re-reads the connection status. Socket TimedOut maps to Timeout and
        /// NotConnected to InvalidState. On the HTTP side, server-invalid maps to MissingEndPoint,
        /// 404 to InvalidState and 408 to Timeout. Anything else maps to Unknown.
        /// </summary>
        private static void OnInvoke<TResult>(InvokeArgs args, CompletionHandler<TResult> callback) where TResult : ISerializable, new()
        {
			bool repeat = true;

 			while(repeat)
 			{
            	var traceFlags = LogOutputFlags.None;
            	var started = DateTime.UtcNow;

				ServiceResponse<TResult> response = null;
				ServiceError err = null;

				var communicatorSettings = InstanceProvider.Get<ICommunicatorSettings>();
				var connectionStatus = communicatorSettings.ConnectionStatus;

				int waitCounter = 0;

				// After 10 polls it stops waiting. Any status other than Login then yields a
				// REQUEST-IN-OFFLINE error without contacting the server.
				while (connectionStatus != ConnectionStatus.Offline && connectionStatus != ConnectionStatus.Login && waitCounter < MAX_CONNECT_RETRIES)
				{
					Thread.Sleep(100);

					waitCounter++;

					connectionStatus = communicatorSettings.ConnectionStatus;
				}

				try
				{
	            	if (connectionStatus != ConnectionStatus.Login)
					{
						err = new ServiceError(ServiceErrorType.InvalidState, "REQUEST-IN-OFFLINE", "Cannot call service methods while not online! ConnectionStatus: " + communicatorSettings.ConnectionStatus);
					}
					else
					{
						args.PrepareRequest();

		                response = args.server.GetResponse<TResult>(null, args.headers, args.sr);
					}
				}
				catch (SocketException ex)
		        {
		            var errType = ex.SocketErrorCode == SocketError.TimedOut ? ServiceErrorType.Timeout : ex.SocketErrorCode == SocketError.NotConnected ? ServiceErrorType.InvalidState : ServiceErrorType.Unknown;

		            err = new ServiceError(errType, "SOCKET", ex);
		        }
		        catch (SerializationException ex)
		        {
		            err = new ServiceError(ServiceErrorType.ResponseParseError, "RESPONSE-PARSE", ex);
		        }
		        catch (HttpException ex)
		        {
					var errType = ex.ServerInvalid ? ServiceErrorType.MissingEndPoint : ex.StatusCode == HttpStatusCode.NotFound ? ServiceErrorType.InvalidState : ex.StatusCode == HttpStatusCode.RequestTimeout ? ServiceErrorType.Timeout : ServiceErrorType.Unknown;

		            err = new ServiceError(errType, "HTTP", ex);
		        }
		        catch (Exception ex)
		        {
		            err = new ServiceError(ServiceErrorType.Unknown, "HTTP", ex);
		        }
				finally
				{
					// With no exception, a null response becomes a RESPONSE-EMPTY error. Otherwise
					// the response's own Error is used, and null there means success.
					if (err == null)
					{
						err = response == null ? new ServiceError(ServiceErrorType.MissingEndPoint, "RESPONSE-EMPTY", "Empty response!") : response.Error;
					}
		
					NetErrorArgs errArgs = null;
		
					if (err != null)
					{
		                if (args.IsTracing)
		                {
		                    Exception ex = err.Ex;
		                    string source = "Invoke." + args.headers.ServiceMethod;
		                    string message = "DURATION: " + started.ToDurationString() + Environment.NewLine + "RQ: " + args.headers.RequestID + Environment.NewLine + "URL: " + args.server.Uri + Environment.NewLine + "REQUEST: " + args.sr + Environment.NewLine + "SERVICE_ERROR: " + err.FormatToError();
		                    LogOutputFlags flags = traceFlags | LogOutputFlags.UseLogger;
		                    
		                    Logger.WriteDebug(ex, source, message, null, flags, null);
		                }
		                else
		                {
		                    Exception ex = err.Ex;
		                    string source = "InvokeService";
		                    string message = "DURATION: " + started.ToDurationString() + Environment.NewLine + "RQ: " + args.headers.RequestID + Environment.NewLine + "URL: " + args.server.Uri + Environment.NewLine + "REQUEST: " + args.sr + Environment.NewLine + "SERVICE_ERROR: " + err.FormatToError();
		                    LogOutputFlags flags = traceFlags | LogOutputFlags.UseEventLog;
		
		                    CustomLogEventData data = new CustomLogEventData();
		                    
		                    data.S2 = args.headers.ServiceMethod;
		                    
		                    Logger.WriteError(ex, source, message, null, flags, data);
		
							// Only non-tracing errors reach the application handler, and only its
							// Retry flag sends the loop round again. A successful call leaves
							// errArgs null and finishes.
							errArgs = ApplicationManager.Main.HandleServiceInvokerError(new NetErrorArgs(args.headers.ServiceMethod, err));
						}
		            }

            		if (errArgs == null || !errArgs.Retry)
            		{
						repeat = false;

						try
						{
		                	if (callback != null)
		            		{
		            			// The callback receives the error, if any, and the result or its
		            			// default, and runs on the main thread rather than the worker.
		            			ApplicationManager.Main.Dispatcher.MainThreadExecute(() =>
		                		{
		                    		callback(new CompletionArgs<TResult>(err, response == null ? default(TResult) : response.Result));
		                		});
		            		}
						}
					    catch (Exception ex)
					    {
							ex.WriteError("Invoke.completionHandler");
					    }
						finally
						{
							// Set in finally so a synchronous caller is released even if posting
							// the callback throws.
							if (args.completed != null)
							{
								args.completed.Set();
							}
						}
					}
            	}
			}
        }

        /// <summary>
        /// Takes an invoker from the pool for TResult, creating that pool on first use. The
        /// callback is replaced on each call, but the Invoker delegate is set only when empty, so a
        /// reused pooled instance keeps its OnInvoke binding.
        /// </summary>
        private IRegisteredInvoker GetInvoker<TResult>(CompletionHandler<TResult> completeHandler = null) where TResult : ISerializable, new()
        {
            PoolableStack invocations;

            if (!invokerCache.TryGetValue(typeof(TResult), out invocations))
            {
                invokerCache.Add(typeof(TResult), invocations = new PoolableStack(typeof(RegisteredInvoker<TResult>)));
            }

            var inv = invocations.Pop(true) as RegisteredInvoker<TResult>;

			inv.Callback = completeHandler;

			if (inv.Invoker == null)
			{
				inv.Invoker = OnInvoke;
			}

            return inv;
        }

        /// <summary>
        /// Goes through Find, so requests for one server type share that type's worker queue.
        /// </summary>
        public void InvokeOnServer<T>(IServer server, ServiceRequest request, HeaderTable headers, CompletionHandler<T> completionHandler, int retryCount, bool synchronous) where T : ISerializable, new()
        {
			var si = Find(null, server);

			si.InvokeInternal<T>(request, headers, completionHandler, retryCount, synchronous);
        }

        /// <summary>
        /// Goes through Create, so requests use the ad-hoc worker for the server type instead of
        /// the normal queue.
        /// </summary>
        public void PriorityInvokeOnServer<T>(IServer server, ServiceRequest request, HeaderTable headers, CompletionHandler<T> completionHandler, int retryCount, bool synchronous) where T : ISerializable, new()
        {
			var si = Create(null, server);

			si.InvokeInternal<T>(request, headers, completionHandler, retryCount, synchronous);
        }

        /// <summary>
        /// Enqueues the request and, when synchronous, blocks the calling thread until OnInvoke
        /// sets the handle. If enqueueing or waiting throws, the error is logged and the handler is
        /// called directly on the calling thread with an Unknown error and a default result. The
        /// handle is closed in finally.
        /// </summary>
        internal void InvokeInternal<T>(ServiceRequest request, HeaderTable headers, CompletionHandler<T> completionHandler, int retryCount, bool synchronous) where T : ISerializable, new()
        {
            DateTime started = DateTime.UtcNow;

            ManualResetEvent waitHandle = null;

            try
            {
				if (synchronous)
				{
	                waitHandle = new ManualResetEvent(false);
				}

                worker.Enqueue(new RequestTask(GetInvoker<T>(completionHandler), request, server, headers, retryCount, waitHandle));

				if (waitHandle != null)
				{
		            waitHandle.WaitOne();
				}
            }
            catch (Exception ex)
            {
                ex.WriteError("ServiceInvoker.Invoke", "DURATION: " + started.ToDurationString() + Environment.NewLine + "URL: " + (server == null ? "?" : server.Uri) + "METHOD: " + headers.ServiceMethod + Environment.NewLine + "PARAMS: " + request.Parameters);

                if (completionHandler != null)
                {
                    completionHandler(new CompletionArgs<T>(new ServiceError(ServiceErrorType.Unknown, "UNDEFINED", ex.ToMessage(false) + Environment.NewLine + ex.ToTrace(false)), default(T)));
                }
            }
			finally
			{
				if (waitHandle != null)
				{
					waitHandle.Close();
				}
			}
        }

        /// <summary>
        /// Pooled adapter holding the OnInvoke delegate and the caller's callback for one result
        /// type.
        /// </summary>
        private class RegisteredInvoker<T> : Poolable, IRegisteredInvoker where T : ISerializable
        {
            public Action<InvokeArgs, CompletionHandler<T>> Invoker;

            public CompletionHandler<T> Callback;

            public RegisteredInvoker()
            {
            }

            //
            // IPoolable Members
            //
            public override void Dispose()
            {
                // Pushes itself back into the pool for its own type. If no pool exists there or
                // Push returns false, it is only reset, which clears the callback.
                bool pushed = false;

                PoolableStack invocations;

                if (InstanceProvider.Get<Framework.Core.Runtime.Services.IServiceInvoker, ServiceInvoker>().invokerCache.TryGetValue(this.GetType(), out invocations))
                {
                    pushed = invocations.Push(this);
                }

                if (!pushed)
                {
                    Reset();
                }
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

        interface IRegisteredInvoker : IPoolable, IDisposable
        {
            void Invoke(InvokeArgs args);
        }
    }
}
