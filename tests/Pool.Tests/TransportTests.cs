/*
 * Runs a framework application against loopback stubs that stand in for its servers, and checks
 * what reaches the wire and what comes back. The main test loads TestApp, then for each step
 * starts a call or changes the server descriptor and pumps the dispatcher on the test thread until
 * the expected callback or event appears. HttpListenerStub parses each keep-alive HTTP request and
 * the client's header-line-plus-JSON body, records it for the assertions, and answers pings, comet
 * polls and errors. FrameListenerStub answers the same calls in length-prefixed frames once the
 * channel moves to TCP. Two smaller tests call ClientCommunicationProvider directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Drarorel;
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Diagnostics;
using Drarorel.Framework.Core.Runtime.Events;
using Drarorel.Net;
using Drarorel.Net.Services;
using Drarorel.Plugins;
using Drarorel.Principal;
using Drarorel.Results;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Runtime.Tasks;
using Xunit;
using ApplicationStatus = Drarorel.Runtime.ApplicationStatus;
using ResetFlags = Drarorel.Runtime.ResetFlags;

namespace Pool.Tests
{
    /// <summary>
    /// The framework's transport: a service proxy's call goes through ServiceBase, the invoker,
    /// ServiceUtil's framing, ClientCommunicationProvider and the HTTP polyfills over a real
    /// socket to a small HTTP/1.1 listener on 127.0.0.1, the comet long-poll of the server
    /// manager brings the listener's event to the event consumer, and the same call then goes
    /// over the TCP transport. The application and its server manager are process-wide, so
    /// everything runs in one test, on its own after the parallel tests.
    /// </summary>
    [CollectionDefinition("Transport", DisableParallelization = true)]
    public class TransportCollection { }

    [Collection("Transport")]
    public class TransportTests
    {
        [Fact]
        public void ServiceCallAndCometEventTravelOverTheLoopbackSocket()
        {
            using (var server = new HttpListenerStub())
            {
                // The gateway path must not contain "/events/", because the stub answers any such
                // path as a comet poll.
                string uri = "http://127.0.0.1:" + server.Port + "/gw/";
                // protocolVersion 40000 is the PV value asserted below and echoed in every stub
                // reply. The tcp entry points at the HTTP stub's port; the TCP step later supplies
                // its own descriptor instead.
                var app = new TestApp(
                    "<drarorel><communication protocolVersion='40000' contentFormat='json' preferredConnection='Http'>" +
                    "<connection autoReconnect='true' autoReconnectInterval='300' /><timeout enabled='true' connect='5000' request='20000' />" +
                    "<http uri='" + uri + "'><comet guardMinDelayMilis='1000' /></http>" +
                    "<tcp uri='tcp://127.0.0.1:" + server.Port + "' /></communication></drarorel>");
                // Load is inside the try so that Unload runs even if loading fails partway.
                try
                {
                    ApplicationManager.Load(app);

                    // The server manager connects and pings the configured server (testOK, 200).
                    Assert.True(app.PumpUntil(() => ContextContainer.CommunicatorSettings.ConnectionStatus == ConnectionStatus.Online, 15000));
                    // Requests returns a snapshot, so searching it does not race with the serving
                    // threads that append to it.
                    Assert.Contains(server.Requests, r => r.HttpHeaders.ContainsKey("testOK"));

                    CompletionArgs<StringResult> result = null;
                    // The selector is evaluated per call, so this one proxy follows the current
                    // server after the descriptor updates below.
                    var room = new RoomService { ServerSelector = s => ContextContainer.CommunicatorSettings.CurrentServer };
                    room.Ping("hello", args => result = args);

                    Assert.True(app.PumpUntil(() => result != null, 15000));
                    Assert.Null(result.Error);
                    // The stub pulls "hello" out of the ["hello"] payload and answers pong:hello.
                    Assert.Equal("pong:hello", result.Result.Value);
                    HttpListenerStub.Request call = server.Requests.Find(r => r.Method == "Room.Ping");
                    Assert.Equal("[\"hello\"]", call.Payload);
                    Assert.Equal("40000", call.Headers["PV"]);
                    // SI carries SessionContext.SessionID, registered in OnPrepare.
                    Assert.Equal("session-1", call.Headers["SI"]);

                    // An error the server reports comes back as the call's ServiceError.
                    result = null;
                    // The stub answers "fail" with error type 50 instead of a result.
                    room.Ping("fail", args => result = args);
                    Assert.True(app.PumpUntil(() => result != null, 15000));
                    Assert.Equal(ServiceErrorType.Application, result.Error.Type);
                    Assert.Null(result.Result);
                    // OnNetError records each failure in order, so the first entry is this call.
                    Assert.Equal("Room.Ping", app.NetErrors[0].Method);

                    // A call after its connection was closed (as a log-in or a restart closes it) waits for the
                    // server manager to connect again, and goes through.
                    ContextContainer.CommunicatorSettings.CurrentServer.CloseConnection();
                    // Cleared so the wait below sees this call's callback, not the previous one.
                    result = null;
                    room.Ping("again", args => result = args);
                    Assert.True(app.PumpUntil(() => result != null, 15000));
                    Assert.Null(result.Error);

                    // The channel server from a connect result carries the comet endpoint.
                    server.PendingEvent = "{\"eventID\":7,\"time\":1424089534637,\"type\":5,\"data\":{\"text\":\"hi\"}}";
                    // Gateway URI, comet URI under /events/, a two-second interval and channel id
                    // c1; the poll assertions below expect CI=c1 and CT=2.
                    var descriptor = new ServerDescriptor(new[] { new ServerEntity(uri, "http://127.0.0.1:" + server.Port + "/events/", TimeSpan.FromSeconds(2), "c1") });
                    ContextContainer.CommunicatorSettings.Update(descriptor, true, false);

                    // The stub hands PendingEvent to the next poll only once and gzips that reply,
                    // so this also covers decompression and event parsing.
                    Assert.True(app.PumpUntil(() => app.Consumer.Received.Count > 0, 15000));
                    Event received = app.Consumer.Received[0];
                    Assert.Equal(7, received.EventID);
                    Assert.Equal((short)5, received.Type);
                    Assert.Equal((byte)1, app.Consumer.ServerTypeID);
                    // Find returns the first recorded poll; CI and CT are already set on it.
                    HttpListenerStub.Request poll = server.Requests.Find(r => r.Path.Contains("/events/"));
                    Assert.Equal("c1", poll.Headers["CI"]);
                    Assert.Equal("2", poll.Headers["CT"]);

                    // A descriptor with only a tcp:// entry moves the channel to the TCP transport:
                    // frames of [24-bit length, opcode] around the same header line and JSON.
                    using (var tcp = new FrameListenerStub())
                    {
                        // This entry has no comet URI, unlike the HTTP one above.
                        var tcpDescriptor = new ServerDescriptor(new[] { new ServerEntity("tcp://127.0.0.1:" + tcp.Port, TimeSpan.FromSeconds(20)) });
                        ContextContainer.CommunicatorSettings.Update(tcpDescriptor, true, false, ConnectionType.Tcp);
                        // The URI check keeps an Online status left from the HTTP server from
                        // passing for the TCP connection.
                        Assert.True(app.PumpUntil(() => ContextContainer.CommunicatorSettings.CurrentServer.Uri.StartsWith("tcp") && ContextContainer.CommunicatorSettings.ConnectionStatus == ConnectionStatus.Online, 15000));

                        result = null;
                        room.Ping("frame", args => result = args);
                        Assert.True(app.PumpUntil(() => result != null, 15000));
                        Assert.Null(result.Error);
                        // FrameListenerStub extracts "frame" from the framed payload the same way
                        // the HTTP stub does.
                        Assert.Equal("pong:frame", result.Result.Value);
                    }
                }
                finally
                {
                    // Unloading resets the process-wide application and server manager.
                    ApplicationManager.Unload();
                }
            }
        }

        /// <summary>
        /// A keep-alive HTTP/1.1 server: each request is read by Content-Length and answered with
        /// 200 and the client's framing (header line, CRLF, JSON).
        /// </summary>
        private sealed class HttpListenerStub : IDisposable
        {
            /// <summary>
            /// One parsed request. Headers holds the client's two-letter header line, for example
            /// RQ12|MNRoom.Ping gives RQ→12 and MN→Room.Ping.
            /// </summary>
            internal sealed class Request
            {
                public string Path;
                /// <summary>
                /// Case-insensitive because HTTP header names are.
                /// </summary>
                public Dictionary<string, string> HttpHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                public Dictionary<string, string> Headers = new Dictionary<string, string>();
                public string Payload;
                /// <summary>
                /// Null when the body carried no MN entry, as for pings and polls.
                /// </summary>
                public string Method { get { string m; return Headers.TryGetValue("MN", out m) ? m : null; } }
            }

            /// <summary>
            /// Port 0 lets the system pick a free port; Port reads it back after Start.
            /// </summary>
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly List<Request> requests = new List<Request>();
            /// <summary>
            /// Volatile because Dispose writes it on the test thread while serving threads read it.
            /// </summary>
            private volatile bool stopped;
            /// <summary>
            /// Set by the test; the next comet poll takes it and clears it.
            /// </summary>
            public volatile string PendingEvent;

            public HttpListenerStub()
            {
                listener.Start();
                // Background threads so a blocked accept or read cannot keep the test process
                // alive.
                new Thread(Accept) { IsBackground = true }.Start();
            }

            public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

            public List<Request> Requests { get { lock (requests) return new List<Request>(requests); } }

            private void Accept()
            {
                try
                {
                    while (!stopped)
                    {
                        // Throws once Dispose stops the listener; the empty catch ends the loop.
                        Socket socket = listener.AcceptSocket();
                        new Thread(() => Serve(socket)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception)
                {
                }
            }

            private void Serve(Socket socket)
            {
                // The stream owns the socket, so leaving the using closes the connection.
                using (var stream = new NetworkStream(socket, true))
                {
                    try
                    {
                        // Keep-alive: one connection serves requests until the client closes it or
                        // the stub stops.
                        while (!stopped)
                        {
                            Request request = Read(stream);
                            // Null means the peer closed the connection or the body was cut short.
                            if (request == null) return;
                            lock (requests) requests.Add(request);
                            byte[] body = Encoding.UTF8.GetBytes(Answer(request));
                            // The event replies go out gzipped, as the client accepts.
                            string encoding = string.Empty;
                            if (request.Path.Contains("/events/") && request.HttpHeaders["Accept-Encoding"] == "gzip")
                            {
                                var packed = new MemoryStream();
                                // Disposing the GZipStream writes its final block; leaveOpen keeps
                                // packed readable for ToArray.
                                using (var gzip = new System.IO.Compression.GZipStream(packed, System.IO.Compression.CompressionLevel.Optimal, true)) gzip.Write(body, 0, body.Length);
                                body = packed.ToArray();
                                encoding = "Content-Encoding: gzip\r\n";
                            }
                            // Content-Length counts the compressed bytes when gzip was applied, so
                            // the client reads exactly the body.
                            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/x-json\r\n" + encoding + "Content-Length: " + body.Length + "\r\n\r\n");
                            stream.Write(head, 0, head.Length);
                            stream.Write(body, 0, body.Length);
                        }
                    }
                    catch (IOException)
                    {
                    }
                }
            }

            private string Answer(Request request)
            {
                // Echoes the request's RQ so the client can match reply to request; without one it
                // sends RQ0, e.g. RQ12 gives "RQ12|CE2|PV40000\r\n".
                string line = "RQ" + (request.Headers.ContainsKey("RQ") ? request.Headers["RQ"] : "0") + "|CE2|PV40000\r\n";
                // The connection ping gets an empty JSON object.
                if (request.HttpHeaders.ContainsKey("testOK")) return line + "{}";
                if (request.Path.Contains("/events/"))
                {
                    // Take-and-clear hands each pending event to exactly one poll.
                    string evt = PendingEvent;
                    PendingEvent = null;
                    // With nothing pending, the poll is held half a second before an empty list
                    // goes back, so the client's polling loop is not answered at once.
                    if (evt == null) Thread.Sleep(500);
                    return line + "{\"events\":[" + evt + "]}";
                }
                if (request.Method == "Room.Ping")
                {
                    // Captures the single string argument, e.g. ["hello"] gives hello; a payload
                    // of any other shape gives an empty value.
                    string value = Regex.Match(request.Payload, "^\\[\"(.*)\"\\]$").Groups[1].Value;
                    if (value != "fail") return line + "{\"result\":{\"value\":\"pong:" + value + "\"}}";
                }
                // Unknown methods, and the "fail" ping, get application error type 50.
                return line + "{\"error\":{\"type\":50,\"message\":\"unknown method\"}}";
            }

            private static Request Read(Stream stream)
            {
                string first = ReadLine(stream);
                // End of stream before a request line means the client closed the connection.
                if (string.IsNullOrEmpty(first)) return null;
                // The client writes the absolute form: POST http://host:port/path HTTP/1.1; WWW writes the path alone.
                var request = new Request { Path = new Uri(new Uri("http://127.0.0.1/"), first.Split(' ')[1]).AbsolutePath };
                string header;
                // ReadLine returns "" for the blank line that ends the HTTP headers.
                while ((header = ReadLine(stream)).Length > 0)
                {
                    int colon = header.IndexOf(':');
                    // Splits at the first colon only, so values that contain colons stay whole; a
                    // repeated name keeps its last value.
                    request.HttpHeaders[header.Substring(0, colon).Trim()] = header.Substring(colon + 1).Trim();
                }

                // A body-less request (a GET) has no Content-Length and no header line.
                string length;
                var body = new byte[request.HttpHeaders.TryGetValue("Content-Length", out length) ? int.Parse(length) : 0];
                // Read may return fewer bytes than asked, so it loops until the body is full.
                for (int read = 0; read < body.Length;)
                {
                    int n = stream.Read(body, read, body.Length - read);
                    if (n <= 0) return null;
                    read += n;
                }

                string text = Encoding.UTF8.GetString(body);
                int end = text.IndexOf("\r\n", StringComparison.Ordinal);
                // No CRLF means no header line: Headers stays empty and Payload null.
                if (end < 0) return request;
                foreach (string entry in text.Substring(0, end).Split('|'))
                {
                    // Entries shorter than two characters are skipped; "CE2" gives CE→2.
                    if (entry.Length >= 2) request.Headers[entry.Substring(0, 2)] = entry.Substring(2);
                }
                request.Payload = text.Substring(end + 2);
                return request;
            }

            private static string ReadLine(Stream stream)
            {
                var line = new StringBuilder();
                int b;
                // Reads byte by byte so nothing past the line is consumed from the stream; CR
                // bytes are dropped and LF ends the line.
                while ((b = stream.ReadByte()) != -1 && b != '\n')
                {
                    if (b != '\r') line.Append((char)b);
                }
                // Null only when the stream ended before any byte; a blank line gives "".
                return b == -1 && line.Length == 0 ? null : line.ToString();
            }

            public void Dispose()
            {
                // The flag is set before Stop, so the accept loop's exception is expected and the
                // serving loops end.
                stopped = true;
                listener.Stop();
            }
        }

        /// <summary>
        /// The TCP server side: answers each Message frame with a Message frame carrying the
        /// request's RQ.
        /// </summary>
        private sealed class FrameListenerStub : IDisposable
        {
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

            public FrameListenerStub()
            {
                listener.Start();
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            Socket socket = listener.AcceptSocket();
                            new Thread(() => Serve(socket)) { IsBackground = true }.Start();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }) { IsBackground = true }.Start();
            }

            public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

            private static void Serve(Socket socket)
            {
                using (var stream = new NetworkStream(socket, true))
                {
                    try
                    {
                        // Four header bytes: a 24-bit little-endian length, then the opcode byte,
                        // which is not read.
                        var header = new byte[4];
                        while (ReadFully(stream, header))
                        {
                            // E.g. bytes 0x2A, 0x01, 0x00 give 42 + 256 = 298 payload bytes.
                            var payload = new byte[header[0] | header[1] << 8 | header[2] << 16];
                            if (!ReadFully(stream, payload)) return;
                            string text = Encoding.UTF8.GetString(payload);
                            // RQ is taken only at the start or after a '|', so "RQ" inside other
                            // text is not matched.
                            string rq = Regex.Match(text, "(^|\\|)RQ([0-9]+)").Groups[2].Value;
                            // Only frames whose header line names Room.Ping get a result;
                            // everything else gets "{}".
                            string json = text.Contains("MNRoom.Ping") ? "{\"result\":{\"value\":\"pong:" + Regex.Match(text, "\\[\"(.*)\"\\]").Groups[1].Value + "\"}}" : "{}";
                            byte[] body = Encoding.UTF8.GetBytes("RQ" + (rq.Length > 0 ? rq : "0") + "|CE2|PV40000\r\n" + json);
                            // The reply length goes out little-endian in three bytes, with 0 in
                            // the opcode byte.
                            stream.Write(new byte[] { (byte)body.Length, (byte)(body.Length >> 8), (byte)(body.Length >> 16), 0 }, 0, 4);
                            stream.Write(body, 0, body.Length);
                        }
                    }
                    catch (IOException)
                    {
                    }
                }
            }

            /// <summary>
            /// Returns false if the stream ends before the buffer is full.
            /// </summary>
            private static bool ReadFully(Stream stream, byte[] buffer)
            {
                for (int read = 0; read < buffer.Length;)
                {
                    int n = stream.Read(buffer, read, buffer.Length - read);
                    if (n <= 0) return false;
                    read += n;
                }
                return true;
            }

            public void Dispose()
            {
                // No stop flag here: Stop makes AcceptSocket throw, which ends the accept thread.
                listener.Stop();
            }
        }

        /// <summary>Records what the comet hands over.</summary>
        private sealed class RecordingConsumer : IEventConsumer
        {
            public readonly List<Event> Received = new List<Event>();
            public byte ServerTypeID;

            public int GetLastReceivedEventID(byte serverType)
            {
                // The last recorded event ID, or 0 when none, whatever the server type.
                lock (Received) return Received.Count == 0 ? 0 : Received[Received.Count - 1].EventID;
            }

            public void IncomingEvent(ReadOnlyCollection<Event> events, byte serverTypeID)
            {
                lock (Received)
                {
                    ServerTypeID = serverTypeID;
                    // Appended under the same lock as the reads above, in delivery order.
                    for (int i = 0; i < events.Count; i++) Received.Add(events[i]);
                }
            }

            public void RegisterPlugins(ReadOnlyCollection<IPlugin> values)
            {
            }
        }

        /// <summary>The session the calls carry; the game layer itself is not part of this test.</summary>
        private sealed class SessionContext : IGameContext
        {
            public GameContextSetup Setup { get { return null; } }
            public long GuestID { get { return 0; } }
            public long UserIndex { get { return 1; } }
            public string SessionID { get { return "session-1"; } }
            public string Name { get { return "SessionContext"; } }
            public bool TimerEnabled { get { return false; } }
            public int TimerIntervalMilis { get { return 0; } }
            public void OnTimer() { }
            public void Init() { }
            public void Connect(Action onFinished = null) { }
            public void Connect(IConnectionSetup setup, Action onFinished = null) { }
            public void Disconnect() { }
            public void Reset() { }
            public void RegisterEvent<T>(short typeID, Action<DateTime, T> performHandler = null) where T : class, IEventData, new() { }
            /// <summary>
            /// Tasks are discarded; the game layer does not run here.
            /// </summary>
            public void AddTask(IAsyncTask task) { }
        }

        private sealed class TestApp : ApplicationFramework
        {
            private readonly string configXml;
            /// <summary>
            /// Returned from CreateDispatcher, so callbacks the framework queues run only when
            /// PumpUntil calls Dispatch.
            /// </summary>
            private readonly Dispatcher dispatcher = new Dispatcher();
            public readonly RecordingConsumer Consumer = new RecordingConsumer();

            public TestApp(string configXml)
            {
                this.configXml = configXml;
            }

            /// <summary>The test thread is the main thread: it runs the dispatched callbacks.</summary>
            public bool PumpUntil(Func<bool> condition, int timeoutMillis)
            {
                // With a 15000 ms timeout and 20 ms sleeps this is at most about 750 rounds, each
                // running queued callbacks before checking the condition.
                var watch = System.Diagnostics.Stopwatch.StartNew();
                while (watch.ElapsedMilliseconds < timeoutMillis)
                {
                    dispatcher.Dispatch();
                    if (condition()) return true;
                    Thread.Sleep(20);
                }
                return false;
            }

            /// <summary>
            /// Keeps start-up from logging a user in; the test needs only the connection.
            /// </summary>
            protected override bool ConnectUserOnAppStart { get { return false; } }

            protected override void OnPrepare(ApplicationContext context)
            {
                base.OnPrepare(context);
                context.RegisterInstance<IGameContext>(LocatorMode.SingleInstance, () => new SessionContext(), null);
                // Returns the existing Consumer field, so the test reads the same instance the
                // framework delivers to.
                context.RegisterInstance<IEventConsumer>(LocatorMode.SingleInstance, () => Consumer, null);
            }

            protected override Drarorel.Threading.IDispatcher CreateDispatcher() { return dispatcher; }

            protected override ICommunicatorSettings CreateCommunicatorSettings() { return CommunicatorSettings.Create(); }

            protected override void LoadConfiguration(out string configXml, out string persistedDataPath,
                out string cacheDataPath, out string dataPath, out string streamingAssetsPath)
            {
                configXml = this.configXml;
                // Persisted and data paths share one temp folder, with the cache beneath it.
                persistedDataPath = dataPath = Path.Combine(Path.GetTempPath(), "pool-transport-tests");
                cacheDataPath = Path.Combine(persistedDataPath, "cache");
                streamingAssetsPath = null;
            }

            protected override void OnWriteMessage(ClientLogMessage logMessage) { }
            protected override void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus) { }
            protected override void OnApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus) { }
            protected override bool TryRestoreSessionOnResume() { return false; }
            protected override void OnRegisterPlugins(ApplicationContext context) { }
            protected override void OnStartFinished() { }
            protected override void OnReset(ResetFlags flags) { }

            public readonly List<NetErrorArgs> NetErrors = new List<NetErrorArgs>();

            /// <summary>The game's error handling: record the error, no retry.</summary>
            protected override void OnNetError(NetErrorArgs args)
            {
                NetErrors.Add(args);
                args.Resolve(false);
            }
        }

        [Fact]
        public void InvokeOnAUrlThatIsNotHttp_ThrowsInsteadOfLoopingForever()
        {
            var provider = new Drarorel.Net.Communication.ClientCommunicationProvider();
            // Run on the pool so a call that never returns cannot block the test thread past the
            // timeout.
            var call = System.Threading.Tasks.Task.Run(() => provider.Invoke("ftp://127.0.0.1/manifest.txt", new HeaderTable(), null));

            // Waiting on a continuation completes whether the call faults or not, without Wait
            // rethrowing the fault.
            Assert.True(call.ContinueWith(t => { }).Wait(30000));
            // Task.Exception is an AggregateException, so the thrown exception is its inner one.
            Assert.IsType<NotSupportedException>(call.Exception.InnerException);
        }

        [Fact]
        public void InvokeCRWithInputBytes_SendsThemAsTheBody()
        {
            using (var server = new HttpListenerStub())
            {
                var provider = new Drarorel.Net.Communication.ClientCommunicationProvider();
                Message? response = null;
                // The body is already framed: header line, CRLF, payload, the layout the stub's
                // Read splits.
                System.Collections.IEnumerator cr = provider.InvokeCR("http://127.0.0.1:" + server.Port + "/gw/", new HeaderTable(),
                    Encoding.UTF8.GetBytes("RQ1|MNRoom.Ping\r\n[\"body\"]"), m => response = m);

                // Stepped by hand as a coroutine runner would: the first step yields the WWW, the next
                // runs once it is no longer waiting.
                Assert.True(cr.MoveNext());
                var www = (UnityEngine.CustomYieldInstruction)cr.Current;
                // Polls the yielded WWW until the response has arrived, for at most 30 seconds.
                Assert.True(SpinWait.SpinUntil(() => !www.keepWaiting, 30000));
                // The second step handles the response, invokes the callback and ends the
                // coroutine.
                Assert.False(cr.MoveNext());

                Assert.Equal("[\"body\"]", server.Requests[0].Payload);
                Assert.Equal(HttpStatusCode.OK, response.Value.Code);
                // EndsWith because the response body begins with the stub's header line before the
                // JSON.
                Assert.EndsWith("pong:body\"}}", Encoding.UTF8.GetString(response.Value.Stream.ToArray()));
            }
        }
    }
}
