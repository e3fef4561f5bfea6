using System;
using System.Collections.Generic;
using Drarorel.Context;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Framework.Core.Runtime.Services;
using Drarorel.Net;
using Drarorel.Serialization;
using Drarorel.Utilities;
using Drarorel.Runtime;
using Drarorel.Principal;


namespace Drarorel.Runtime.Services {
#region ServiceBase
/// <summary>
/// Represents a remote service interface.
/// Use this to send requests to remote services.
/// </summary>
public abstract class ServiceBase : Poolable, IService {
#region CONSTS
	/// <summary>
	/// Retry count passed to the invoker for normal calls; priority calls pass 1 instead.
	/// </summary>
	private const int retryCount = 3;
#endregion

#region FIELDS
	/// <summary>
	/// Name of service
	/// </summary>
	private readonly string name;
	/// <summary>
	/// Cached applicationKey
	/// </summary>
	private string gameID;
	/// <summary>
	/// Service specific server selector.
	/// </summary>
	/// <returns>Instance of IServer which should process given service request, or null if there is no server which meets the required quality or capacity.</returns>
	private Func<IService, IServer> serverSelector;
	/// <summary>
	/// Content format
	/// </summary>
	private ContentFormat format;
	/// <summary>
	/// Service specific headers.
	/// These headers are merged with the message specific header before the request is sent and all response hsndling is inherited from the service header.
	/// Setting the Query header of the service context.
	/// </summary>
	protected HeaderTable headers;
	/// <summary>
	/// Parameters
	/// </summary>
	private CustomTable parameters;
	/// <summary>
	/// SynchronousMode
	/// </summary>
	private bool synchronous;
#endregion

#region CONSTRUCTOR
	protected ServiceBase() {
		this.headers = new HeaderTable();
		this.parameters = new CustomTable();
	}
#endregion

#region PROPERTIES
	public string Name
	{
		get { return this.name; }
	}

	public string GameID
	{
		// Falls back to the application key while no per-service game ID is set; Reset clears it
		// back to that fallback.
		get { return this.gameID ?? ApplicationManager.Key; }
		set { this.gameID = value; }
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
		get { return this.parameters; }
	}
	
	public int Version
	{
		// A header version of 0 or less means unset and yields the serializer's version.
		get { return (this.headers.Version > 0) ? this.headers.Version : Serializer.Version; }
		set { this.headers.Version = value; }
	}

	public ContentFormat Format
	{
		get { 
			// Unknown is treated as Binary and stored, so later reads return Binary without
			// rechecking.
			if (this.format == ContentFormat.Unknown) this.format = ContentFormat.Binary; 
			return this.format; 
		}
		set { this.format = value; }
	}
	
	/// <summary>
	/// Service specific server selector.
	/// </summary>
	/// <summary>
	/// The asynchronous-call slots of IService are not supported by this base; any access throws.
	/// </summary>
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

	public Func<IService, IServer> ServerSelector {
		get { return serverSelector; }
		set { serverSelector = value; }
	}

	/// <summary>
	/// Service specific headers.
	/// These headers are merged with the message specific header before the request is sent and all response hsndling is inherited from the service header.
	/// Setting the Query header of the service context.
	/// </summary>
	public HeaderTable Headers {
		get { return headers; }
	}
#endregion

#region IPoolable
	public override int Capacity
	{
		get { return 0; }
		set { throw ExceptionUtil.CreateNotSupported(this); }
	}
	
	/// <summary>
	/// Returns the instance to the service pool rather than releasing resources directly.
	/// </summary>
	public override void Dispose()
	{
		ServiceProvider.Release<ServiceBase>(this);
	}

	/// <summary>
	/// Headers are replaced instead of cleared, so a table handed out by the Headers property
	/// before Reset no longer affects this service.
	/// </summary>
	public override void Reset()
	{
		this.gameID = null;
		this.format = ContentFormat.Unknown;
		this.headers = new HeaderTable();
		this.parameters.Clear();
		this.synchronous = false;
	}
#endregion
	
#region ISERVICE
	public void SetExecutionMode(bool synchronous) {
		this.synchronous = synchronous;
	}
	
	/// <summary>
	/// Invokes a service method and passes the result to the completion handler.
	/// </summary>
	/// <param name="serviceMethod">Specifies the service method in key notation as {MethodName}.
	/// <code> sessionService.GetUsers()  ->  {MethodName} = GetUsers </code>
	/// </param>
	/// <param name="parameters">Request parameters.</param>
	public virtual T Invoke<T>(string serviceMethod, CompletionHandler<T> completionHandler, params object[] parameters) where T : ISerializable, new() {
		IServer server = null;
		// Without a selector, or when the selector returns null, the call throws before anything
		// is sent.
		if (this.serverSelector != null) server = this.serverSelector(this);
		if (server == null) throw new ArgumentNullException("IServer cannot be null!");

		// create header table
		this.headers.ServiceMethod = serviceMethod;
		HeaderTable headers = new HeaderTable();
		// The copy is made after ServiceMethod is set on the shared headers, so the request
		// carries the method name; the service headers keep that method afterwards.
		headers.InsertRange(this.headers, false, false); // clone
		
		// The result arrives only through the completion handler; the return value is always
		// default.
		InstanceProvider.Get<IServiceInvoker>().InvokeOnServer(server, new ServiceRequest(null, parameters), headers, completionHandler, retryCount, this.synchronous);

		// maintaining the signature in 'virtual' declaration - to support interface as object instance (this[serviceName])
		return default(T);
	}

	public T PriorityInvoke<T>(string serviceMethod, HeaderTable headers, bool synchronous, CompletionHandler<T> completionHandler, params object[] parameters) where T : ISerializable, new()
	{
		IServer server = null;
		if (this.serverSelector != null) server = this.serverSelector(this);
		if (server == null) throw new ArgumentNullException("IServer cannot be null!");

		// create header table
		HeaderTable mergedHeaders = new HeaderTable();
		// Only the caller's headers are used here, not the service headers, and the caller's table
		// is not modified.
		mergedHeaders.InsertRange(headers, false, false);
		mergedHeaders.ServiceMethod = serviceMethod;

		// Runs with a single attempt and the caller's execution mode, ignoring the mode set by
		// SetExecutionMode.
		InstanceProvider.Get<IServiceInvoker>().PriorityInvokeOnServer<T>(server, new ServiceRequest(null, parameters), mergedHeaders, completionHandler, 1, synchronous);
		// maintaining the signature in 'virtual' declaration - to support interface as object instance (this[serviceName])
		return default(T);
	}

	public void OnRequest() {
		throw new NotSupportedException();
	}
#endregion
}
#endregion
}
