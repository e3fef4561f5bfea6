/*
 * Drives one hosted application object through a fixed lifecycle and provides small shared types
 * used around it. ApplicationManager holds the registered ApplicationMain and its identity values.
 * Its Load stores the instance and then has ApplicationLoader parse a quoted, space-separated
 * argument string, create the application and start it; Unload stops and closes it and drops the
 * instance. ApplicationLoader keeps one static State that moves through Unknown, Initialised,
 * Opened, Started, Stopped and Closed, and once an application object exists it reports failures
 * through that object's SendError. AsyncState is a poolable set of byte flags plus a
 * case-insensitive item table built on demand, AsyncResult links itself back to one, and Binary
 * wraps a byte array for the Builder/Parser serializer.
 */
namespace Drarorel
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	using Drarorel.Collections;
	using Drarorel.Diagnostics;
	using Drarorel.Net;
	using Drarorel.Net.Handlers;
	using Drarorel.Runtime;
	using Drarorel.Runtime.Model;
	using Drarorel.Serialization;
	using Drarorel.Utilities;

	public static class ApplicationLoader
	{
		/// <summary>
		/// The members are declared in lifecycle order, so the &gt;= and &lt; comparisons in Open
		/// and Close mean "at least reached" or "not yet reached".
		/// </summary>
		private enum State : byte
		{
			Unknown,

			Initialised,

			Opened,
			Started,
			Stopped,
			Closed
		}

		/// <summary>
		/// Shared by every call. Only Open's claim of Initialised happens under a lock; every other
		/// transition is a plain write.
		/// </summary>
		private static State state = ApplicationLoader.State.Unknown;

		/// <summary>
		/// Passed as the last argument to each SendError call; the shown code only ever assigns it
		/// false.
		/// </summary>
		private static bool console;
		/// <summary>
		/// Set by Open from ApplicationManager.Get and cleared by Close; Start and Stop skip the
		/// application while it is null.
		/// </summary>
		private static ApplicationMain app;
		
		/// <summary>
		/// Expects at least two space-separated tokens, each wrapped in one character at both ends:
		/// name, id, then an optional key and config path. For example Load(app, 7, "demo") passes
		/// four tokens, giving Name demo, ID 7, Key null (empty quotes) and ConfigPath null (the
		/// empty token after the trailing space). A value containing a space would shift the later
		/// tokens.
		/// </summary>
		public static void Open(string args)
		{
			if (StringUtil.IsNullOrEmpty(args))
			{
				throw new ArgumentNullException("ApplicationLoader.Open^args");
			}

			var sp = args.Split(' ');
			// A missing id token raises the same ArgumentNullException as an empty argument
			// string.
			if (sp.Length < 2)
			{
				throw new ArgumentNullException("ApplicationLoader.Open^args");
			}

			try
			{
				ApplicationManager.Name = Trim(sp[0]);
				// Trim yields null for empty quotes, and Convert.ToInt32 turns a null string into
				// 0. Non-numeric text throws FormatException, which the catch rethrows while no
				// application exists.
				ApplicationManager.ID = Convert.ToInt32(Trim(sp[1]));
				ApplicationManager.Key = (sp.Length >= 3 ? Trim(sp[2]) : null);
				ApplicationManager.ConfigPath = (sp.Length >= 4 ? Trim(sp[3]) : null);
				
				Logger.UnityLogAction("ApplicationLoader.Open. this.state: " + state);

				// Once Close has cleared app, this drops the state back to Unknown so the
				// application can be opened again.
				if (state == ApplicationLoader.State.Closed && app == null)
				{
					state = ApplicationLoader.State.Unknown;
				}

				// A repeated Open returns here while the lifecycle is under way, but only after it
				// has already overwritten Name, ID, Key and ConfigPath above.
				if (state >= ApplicationLoader.State.Initialised)
				{
					return;
				}

				bool stateReached;

				// The check and set happen together under the lock, so only one thread claims
				// Initialised. A thread that loses the race skips creation but still falls through
				// and marks the state Opened.
				lock (typeof(ApplicationLoader))
				{
					stateReached = (state >= ApplicationLoader.State.Initialised);
					state = ApplicationLoader.State.Initialised;
				}

				if (!stateReached)
				{
					// Needs ApplicationManager.main to be set first by Load or Register. Otherwise
					// the state is reset, and the exception reaches the catch with app null, so it
					// is rethrown.
					if ((app = ApplicationManager.Get<ApplicationMain>()) == null)
					{
						console = false;
						state = ApplicationLoader.State.Unknown;
						throw new InvalidOperationException("ApplicationLoader.Open^app");
					}

					// Create runs before OnCreate. If either throws, the error goes to SendError
					// and Open still ends in the Opened state.
					app.Create();

					Logger.UnityLogAction("ApplicationFramework.Open.1");

					app.OnCreate();

					Logger.UnityLogAction("ApplicationFramework.Open.2");
				}
			}
			catch (Exception exception)
			{
				Logger.UnityLogAction("ApplicationLoader.Open ERROR!");

				// Without an application object there is nowhere to report the error, so it is
				// logged and rethrown.
				if (app == null)
				{
					Logger.WriteError(exception, "ApplicationLoader.Create");
					throw exception;
				}
				
				app.SendError(typeof(ApplicationLoader), "ApplicationLoader.Create", null, exception, false, console);
			}

			// Reached only when nothing was rethrown, which includes a creation failure that was
			// reported through SendError.
			state = ApplicationLoader.State.Opened;
		}

		/// <summary>
		/// Checks no state: it sets Started even when there is no application, or when Start or
		/// Started threw and the error was sent on. uris is the semicolon-joined list from Load, or
		/// null.
		/// </summary>
		public static void Start(string uris)
		{
			if (app != null)
			{
				try
				{
					Logger.UnityLogAction("ApplicationFramework.Start.1");
					
					// A new ApplicationContext is built on each call, and Started runs only if
					// Start returned without throwing.
					app.Start(uris, new ApplicationContext());

					Logger.UnityLogAction("ApplicationFramework.Start.2");
					
					app.Started();
					
					Logger.UnityLogAction("ApplicationFramework.Start.3");
				}
				catch (Exception exception)
				{
					app.SendError(typeof(ApplicationLoader), "ApplicationLoader.Start", null, exception, false, console);
				}
			}

			state = ApplicationLoader.State.Started;
		}

		/// <summary>
		/// Like Start, this sets Stopped unconditionally; OnStop runs only if Stop did not throw.
		/// </summary>
		public static void Stop()
		{
			if (app != null)
			{
				try
				{
					app.Stop();
					app.OnStop();
				}
				catch (Exception exception)
				{
					app.SendError(typeof(ApplicationLoader), "ApplicationLoader.Stop", null, exception, false, console);
				}
			}

			state = ApplicationLoader.State.Stopped;
		}

		/// <summary>
		/// Does nothing before the first Open. Otherwise app is cleared in the finally block even
		/// if Close or OnClose threw, which lets Open's Closed-and-null check allow a later reopen.
		/// </summary>
		public static void Close()
		{
			if (state < ApplicationLoader.State.Initialised)
			{
				return;
			}

			if (app != null)
			{
				try
				{
					app.Close();
					app.OnClose();
				}
				catch (Exception exception)
				{
					app.SendError(typeof(ApplicationLoader), "ApplicationLoader.Close", null, exception, false, console);
				}
				finally
				{
					app = null;
				}
			}

			state = ApplicationLoader.State.Closed;
		}

		/// <summary>
		/// Removes one character from each end, which for the quoted tokens are the quotes, and
		/// turns an empty result into null. A quoted 7 (three characters) becomes 7, two bare quote
		/// marks become null, and a one-character token is returned unchanged.
		/// </summary>
		private static string Trim(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return null;
			}

			if (value.Length < 2)
			{
				return value;
			}

			value = value.Substring(1, value.Length - 2);

			return (!string.IsNullOrEmpty(value) ? value : null);
		}
	}

	/// <summary>
	/// The identity setters are internal, so only this assembly, here ApplicationLoader.Open, fills
	/// them in.
	/// </summary>
	public static class ApplicationManager
	{
		private static int appID;
		private static string appName;
		private static string key;
		private static string configPath;
		private static ApplicationMain main;
		
		public static int ID
		{
			get { return ApplicationManager.appID; }

			internal set
			{
				ApplicationManager.appID = value;
			}
		}

		public static string Name
		{
			get { return ApplicationManager.appName; }

			internal set
			{
				ApplicationManager.appName = value;
			}
		}

		public static string Key
		{
			get { return ApplicationManager.key; }

			internal set
			{
				ApplicationManager.key = value;
			}
		}

		internal static string ConfigPath
		{
			get { return ApplicationManager.configPath; }
			set
			{
				ApplicationManager.configPath = value;
			}
		}

		public static ApplicationMain Main
		{
			get { return main; }
		}

		/// <summary>
		/// main must be stored before Open runs, because Open fetches the application through Get.
		/// The id is formatted into the string and parsed back by Open. A null or empty
		/// listeningUris passes null to Start; otherwise the URIs are joined with semicolons.
		/// </summary>
		public static void Load(ApplicationMain appInstance, int id = 0, string name = null, string key = null, string[] listeningUris = null)
		{
			Logger.UnityLogAction("Loading application object...");
			
			ApplicationManager.main = appInstance;

			ApplicationLoader.Open("\"" + name + "\" \"" + id + "\" \"" + key + "\" " + string.Empty);
			ApplicationLoader.Start(!CollectionUtil.IsNullOrEmpty(listeningUris) ? string.Join(";", listeningUris) : null);
		}

		/// <summary>
		/// main is cleared only after Stop and Close. Close leaves the loader Closed with no
		/// application, so a later Load can open again.
		/// </summary>
		public static void Unload()
		{
			ApplicationLoader.Stop();
			ApplicationLoader.Close();

			ApplicationManager.main = null;
		}

		/// <summary>
		/// Dereferences main directly, so Load or Register must have run and Unload must not have
		/// cleared it since.
		/// </summary>
		public static void GcCollectRequire()
		{
			ApplicationManager.main.GcCollectRequire();
		}

		internal static void Register(ApplicationMain mainApp)
		{
			ApplicationManager.main = mainApp;
		}

		/// <summary>
		/// Because this uses as, it returns null both when nothing is registered and when main is
		/// not a T.
		/// </summary>
		public static T Get<T>() where T : ApplicationMain
		{
			return (main as T);
		}
	}

	/// <summary>
	/// Completion is fixed by the constructor or by subclasses through the protected fields.
	/// AsyncWaitHandle returns null, so nothing can block on this object itself.
	/// </summary>
	public class AsyncResult : IAsyncResult
	{
		protected internal AsyncState state;
		protected bool completedSynchronously;
		protected bool isCompleted;
		
		public AsyncResult(AsyncState state, bool completedSynchronously = false, bool isCompleted = false)
		{
			this.completedSynchronously = completedSynchronously;
			this.isCompleted = isCompleted;

			// Linking back through AsyncState.AsyncResult also sets that state's AsyncResult flag.
			this.state = state;
			if (this.state != null)
			{
				this.state.AsyncResult = this;
			}
		}

		public object AsyncState
		{
			get { return this.state; }

			// Detaching with null leaves the state's back-reference to this result in place.
			set
			{
				if (value != null)
				{
					throw new ArgumentException("AsyncState can be set only to null!", "state");
				}

				this.state = null;
			}
		}

		public System.Threading.WaitHandle AsyncWaitHandle
		{
			get { return null; }
		}

		public bool CompletedSynchronously
		{
			get { return this.completedSynchronously; }
		}

		public bool IsCompleted
		{
			get { return this.isCompleted; }
		}

		~AsyncResult()
		{
			this.state = null;
		}
	}

	public class AsyncState : Poolable
	{
		/// <summary>
		/// The eight flags fill all eight bits of the byte, so another flag needs a wider
		/// underlying type.
		/// </summary>
		[Flags]
		public enum StateFlags : byte
		{
			None = 0,
			
			AsyncRequest = 1,
			AsyncResponse = 2,
			AsyncResult = 4,
			
			AsyncRead = 8,
			Read = 16,
			Writed = 32,
			Flushed = 64,
			Disposed = 128
		}

		private StateFlags state = default(StateFlags);
		private IAsyncResult asyncResult;
		private System.Threading.WaitHandle waitHandle;
		private Collections.SyncTable<string, object> items;

		/// <summary>
		/// A default instance marks both the request and the response as asynchronous; the
		/// wait-handle constructor marks only the response.
		/// </summary>
		public AsyncState()
		{
			this.state = StateFlags.AsyncRequest | StateFlags.AsyncResponse;
		}

		public AsyncState(System.Threading.WaitHandle handle)
		{
			this.state = StateFlags.AsyncResponse;
			this.waitHandle = handle;
		}

		public AsyncState(bool asyncRequest)
		{
			this.state = (asyncRequest ? StateFlags.AsyncRequest | StateFlags.AsyncResponse : StateFlags.AsyncResponse);
		}

		protected StateFlags State
		{
			get { return this.state; }
			
			set
			{
				this.state = value;
			}
		}

		/// <summary>
		/// Each bool property here and below reads or changes only its own bit and leaves the
		/// others as they are.
		/// </summary>
		internal bool StateAsyncRequest
		{
			get { return (this.state & StateFlags.AsyncRequest) == StateFlags.AsyncRequest; }

			set
			{
				if (value)
				{
					this.state |= StateFlags.AsyncRequest;
				}
				else
				{
					this.state &= ~StateFlags.AsyncRequest;
				}
			}
		}

		internal bool StateAsyncResponse
		{
			get { return (this.state & StateFlags.AsyncResponse) == StateFlags.AsyncResponse; }

			set
			{
				if (value)
				{
					this.state |= StateFlags.AsyncResponse;
				}
				else
				{
					this.state &= ~StateFlags.AsyncResponse;
				}
			}
		}
		
		internal bool StateAsyncResult
		{
			get { return (this.state & StateFlags.AsyncResult) == StateFlags.AsyncResult; }

			set
			{
				if (value)
				{
					this.state |= StateFlags.AsyncResult;
				}
				else
				{
					this.state &= ~StateFlags.AsyncResult;
				}
			}
		}

		public IAsyncResult AsyncResult
		{
			get { return this.asyncResult; }

			set
			{
				// Assigning a non-null result sets the AsyncResult flag, but assigning null leaves
				// that flag unchanged.
				if ((this.asyncResult = value) != null)
				{
					this.StateAsyncResult = true;
				}
			}
		}

		public System.Threading.WaitHandle WaitHandle
		{
			get { return this.waitHandle; }
		}

		internal StateFlags Flags
		{
			get { return this.state; }
		}

		internal bool AsyncRead
		{
			get { return (this.state & StateFlags.AsyncRead) == StateFlags.AsyncRead; }

			set
			{
				if (value)
				{
					this.state |= StateFlags.AsyncRead;
				}
				else
				{
					this.state &= ~StateFlags.AsyncRead;
				}
			}
		}

		internal bool Read
		{
			get { return (this.state & StateFlags.Read) == StateFlags.Read; }

			set
			{
				if (value)
				{
					this.state |= StateFlags.Read;
				}
				else
				{
					this.state &= ~StateFlags.Read;
				}
			}
		}

		internal bool Writed
		{
			get { return (this.state & StateFlags.Writed) == StateFlags.Writed; }

			set
			{
				if (value)
				{
					this.state |= StateFlags.Writed;
				}
				else
				{
					this.state &= ~StateFlags.Writed;
				}
			}
		}

		protected internal bool Flushed
		{
			get { return (this.state & StateFlags.Flushed) == StateFlags.Flushed; }

			set
			{
				if (value)
				{
					this.state |= StateFlags.Flushed;
				}
				else
				{
					this.state &= ~StateFlags.Flushed;
				}
			}
		}

		public bool Disposed
		{
			get { return (this.state & StateFlags.Disposed) == StateFlags.Disposed; }

			protected set
			{
				if (value)
				{
					this.state |= StateFlags.Disposed;
				}
				else
				{
					this.state &= ~StateFlags.Disposed;
				}
			}
		}

		/// <summary>
		/// Clears every flag, including the request and response bits the constructors set. The
		/// item table is emptied but kept for reuse, while Free discards it.
		/// </summary>
		public override void Reset()
		{
			this.state = default(StateFlags);

			this.asyncResult = null;
			this.waitHandle = null;
			if (this.items != null)
			{
				this.items.Clear();
			}
		}

		/// <summary>
		/// base.Free runs first. The table is then dropped, so the next Add builds a new one.
		/// </summary>
		public override void Free()
		{
			base.Free();

			this.asyncResult = null;
			this.waitHandle = null;
			if (this.items != null)
			{
				this.items.Clear();
				this.items = null;
			}
		}

		public bool Contains(string name)
		{
			return (this.items != null && this.items.ContainsKey(name));
		}

		public void Add(string name, object value)
		{
			if (this.items == null)
			{
				// Built on the first Add with a case-insensitive comparer, so "Data" and "data"
				// name the same item.
				this.items = new Drarorel.Collections.SyncTable<string, object>(StringComparer.OrdinalIgnoreCase);
			}

			this.items.Add(name, value);
		}
		
		public TValue Get<TValue>(string name)
		{
			if (this.items == null)
			{
				return default(TValue);
			}

			var value = this.items.GetValue(name);

			// A stored value of another type makes the cast throw InvalidCastException. A null
			// value or a missing table gives default(TValue), for example 0 for int.
			return (value != null ? (TValue)value : default(TValue));
		}

		public void Remove(string name)
		{
			if (this.items != null)
			{
				this.items.Remove(name);
			}
		}

		public void Clear()
		{
			if (this.items != null)
			{
				this.items.Clear();
			}
		}
		
		public override string ToString()
		{
			// Because the enum has the Flags attribute, combined values print as names, for
			// example "STATE: AsyncRequest, AsyncResponse" for a default instance.
			return "STATE: " + this.state;
		}
	}

	/// <summary>
	/// Most values are lower camel case; Header starts with a capital, and EventClient and
	/// EventServer use two-letter forms.
	/// </summary>
	public class BaseKeys
	{
		public const string DebugEnabled = "debugEnabled";
		public const string Rules = "rules";
		public const string Action = "action";
		public const string Mode = "mode";
		public const string ID = "id";
		public const string Enabled = "enabled";
		public const string ExcludedKeys = "excludedKeys";
		public const string Priority = "priority";
		public const string Profile = "profile";
		public const string Types = "types";
		public const string NotModified = "notModified";
		public const string AccessTime = "accessTime";
		public const string Children = "children";
		public const string Code = "code";
		public const string Count = "count";
		public const string Current = "current";
		public const string Data = "data";
		public const string Default = "default";
		public const string Duration = "duration";
		public const string Entity = "entity";
		public const string Error = "error";
		public const string ErrorMessage = "errorMessage";
		public const string Events = "events";
		public const string EventID = "eventID";
		public const string Game = "game";
		public const string Header = "Header";
		public const string IP = "ip";
		public const string IndexValueTable = "indexValueTable";
		public const string Items = "items";
		public const string Key = "key";
		public const string KeyValuesName = "keyValuesName";
		public const string KeyValuesTableCount = "keyValuesTableCount";
		public const string Latency = "latency";
		public const string Message = "message";
		public const string Method = "method";
		public const string Name = "name";
		public const string Nodes = "nodes";
		public const string Parameters = "parameters";
		public const string Payload = "payload";
		public const string Request = "request";
		public const string Result = "result";
		public const string Rid = "rid";
		public const string Root = "root";
		public const string RootTable = "rootTable";
		public const string Server = "server";
		public const string System = "system";
		public const string Table = "table";
		public const string Time = "time";
		public const string Trace = "trace";
		public const string Trie = "trie";
		public const string Type = "type";
		public const string Value = "value";
		public const string Values = "values";
		public const string Version = "version";

		public const string EventClient = "ec";
		public const string EventServer = "es";

		public BaseKeys()
		{
		}
	}

	[Serializable]
	public struct Binary : ISerializable
	{
		/// <summary>
		/// Wraps a null array, so its content is the same as default(Binary).
		/// </summary>
		public static readonly Binary Empty = new Binary(null);
		
		/// <summary>
		/// Binary is a struct, but copies share this array reference, so changing bytes through one
		/// copy shows in every copy.
		/// </summary>
		private byte[] value;

		public Binary(byte[] value)
		{
			this.value = value;
		}

		public byte[] Value
		{
			get { return value; }
			set
			{
				this.value = value;
			}
		}

		/// <summary>
		/// Serialize and Deserialize use the same field name, value, and that shared name is what
		/// lets a written Binary be read back.
		/// </summary>
		public void Serialize(Builder builder)
		{
			builder.Write("value", this.value);
		}
		
		public void Deserialize(Parser parser)
		{
			this.value = parser.ReadBytes("value");
		}
	}
}
