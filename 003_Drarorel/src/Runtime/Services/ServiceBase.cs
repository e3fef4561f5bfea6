/*
 * Base for client services. It holds per-service request state (game ID, headers, custom
 * parameters, content format and execution mode) and turns a method call into a request for the
 * ServiceInvoker, sent to the server that ServerSelector picks. Instances are poolable: Dispose
 * hands them back to ServiceProvider, and Reset returns every field to its default so a reused
 * instance starts fresh. The async-pattern members, Handler's setter, Capacity's setter and
 * OnRequest throw instead of working, so callers get results only through the completion handler.
 */
using System;
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Net;
using Drarorel.Net.Handlers;
using Drarorel.Principal;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Runtime.Services
{
	public abstract class ServiceBase : Poolable, IService
	{
		private const int retryCount = 3;

		private readonly string name;
		private string gameID;
		private Func<IService, IServer> serverSelector;
		private ContentFormat format;
		protected HeaderTable headers;
		private CustomTable parameters;
		private bool synchronous;

		protected ServiceBase()
		{
			headers = new HeaderTable();
			parameters = new CustomTable();
		}

		public string Name
		{
			get { return name; }
		}

		public string GameID
		{
			// Without an explicit value the application key is used; Reset sets the field back to
			// null, so the fallback applies again.
			get { return gameID ?? ApplicationManager.Key; }
			set { gameID = value; }
		}

		public IServiceHandler Handler
		{
			get { return null; }
			set { throw new NotSupportedException(); }
		}

		protected ISession Session
		{
			get { return null; }
		}

		public CustomTable Parameters
		{
			get { return parameters; }
		}

		public int Version
		{
			// Reads the header version if one was set, else the serializer's current version.
			get { return headers.HasVersion() ? headers.Version : Serializer.Version; }
			set { headers.Version = value; }
		}

		public ContentFormat Format
		{
			// Unknown is replaced with Binary on first read and stored, so after Reset the next
			// read yields Binary again.
			get { return format == ContentFormat.Unknown ? format = ContentFormat.Binary : format; }
			set { format = value; }
		}

		public AsyncCallback AsyncCallback
		{
			get { throw ExceptionUtil.CreateNotSupported(this); }
			set { throw ExceptionUtil.CreateNotSupported(this); }
		}

		public AsyncState AsyncState
		{
			get { throw ExceptionUtil.CreateNotSupported(this); }
			set { throw ExceptionUtil.CreateNotSupported(this); }
		}

		public Func<IAsyncResult, Object> AsyncEndCallback
		{
			get { throw ExceptionUtil.CreateNotSupported(this); }
			set { throw ExceptionUtil.CreateNotSupported(this); }
		}

		public Func<IService, IServer> ServerSelector
		{
			get { return serverSelector; }
			set { serverSelector = value; }
		}

		public HeaderTable Headers
		{
			get { return headers; }
		}

		public override int Capacity
		{
			get { return 0; }
			set { throw ExceptionUtil.CreateNotSupported(this); }
		}

		public override void Dispose()
		{
			ServiceProvider.Release(this);
		}

		public override void Reset()
		{
			gameID = null;
			format = ContentFormat.Unknown;
			headers = new HeaderTable();
			parameters.Clear();
			synchronous = false;
		}

		public void SetExecutionMode(bool synchronous)
		{
			this.synchronous = synchronous;
		}

		/// <summary>
		/// Throws unless ServerSelector exists and returns a server. The method name is written to
		/// this service's own headers, then a copy is sent, so the per-request header changes the
		/// invoker makes stay off this instance. It always returns default(T); the result arrives
		/// only through completionHandler, and SetExecutionMode(true) makes the call block until
		/// the request finishes.
		/// </summary>
		public virtual T Invoke<T>(String serviceMethod, CompletionHandler<T> completionHandler, params Object[] parameters)
			where T : ISerializable, new()
		{
			IServer server = null;
			if (serverSelector != null)
				server = serverSelector(this);

			if (server == null)
				throw new ArgumentNullException("IServer cannot be null!");

			this.headers.ServiceMethod = serviceMethod;

			var headers = new HeaderTable();
			headers.Insert(this.headers, false, false);

			ServiceInvoker.Find(this, server).Invoke(new ServiceRequest(null, parameters), headers, completionHandler, retryCount, synchronous);

			return default(T);
		}

		public void OnRequest()
		{
			throw new NotSupportedException();
		}
	}
}
