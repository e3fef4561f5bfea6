/*
 * Declares the shared contracts and enumerations for caching and persisted storage,
 * application-aware contexts and plugins with timer hooks, heap-queue entries, a typed data
 * reader, logging, and the networking layer of communicators, connection statuses, handlers and
 * socket op codes. Only interfaces and enums appear, so these types keep no state and enforce no
 * order of calls. Their rules live in method signatures, optional parameters and enum values.
 * Several enums give one value more than one name, so turning those values back into text cannot
 * tell the aliases apart. Optional parameters are filled in at each call site at compile time, so
 * changing a default here means callers must be rebuilt.
 */
using System;
using System.Collections.Generic;

namespace Drarorel.Caching
{
    /// <summary>
    /// Combines ICache with IDisposable. Items are added with an interval and a CacheExpiration
    /// mode rather than an absolute expiry time.
    /// </summary>
    public interface ICustomCache : ICache, IDisposable
    {
        Drarorel.Collections.Collection<string> Keys { get; }

        void Initialize();
        System.Collections.IDictionaryEnumerator GetEnumerator();

        bool Contains(string key);
        /// <summary>
        /// removedHandler defaults to null, so callers can add an item without a removal callback.
        /// </summary>
        void Add(string key, object value, TimeSpan interval, Drarorel.Utilities.CacheExpiration expiration, CacheItemRemovedHandler removedHandler = null);
        object GetValue(string key, object defaultValue);
        /// <summary>
        /// The out parameter is named defaultValue but carries the value found for the key. Like
        /// any out parameter, the implementation must assign it even when the method returns false.
        /// </summary>
        bool TryGetValue(string key, out object defaultValue);
        /// <summary>
        /// Callers that omit dispose pass true.
        /// </summary>
        bool Remove(string key, bool dispose = true);
    }
}
namespace Drarorel.Caching
{
    /// <summary>
    /// Adds only Store to what ICache and IDisposable already declare.
    /// </summary>
    public interface IPersistedCache : ICache, IDisposable
    {
        void Store();
    }
}
namespace Drarorel.Context
{
    /// <summary>
    /// Adds start and stop hooks to the two status-change callbacks that IApplicationAwarePlugin
    /// also declares. Both derive from IContext, so implementers also supply Name, the timer
    /// settings and OnTimer.
    /// </summary>
    public interface IApplicationAwareContext : IContext
    {
        void OnApplicationStart();
        void OnApplicationStop();
        /// <summary>
        /// Each change arrives as an old and new pair, so an implementer can react to a specific
        /// transition without keeping its own copy of the last status.
        /// </summary>
        void OnApplicationStatusChanged(Drarorel.Runtime.ApplicationStatus oldStatus, Drarorel.Runtime.ApplicationStatus newStatus);
        /// <summary>
        /// Login and Connected are aliases of Online in ConnectionStatus, so a check of newStatus
        /// against any of the three names matches the same value, 1.
        /// </summary>
        void OnConnectionStatusChanged(Drarorel.Net.ConnectionStatus oldStatus, Drarorel.Net.ConnectionStatus newStatus);
    }
}
namespace Drarorel.Context
{
    public interface IApplicationAwarePlugin : IContext
    {
        void OnApplicationStatusChanged(Drarorel.Runtime.ApplicationStatus oldStatus, Drarorel.Runtime.ApplicationStatus newStatus);
        void OnConnectionStatusChanged(Drarorel.Net.ConnectionStatus oldStatus, Drarorel.Net.ConnectionStatus newStatus);
    }
}
namespace Drarorel.Context
{
    public interface IContext
    {
        string Name
        {
            get;
        }

        bool TimerEnabled
        {
            get;
        }
        /// <summary>
        /// The interval is an int of milliseconds, so its largest value, 2147483647, is about 24.8
        /// days.
        /// </summary>
        int TimerIntervalMilis
        {
            get;
        }

        void OnTimer();
    }
}
namespace Drarorel.Compression.Core
{
    /// <summary>
    /// Values 0, 1 and 2 line up with the two-bit block type of a deflate block header: stored,
    /// fixed Huffman and dynamic Huffman. The remaining code, 3, has no member.
    /// </summary>
    internal enum BlockType : int
    {
        Uncompressed = 0,
        Static = 1,
        Dynamic = 2
    }
}
namespace Drarorel.Compression.Core
{
    internal enum GZIPHeaderState : int
    {
        /// <summary>
        /// The header states follow the gzip header fields in stream order: two ID bytes,
        /// compression method, flags, modification time, extra flags and OS, then the optional
        /// extra length and data, file name, comment and header CRC16.
        /// </summary>
        ReadingID1 = 0,
        ReadingID2 = 1,
        ReadingCM = 2,
        ReadingFLG = 3,
        ReadingMMTime = 4,
        ReadingXFL = 5,
        ReadingOS = 6,
        ReadingXLen1 = 7,
        ReadingXLen2 = 8,
        ReadingXLenData = 9,
        ReadingFileName = 10,
        ReadingComment = 11,
        ReadingCRC16Part1 = 12,
        ReadingCRC16Part2 = 13,
        /// <summary>
        /// Done is 14, while the trailer states ReadingCRC and ReadingFileSize are 15 and 16. A
        /// comparison such as state &lt; Done therefore does not cover every state that comes
        /// before the end of reading.
        /// </summary>
        Done = 14,
        ReadingCRC = 15,
        ReadingFileSize = 16
    }
}
namespace Drarorel.Collections
{
    public enum HeapPriorityTypes : byte
    {
        Milliseconds = 0,
        Seconds = 1,
        /// <summary>
        /// TickInMilliseconds equals Milliseconds, both 0, so the two names compare equal and
        /// Enum.ToString on 0 may print either one.
        /// </summary>
        TickInMilliseconds = Milliseconds
    }
}
namespace Drarorel.Compression.Core
{
    internal enum MatchState : int
    {
        HasSymbol = 1,
        HasMatch = 2,
        /// <summary>
        /// HasSymbolAndMatch is 3, the bitwise OR of HasSymbol (1) and HasMatch (2). So (state
        /// &amp; HasMatch) != 0 holds for both HasMatch and HasSymbolAndMatch, even without
        /// [Flags]. There is no zero member, so default(MatchState) is an unnamed 0.
        /// </summary>
        HasSymbolAndMatch = 3
    }
}
namespace Drarorel.Collections
{
    public interface IArray
    {
        int Count
        {
            get;
        }

    }
}
namespace Drarorel.Collections
{
    /// <summary>
    /// The out modifier makes the interface covariant in TPriority, which is allowed because
    /// TPriority appears only as a getter's return type.
    /// </summary>
    public interface IHeapEntry<out TPriority> where TPriority : System.IComparable<TPriority>,System.IEquatable<TPriority>
    {
        TPriority Priority
        {
            get;
        }
        bool Canceled
        {
            get;
        }
        /// <summary>
        /// Position is the only member settable through the interface; Priority and Canceled are
        /// read-only here.
        /// </summary>
        int Position
        {
            get;
            set;
        }
    }
}
namespace Drarorel.Collections
{
    public interface IHeapQueue
    {
        string Name
        {
            get;
        }
        int Count
        {
            get;
        }
        int Capacity
        {
            get;
        }
        /// <summary>
        /// entries is passed by ref, so the callee may replace the caller's collection reference
        /// and not only change its contents.
        /// </summary>
        void OnProcess(ref Collection<object> entries);
        void Call(object entry);
        /// <summary>
        /// Priorities come back as long values, whatever priority type the queued entries use.
        /// </summary>
        Collection<long> GetPriorities();
    }
}
namespace Drarorel.Context.Game
{
    public interface IGameContext : IGameContextBase, IContext
    {
        GameContextSetup Setup
        {
            get;
        }

        long GuestID
        {
            get;
        }

        long UserIndex
        {
            get;
        }
        string SessionID
        {
            get;
        }
        void Init();

        /// <summary>
        /// Both Connect overloads take an optional onFinished that defaults to null. The second
        /// also takes an explicit IConnectionSetup.
        /// </summary>
        void Connect(Action onFinished = null);
        void Connect(Drarorel.Net.IConnectionSetup setup, Action onFinished = null);

        void Disconnect();
        void Reset();
    }
}
namespace Drarorel.Context.Game
{
    public interface IGameContextBase : IContext
    {
        /// <summary>
        /// The class and new() constraints let an implementation create event data with new T().
        /// performHandler is optional and takes a DateTime together with the data.
        /// </summary>
        void RegisterEvent<T>(short typeID, Action<DateTime, T> performHandler = null) where T : class, Drarorel.Principal.IEventData, new();
        void AddTask(Drarorel.Runtime.Tasks.IAsyncTask task);
    }
}
namespace Drarorel.Data
{
    public interface IDataReadable
    {
        void Read(Drarorel.Data.IDataReader reader);
    }
}
namespace Drarorel.Data
{
    public interface IDataReader
    {
        int FieldCount
        {
            get;
        }

        bool RequireRead
        {
            get;
        }

        object this[int index]
        {
            get;
        }

        object this[string name]
        {
            get;
        }

        bool HasRows
        {
            get;
        }

        bool ContainsName(string name);
        /// <summary>
        /// Dispose is declared directly rather than inherited through IDisposable, so a variable
        /// typed IDataReader cannot be placed in a using statement. Callers must call Dispose
        /// themselves, for instance in a finally block.
        /// </summary>
        void Dispose();
        bool GetBoolean(int i);
        bool GetBoolean(string name);
        byte GetByte(int i);
        byte GetByte(string name);
        long GetBytes(int i, byte[] buffer, int length);
        /// <summary>
        /// The longer GetBytes overloads take the same (field, dataOffset, buffer, bufferOffset,
        /// length) shape as ADO.NET's IDataRecord.GetBytes and return a long. GetBytes(string)
        /// instead returns a byte array.
        /// </summary>
        long GetBytes(int i, long dataOffset, byte[] buffer, int bufferOffset, int length);
        byte[] GetBytes(string name);
        long GetBytes(string name, byte[] buffer, int length);
        long GetBytes(string name, long dataOffset, byte[] buffer, int bufferOffset, int length);
        char GetChar(int i);
        char GetChar(string name);
        string GetDataTypeName(int i);
        string GetDataTypeName(string name);
        DateTime GetDateTime(int i);
        DateTime GetDateTime(string name);
        Decimal GetDecimal(int i);
        Decimal GetDecimal(string name);
        Double GetDouble(int i);
        Double GetDouble(string name);
        /// <summary>
        /// GetEnum&lt;TEnum&gt; has no struct or Enum constraint, so the compiler accepts any type
        /// argument.
        /// </summary>
        TEnum GetEnum<TEnum>(int i);
        TEnum GetEnum<TEnum>(string name);
        Type GetFieldType(int i);
        Type GetFieldType(string name);
        Guid GetGuid(int i);
        Guid GetGuid(string name);
        Identifier GetIdentifier(int i);
        Identifier GetIdentifier(string name);
        Int16 GetInt16(int i);
        Int16 GetInt16(string name);
        Int32 GetInt32(int i);
        Int32 GetInt32(string name);
        Int64 GetInt64(int i);
        Int64 GetInt64(string name);
        Drarorel.Collections.CustomList GetList(int i);
        Drarorel.Collections.CustomList GetList(string name);
        string GetName(int i);
        int GetOrdinal(string name);
        Single GetSingle(int i);
        Single GetSingle(string name);
        /// <summary>
        /// intern defaults to false in both GetString overloads.
        /// </summary>
        string GetString(int i, bool intern = false);
        string GetString(string name, bool intern = false);
        Drarorel.Collections.CustomTable GetTable(int i);
        Drarorel.Collections.CustomTable GetTable(string name);
        Unknown GetUnknown(int i);
        Unknown GetUnknown(string name);
        object GetValue(int i);
        object GetValue(string name);
        /// <summary>
        /// Unlike the other getters, GetValue&lt;TDataReadable&gt; takes no field index or name.
        /// The new() constraint lets an implementation construct the IDataReadable it returns.
        /// </summary>
        TDataReadable GetValue<TDataReadable>() where TDataReadable : Drarorel.Data.IDataReadable,new();
        bool IsDBNull(int i);
        bool IsDBNull(string name);
        bool NextResult();
        /// <summary>
        /// Param_Add takes either a single name and value or a whole dictionary of them.
        /// </summary>
        void Param_Add(IDictionary<string, Object> table);
        void Param_Add(string name, object value);
        void Param_Clear();
        bool Param_Contains(string name);
        T Param_GetValue<T>(string name);
        bool Param_Remove(string name);
        bool Read();
    }
}
namespace Drarorel.Data.Persisted
{
    /// <summary>
    /// Extends IContext, so a storage also carries Name, the timer settings and OnTimer.
    /// SaveInterval is its only settable property.
    /// </summary>
    public interface IPersistedStorageAccess : Drarorel.Context.IContext
    {
        TimeSpan SaveInterval
        {
            get; set;
        }

        string Section
        {
            get;
        }

        bool IsReady
        {
            get;
        }
        string PersistedPath
        {
            get;
        }

        void Load();
        void Clear();
        bool HasKey(string section, string key);
        void Add(string section, string key, Drarorel.Serialization.ISerializable value);
        /// <summary>
        /// The Enum overload accepts a value of any enum type, boxed as System.Enum.
        /// </summary>
        void Add(string section, string key, Enum value);
        void Add(string section, string key, byte value);
        void Add(string section, string key, short value);
        void Add(string section, string key, int value);
        void Add(string section, string key, long value);
        void Add(string section, string key, string value);
        void Add(string section, string key, bool value);
        bool Remove(string section, string key);
        /// <summary>
        /// This overload takes only a section, beside the section-and-key overload above it.
        /// </summary>
        bool Remove(string section);
        /// <summary>
        /// GetValue&lt;T&gt; needs T to have a parameterless constructor. Every typed getter except
        /// GetEnum takes a default value.
        /// </summary>
        T GetValue<T>(string section, string key, T defaultValue) where T : Drarorel.Serialization.ISerializable,new();
        TEnum GetEnum<TEnum>(string section, string key);
        byte GetByte(string section, string key, byte defaultValue);
        short GetInt16(string section, string key, short defaultValue);
        int GetInt32(string section, string key, int defaultValue);
        long GetInt64(string section, string key, long defaultValue);
        string GetString(string section, string key, string defaultValue);
        bool GetBoolean(string section, string key, bool defaultValue);
        void Merge(Drarorel.Data.Persisted.IPersistedStorageAccess storage);
    }
}
namespace Drarorel.Diagnostics
{
    public enum ConnectivityIssueType : int
    {
        None = 0,
        ConnectError = 1,
        EstablishForUserConnect = 2,
        Connection = 3,
        /// <summary>
        /// TracingFallback is 50, leaving 4 to 49 unnamed. Casting one of those numbers to the enum
        /// is still legal and gives an unnamed value.
        /// </summary>
        TracingFallback = 50
    }
}
namespace Drarorel.Diagnostics
{
    public interface ILogWriter
    {
        bool IsDebugEnabled
        {
            get;
        }
        void Write(LogMessageType type, string header, string trace, string message, LogOutputFlags flags, Exception ex, CustomLogEventData customData = null);
        /// <summary>
        /// This overload takes positional values and an optional delay that defaults to 0.
        /// </summary>
        void Write(string action, int version, string clientAction, string origin, string st1, string st2, string st3, byte level, long value, long value2, long value3, string s1, string s2, string s3, DateTime date1, DateTime date2, object data, int delay = 0);
        void Destroy(bool abortThread);
    }
}
namespace Drarorel.Collections
{
    public interface ITable : IArray
    {
        CustomList ToCustomList();
    }
}
namespace Drarorel.Collections
{
    public enum ParseMode : byte
    {
        None = 0,
        Empty = 1,
        New = 2,
        Implicit = 3,
        GuessTypes = 4,
        OnlyDeserialize = 5
    }
}
namespace Drarorel.Diagnostics
{
    /// <summary>
    /// Each member past None is one bit; Default, Log, UseLogger and UseEventLog name the plain
    /// output, AddStackTraceToLog is IncudeStackTrace.
    /// </summary>
    [Flags]
    public enum LogOutputFlags : int
    {
        None = 0,
        DoNotLog = 1,
        Internal = 2,
        IncudeStackTrace = 4,
        ExcludeConsole = 8,
        Remote = 16,
        Trace = 32,
        ExcludeTracing = 64,
        ExcludeAnyBackend = 128,
        Display = 256,
        Location = 512,
        /// <summary>
        /// File is 1024, the eleventh bit, so all bits combined give 2047.
        /// </summary>
        File = 1024,
        /// <summary>
        /// These aliases are 0, and Enum.HasFlag with a zero argument returns true for any value.
        /// So flags.HasFlag(LogOutputFlags.Default) cannot tell whether anything was set; compare
        /// flags == None instead.
        /// </summary>
        Default = None,
        Log = None,
        UseLogger = None,
        UseEventLog = None,
        AddStackTraceToLog = IncudeStackTrace
    }
}
namespace Drarorel.Diagnostics
{
    /// <summary>
    /// The values are powers of two like flag bits, but without [Flags] a combination such as Error
    /// | Warning (3) prints as 3 rather than as both names.
    /// </summary>
    public enum LogMessageType : byte
    {
        None = 0,
        Error = 1,
        Warning = 2,
        Report = 4,
        Trace = 8,
        Debug = 16,
        Event = 32
    }
}
namespace Drarorel.Framework.Core.Communication
{
    public interface ICommunicatorProvider
    {
        Drarorel.Framework.Net.ICommunicator GetForServer(Drarorel.Runtime.Services.IServer server);
        Drarorel.Framework.Net.ICommunicator GetForUrl(string url);
    }
}
namespace Drarorel.Framework.Core.Runtime.Events
{
    public interface IEventConsumer
    {
        /// <summary>
        /// serverType is a byte, like serverTypeID in IncomingEvent and ICommunicator.ServerTypeID.
        /// </summary>
        int GetLastReceivedEventID(byte serverType);
        void IncomingEvent(Drarorel.Collections.ReadOnlyCollection<Drarorel.Principal.Event> events, byte serverTypeID);
        void RegisterPlugins(Drarorel.Collections.ReadOnlyCollection<Drarorel.Plugins.IPlugin> values);
    }
}
namespace Drarorel.Framework.Core.Runtime
{
    public interface ISuspendable
    {
        void Suspend();
        void Resume();
    }
}
namespace Drarorel.Framework.Core.Runtime.Services
{
    public interface IServiceInvoker : ISuspendable
    {
        void Reset(Drarorel.Runtime.ResetFlags flags);

        void InvokeOnServer<T>(Drarorel.Runtime.Services.IServer server, Drarorel.Runtime.Services.ServiceRequest serviceRequest, Drarorel.Collections.HeaderTable headerTable, Drarorel.Runtime.Services.CompletionHandler<T> completionHandler, int retryCount, bool synchronous) where T : Drarorel.Serialization.ISerializable, new();
        /// <summary>
        /// Has the same signature as InvokeOnServer. T must be ISerializable with a parameterless
        /// constructor, and retryCount and synchronous have no defaults.
        /// </summary>
        void PriorityInvokeOnServer<T>(Drarorel.Runtime.Services.IServer server, Drarorel.Runtime.Services.ServiceRequest serviceRequest, Drarorel.Collections.HeaderTable headerTable, Drarorel.Runtime.Services.CompletionHandler<T> completionHandler, int retryCount, bool synchronous) where T : Drarorel.Serialization.ISerializable, new();
    }
}
namespace Drarorel.Framework.Net
{
    public enum ConnectionState : int
    {
        /// <summary>
        /// Unknown is 0, so default(ConnectionState) and an unassigned field of this type both read
        /// as Unknown.
        /// </summary>
        Unknown = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3,
        Disconnected = 4,
        // The states of the socket wrappers, numbered above Disconnecting: their Dispose and Close
        // treat any state past Disconnecting (or past Closed) as already torn down.
        Unused = 5,
        Closed = 6,
        Offline = 7,
        BeginClose = 8,
        NotConnected = 9
    }
}
namespace Drarorel.Framework.Net
{
    public interface ICommunicator : IDisposable
    {
        byte ServerTypeID
        {
            get;
        }

        bool Connected
        {
            get;
        }

        System.Net.Sockets.SocketError Error
        {
            get; set;
        }

        long ID
        {
            get;
        }

        Uri Uri
        {
            get;
        }

        ConnectionState ConnectionState
        {
            get;
        }

        void Init(Uri uri, byte serverTypeID, Communicator.ConnectionStateChangedDlg onConnectionStateChangedHandler);
        /// <summary>
        /// Returns the resulting ConnectionState and reports a message and ConnectionFallbackData
        /// through out parameters, which every implementation must assign.
        /// </summary>
        ConnectionState Connect(out string message, out Drarorel.Communication.ConnectionFallbackData fallbackData);
        void Send();
        void Send(System.IO.Stream stream);
        /// <summary>
        /// Callers that omit expectedSize pass -1.
        /// </summary>
        int Receive(long expectedSize = -1L);
        System.IO.Stream GetStream();
        void RaiseTimeout(int timeoutMilis);
        /// <summary>
        /// rethrow defaults to true.
        /// </summary>
        void RaiseError(Exception ex, bool rethrow = true);

        void Reset();
    }
}
namespace Drarorel.Framework.Net
{
    /// <summary>
    /// Lists IDisposable again, although ICommunicator already has it, and adds a Dispose(bool
    /// fromClose) overload. The parameterless Dispose still comes from IDisposable.
    /// </summary>
    public interface ITcpCommunicator : ICommunicator, IDisposable
    {
        void Dispose(bool fromClose);

        void InvokeHandler(System.IO.Stream stream);
    }
}
namespace Drarorel.Net
{
    public enum ConnectionStatus : int
    {
        /// <summary>
        /// Unknown is 0, so it is the value of an unassigned ConnectionStatus.
        /// </summary>
        Unknown = 0,
        Online = 1,
        ConnectionLost = 2,
        Offline = 3,
        OfflineForced = 4,
        // The server reports only the values above; Login and Connected are the names callers give
        // the online status (the invoker sends only in Login, the user counts as connected in it).
        Login = Online,
        Connected = Online,
        Changing = 5,
        Timeout = 6,
        Ready = 7,
        ReadyOffline = 8,
        ServerConnected = 9,
        Error = 10,
        Closed = 11
    }
}
namespace Drarorel.Net
{
    public interface ICommunicationProvider
    {
        Message Invoke(string url, Drarorel.Collections.HeaderTable headers, byte[] inputBytes);
        /// <summary>
        /// Unlike the two Invoke overloads, InvokeCR returns an IEnumerator and hands the Message
        /// to callback instead of returning it.
        /// </summary>
        System.Collections.IEnumerator InvokeCR(string url, Drarorel.Collections.HeaderTable headers, byte[] inputBytes, Action<Message> callback);
        Message Invoke(Drarorel.Runtime.Services.IServer server, Drarorel.Collections.HeaderTable headers, byte[] inputBytes, Drarorel.Communication.ConnectionFallbackData fallbackData);
        Message InvokeHandler(Drarorel.Runtime.Services.IServer server, Drarorel.Collections.HeaderTable headers, byte[] inputBytes, Drarorel.Communication.ConnectionFallbackData fallbackData);
    }
}
namespace Drarorel.Net
{
    public interface ICommunicatorSettings
    {
        ConnectionStatus ConnectionStatus
        {
            get;
        }

        int ProtocolVersion
        {
            get;
        }

        ContentFormat ContentFormat
        {
            get;
        }

        Drarorel.Principal.ConnectionType ConnectionType
        {
            get;
        }

        Drarorel.Runtime.Services.IServer CurrentServer
        {
            get;
        }

        Drarorel.Runtime.Services.IServer EventServer
        {
            get;
        }
        void ResetConnections(Drarorel.Runtime.ResetFlags flags);
        /// <summary>
        /// preferedConnectionType defaults to ConnectionType.Unknown (2), not to that enum's zero
        /// value, Http. establishConnection defaults to false.
        /// </summary>
        void Update(Drarorel.Principal.ServerDescriptor server, bool sessionChanged, bool establishConnection = false, Drarorel.Principal.ConnectionType preferedConnectionType = Drarorel.Principal.ConnectionType.Unknown);
        ConnectionStatus WaitForNextEnsure(Drarorel.Net.ICommunicationProvider provider);
    }
}
namespace Drarorel.Net
{
    public interface IConnectionContext
    {
        bool IsConnected
        {
            get;
        }

        int Handle
        {
            get;
        }

        /// <summary>
        /// Session has a setter here, as it also does on IServiceHandler.
        /// </summary>
        Drarorel.Principal.ISession Session
        {
            get; set;
        }
        void Close();
        void Send(int version, Drarorel.Runtime.Services.ServiceResponse response);
        string ToStatusString();
    }
}
namespace Drarorel.Net
{
    public interface IHandler : Drarorel.Runtime.IPoolable, IDisposable
    {
        object Context
        {
            get;
        }

        DateTime CreateTime
        {
            get;
        }

        string IpAddress
        {
            get;
        }

        DateTime LoadTime
        {
            get;
        }
        Drarorel.Collections.HeaderTable RequestHeaders
        {
            get;
        }
        Drarorel.Collections.HeaderTable ResponseHeaders
        {
            get;
        }
        void SetError(Drarorel.Runtime.Services.ServiceErrorType type, string code, string message = null, Exception e = null);
        string this[string key]
        {
            get;
        }
        /// <summary>
        /// ToString is redeclared and gains a bool overload. Since every class inherits a public
        /// object.ToString, the parameterless member is satisfied even without an override.
        /// </summary>
        string ToString();
        string ToString(bool include);
        Uri Uri
        {
            get;
        }

        string UserAgent
        {
            get;
        }

        bool Disposed
        {
            get;
        }
        void LoadRequest(DateTime createTime, Drarorel.BinaryStream stream, Object context);
        long GetOrderHashCode();
    }
}
namespace Drarorel.Net.Sockets
{
    public enum OpCodes : byte
    {
        Message = 0,
        ServerMessage = 1,
        Ping = 2,
        /// <summary>
        /// Ping and Pong share the value 2, so a received op code 2 is the same enum value under
        /// either name, and ToString may print either.
        /// </summary>
        Pong = 2,
        Events = 3,
        HandlerMessage = 4,
        // The client's names of the server ping (answered with a pong) and of the handler frame.
        LatencyPing = Ping,
        Handler = HandlerMessage
    }
}
namespace Drarorel.Net
{
    /// <summary>
    /// Lists IHandler's base interfaces again, which C# allows, and adds format, version, request,
    /// response and error members. Version and Error can be set.
    /// </summary>
    public interface IServiceHandler : Drarorel.Net.IHandler, Drarorel.Runtime.IPoolable, IDisposable
    {
        ContentFormat Format
        {
            get;
        }

        int Version
        {
            get; set;
        }

        bool HasRequestMethod
        {
            get;
        }

        Drarorel.Collections.CustomTable Parameters
        {
            get;
        }

        Drarorel.Principal.ISession Session
        {
            get; set;
        }

        Drarorel.Runtime.Services.ServiceRequest Request
        {
            get;
        }

        Drarorel.Runtime.Services.ServiceError Error
        {
            get; set;
        }

        Drarorel.Runtime.Services.ServiceResponse Response
        {
            get;
        }

    }
}
namespace Drarorel.Plugins
{
    public interface IPlugin
    {
        string Name
        {
            get;
        }

        int Version
        {
            get;
        }
        void OnTimer();
        void OnRegister();
        /// <summary>
        /// OnPrepare receives the ApplicationContext, while OnRegister and OnTimer take no
        /// arguments.
        /// </summary>
        void OnPrepare(Drarorel.Runtime.ApplicationContext context);
    }
}
namespace Drarorel.Principal
{
    [Serializable]
    public enum ConnectionType : byte
    {
        Http = 0,
        Tcp = 1,
        /// <summary>
        /// Unknown is 2, so default(ConnectionType) is Http (0), not Unknown.
        /// ICommunicatorSettings.Update names Unknown explicitly as its default.
        /// </summary>
        Unknown = 2,
        // The server manager builds endpoints only for Http and Tcp: the game and room connections
        // prefer the socket, the personal one (the retry after a failed game connection) is HTTP.
        Game = Tcp,
        Room = Tcp,
        Personal = Http
    }
}
