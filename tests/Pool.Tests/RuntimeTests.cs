/*
 * Tests the framework runtime: starting an application through ApplicationManager with its XML
 * config, ConfigManager sections, and the Dispatcher's hand-off from worker threads to the main
 * thread. It also covers ConnectionManager under concurrent use, BinaryFileCache eviction,
 * MultiWorker and JobEntry internals, ConnectionMonitor, the service locator and ServiceResponse.
 * ConfigManager, ApplicationManager and the locators are process-wide, so the assembly turns off
 * test parallelization. Each test that calls ConfigManager.Init or ApplicationManager.Load clears
 * it again in a finally block. TestApp supplies the hooks the application core calls at start,
 * while Answering and ComponentsLocator open framework interfaces and registrations to the tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using Drarorel;
using Drarorel.Configuration;
using Drarorel.Core;
using Drarorel.Diagnostics;
using Drarorel.Diagnostics.Configuration;
using Drarorel.Net;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Threading;
using Drarorel.Utilities;
using Xunit;

// The framework's application, locators and settings are process-wide: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pool.Tests
{
    /// <summary>
    /// The framework's runtime: the application object started by ApplicationManager, the
    /// configuration read by ConfigManager and the Logger feeding the log writer. ConfigManager is
    /// process-wide, so these tests share one class and run one after another.
    /// </summary>
    public class RuntimeTests
    {
        /// <summary>
        /// A small config under the framework root: settings with a string and a comma list, a
        /// named game section, and diagnostics with file logging off and a removal age in
        /// d.hh:mm:ss form.
        /// </summary>
        private const string ConfigXml =
            "<drarorel>" +
            "<settings><add key='greeting' value='hello' /><add key='ports' value='80, 443' /></settings>" +
            "<game><add key='level' value='7' /></game>" +
            "<diagnostics debugSDK='true'><file enabled='false' removeOlder='2.00:00:00' /></diagnostics>" +
            "</drarorel>";

        [Fact]
        public void ApplicationManager_StartsTheApplicationWithTheConfigItLoadsAndLogsThroughTheWriter()
        {
            // The client's own platform config, as the host copies it from Resources.
            string configXml = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "platform_local.xml.txt"));
            // The data path is a fixed temp folder, which TestApp hands back from
            // LoadConfiguration.
            var app = new TestApp(configXml, Path.Combine(Path.GetTempPath(), "pool-runtime-tests"));
            try
            {
                ApplicationManager.Load(app);

                // Create read the XML through LoadConfiguration into ConfigManager.
                Assert.Same(app, ApplicationManager.Main);
                // These values come from the platform_local file in Resources, not from ConfigXml.
                Assert.Equal("http://127.0.0.1:8090/cdn/", ConfigManager.GetSection<ConfigSection>().GetValue<string>("cdn.uri", null));
                Assert.Equal("http://127.0.0.1:8090/gw/", CommunicationSection.Instance.HttpUri);
                Assert.False(DiagnosticsSection.Instance.FileEnabled);
                // Start ran the framework's status steps up to Initialized.
                Assert.Equal(new[] { ApplicationStatus.Initializing, ApplicationStatus.Initialized }, app.Statuses.ToArray());

                Logger.WriteWarning("RuntimeTests", "written through the logger");
                // The message may reach OnWriteMessage after WriteWarning returns, so the test
                // polls TestApp's record by header instead of checking at once.
                ClientLogMessage message = app.WaitForMessage("RuntimeTests");
                Assert.NotNull(message);
                Assert.Equal(LogMessageType.Warning, message.Type);
                Assert.Equal("written through the logger", message.Message);
            }
            finally
            {
                // Unload and Clear run even when an assertion fails, so later tests start with no
                // application and no config.
                ApplicationManager.Unload();
                ConfigManager.Clear();
            }
        }

        [Fact]
        public void ConfigSection_ConvertsEntriesAndFallsBackToTheDefault()
        {
            ConfigManager.Init(ConfigXml, "/tmp/app", null, null, null);
            try
            {
                ConfigSection settings = ConfigManager.GetSection<ConfigSection>();
                Assert.Equal("hello", settings.GetValue<string>("greeting", null));
                // The ports value "80, 443" converts to an int array, tolerating the space after
                // the comma.
                Assert.Equal(new[] { 80, 443 }, settings.GetValue<int[]>("ports", null));
                Assert.Equal(5, settings.GetValue("missing", 5));
                Assert.Equal(7, ConfigUtil.GetDefaultSection("game").GetValue("level", 0));
                Assert.True(DiagnosticsSection.Instance.DebugSDK);
                // removeOlder "2.00:00:00" is read as a TimeSpan of two days.
                Assert.Equal(TimeSpan.FromDays(2), DiagnosticsSection.Instance.FileRemoveOlder);
                // A named section that the XML lacks is no section at all.
                Assert.Null(ConfigUtil.GetDefaultSection("shop"));
                Assert.Throws<ApplicationException>(() => ConfigUtil.GetDefaultSection("shop", true));
                // logDir is absent from ConfigXml, so the default "logs" is joined onto the
                // application root given to Init.
                Assert.Equal(Path.Combine("/tmp/app", "logs"), settings.GetApplicationPath("logDir", "logs"));
            }
            finally
            {
                ConfigManager.Clear();
            }
        }

        [Fact]
        public void ConfigManager_RejectsADocumentWithoutTheFrameworkRoot()
        {
            Assert.Throws<XmlException>(() => ConfigManager.Init("<config />", null, null, null, null));
            Assert.Throws<ArgumentNullException>(() => ConfigManager.Init(string.Empty, null, null, null, null));
        }

        [Fact]
        public void Dispatcher_RunsWorkFromOtherThreadsOnlyWhenTheMainThreadDispatches()
        {
            IDispatcher dispatcher = new Dispatcher();
            int ranOn = -1;
            // MainThreadExecute holds the worker until the action has run on the thread that calls
            // Dispatch.
            var worker = new Thread(() => dispatcher.MainThreadExecute(() => ranOn = Thread.CurrentThread.ManagedThreadId));
            worker.Start();

            // The worker waits until the main thread picks the work up.
            Assert.False(worker.Join(200));
            // ranOn still being -1 shows the action did not run on the worker itself.
            Assert.Equal(-1, ranOn);

            var watch = System.Diagnostics.Stopwatch.StartNew();
            // The test thread plays the main thread and pumps Dispatch; the five-second cap keeps
            // a hang from stalling the run.
            while (worker.IsAlive && watch.ElapsedMilliseconds < 5000)
            {
                ((Dispatcher)dispatcher).Dispatch();
                Thread.Sleep(10);
            }

            Assert.False(worker.IsAlive);
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, ranOn);
        }

        [Fact]
        public void Dispatcher_HandsAnErrorOnTheMainThreadBackToTheWaitingCaller()
        {
            IDispatcher dispatcher = new Dispatcher();
            Exception caught = null;
            var worker = new Thread(() =>
            {
                try
                {
                    // The action throws on the dispatching thread, and the worker gets back an
                    // exception wrapping it, so the test checks InnerException's type.
                    dispatcher.MainThreadExecute(() => { throw new InvalidOperationException("boom"); });
                }
                catch (Exception ex)
                {
                    caught = ex;
                }
            });
            worker.Start();

            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (worker.IsAlive && watch.ElapsedMilliseconds < 5000)
            {
                ((Dispatcher)dispatcher).Dispatch();
                Thread.Sleep(10);
            }

            Assert.IsType<InvalidOperationException>(caught.InnerException);
        }

        [Fact]
        public void ConnectionManager_ForgetsEveryRequestThatEndedWhileOthersBeganAndEndedOnOtherThreads()
        {
            // The client's own config, whose timeouts are on: every request's begin is watched until its end.
            ConfigManager.Init(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "platform_local.xml.txt")), "/tmp/app", null, null, null);
            try
            {
                Assert.True(CommunicationSection.Instance.TimeoutEnabled);
                var errors = new System.Collections.Concurrent.ConcurrentBag<Exception>();
                var threads = new List<Thread>();
                for (int t = 0; t < 4; t++)
                {
                    threads.Add(new Thread(() =>
                    {
                        // Four threads each begin and end 20,000 requests, 80,000 pairs in all, so
                        // begins and ends from different threads interleave on the shared monitor.
                        for (int i = 0; i < 20000; i++)
                        {
                            var request = new Drarorel.Net.Http.TcpClientWrap();
                            try
                            {
                                Drarorel.Net.Http.ConnectionManager.OnBeginAction(request, 60000);
                                Drarorel.Net.Http.ConnectionManager.OnEndAction(request);
                            }
                            catch (Exception ex)
                            {
                                errors.Add(ex);
                            }
                        }
                    }));
                }
                threads.ForEach(t => t.Start());
                threads.ForEach(t => t.Join());

                Assert.Empty(errors);
                // A request still watched after its end would be timed out later, closing its connection under the next request.
                var watched = (System.Collections.ICollection)typeof(Drarorel.Net.Http.ConnectionManager)
                    .GetField("monitoredClients", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
                // monitoredClients is private and static, so it is read by reflection; a count of
                // 0 means each end removed the entry its own begin added.
                Assert.Equal(0, watched.Count);
            }
            finally
            {
                ConfigManager.Clear();
            }
        }

        /// <summary>
        /// The application object as a host would write it: the configuration comes from a string,
        /// and status changes and log messages are recorded.
        /// </summary>
        private sealed class TestApp : ApplicationFrameworkCore
        {
            private readonly string configXml;
            private readonly string dataPath;
            /// <summary>
            /// One dispatcher instance is kept, so CreateDispatcher returns the same object each
            /// time it is asked.
            /// </summary>
            private readonly Dispatcher dispatcher = new Dispatcher();
            /// <summary>
            /// Locked both when OnWriteMessage adds and when WaitForMessage searches, since the two
            /// can run on different threads.
            /// </summary>
            private readonly List<ClientLogMessage> messages = new List<ClientLogMessage>();
            public readonly List<ApplicationStatus> Statuses = new List<ApplicationStatus>();

            public TestApp(string configXml, string dataPath)
            {
                this.configXml = configXml;
                this.dataPath = dataPath;
            }

            /// <summary>
            /// Returns the first recorded message with the given header, checking every 20 ms, or
            /// null once ten seconds pass.
            /// </summary>
            public ClientLogMessage WaitForMessage(string header)
            {
                var watch = System.Diagnostics.Stopwatch.StartNew();
                while (watch.ElapsedMilliseconds < 10000)
                {
                    lock (messages)
                    {
                        ClientLogMessage found = messages.Find(m => m.Header == header);
                        if (found != null)
                        {
                            return found;
                        }
                    }

                    // The sleep is outside the lock, so OnWriteMessage is not blocked while the
                    // test waits.
                    Thread.Sleep(20);
                }

                return null;
            }

            protected override IDispatcher CreateDispatcher()
            {
                return dispatcher;
            }

            protected override ICommunicatorSettings CreateCommunicatorSettings()
            {
                return CommunicatorSettings.Create();
            }

            /// <summary>
            /// Persisted data and data both use the test folder, with the cache in its cache
            /// subfolder, and there is no streaming assets path.
            /// </summary>
            protected override void LoadConfiguration(out string configXml, out string persistedDataPath,
                out string cacheDataPath, out string dataPath, out string streamingAssetsPath)
            {
                configXml = this.configXml;
                persistedDataPath = this.dataPath;
                cacheDataPath = Path.Combine(this.dataPath, "cache");
                dataPath = this.dataPath;
                streamingAssetsPath = null;
            }

            protected override void OnWriteMessage(ClientLogMessage logMessage)
            {
                lock (messages)
                {
                    messages.Add(logMessage);
                }
            }

            protected override void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus)
            {
            }

            protected override void OnApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus)
            {
                // Records each new status in order; the first test expects Initializing then
                // Initialized after Load.
                Statuses.Add(newStatus);
            }

            protected override bool TryRestoreSessionOnResume()
            {
                return false;
            }

            protected override void OnRegisterPlugins(ApplicationContext context)
            {
            }

            protected override void OnStartFinished()
            {
            }

            protected override void OnReset(ResetFlags flags)
            {
            }
        }

        [Fact]
        public void BinaryFileCache_KeySetTwiceCountsAsNewestAndEvictionEnds_ClearAndAFailedLoadLeaveNothingStale()
        {
            // A fresh GUID-named folder per run keeps metadata from an earlier run from being read
            // back.
            string folder = Path.Combine(Path.GetTempPath(), "pool-binary-cache-" + Guid.NewGuid().ToString("N"));
            ConfigManager.Init(ConfigXml, folder, folder, null, null);
            try
            {
                // The cache metadata is written with the binary serializer, which the framework
                // registers at start; here it is registered in the provider's locator.
                CoreUtilitiesTests.Register(typeof(Drarorel.Serialization.Binary.BinaryBuilder));
                CoreUtilitiesTests.Register(typeof(Drarorel.Serialization.Binary.BinaryParser));

                // 100 bytes allowed; a second cache reads a (10) and c (50) back from the metadata.
                var first = new Drarorel.SDK.Caching.BinaryFileCache("BinaryCache", 100);
                first.Set("a", new Drarorel.Caching.BinaryCacheItem(new byte[10]));
                first.Set("c", new Drarorel.Caching.BinaryCacheItem(new byte[50]));
                // cache is built after first's two Sets, so its starting state is whatever first
                // left on disk.
                var cache = new Drarorel.SDK.Caching.BinaryFileCache("BinaryCache", 100);

                // a is set again, which makes it the newest; b (90) then needs the oldest, c, evicted.
                cache.Set("a", new Drarorel.Caching.BinaryCacheItem(new byte[10]));
                // The Set that needs an eviction runs on a task with a 30-second wait, so a hang
                // fails the test instead of blocking it.
                var set = System.Threading.Tasks.Task.Run(() => cache.Set("b", new Drarorel.Caching.BinaryCacheItem(new byte[90])));

                Assert.True(set.Wait(30000));
                Assert.False(set.Result.HasRuntimeError);
                // After the eviction the total is a 10 + b 90 = 100, exactly the limit, so nothing
                // else goes.
                Assert.False(cache.Has("c"));
                Assert.True(cache.Has("a"));
                Assert.True(cache.Has("b"));

                // The bytes set in this session count too: d (10) then needs the oldest, a, evicted.
                cache.Set("d", new Drarorel.Caching.BinaryCacheItem(new byte[10]));
                Assert.False(cache.Has("a"));
                Assert.True(cache.Has("d"));

                // Clear deletes a key with a dot in it too.
                cache.Set("a.png", new Drarorel.Caching.BinaryCacheItem(new byte[10]));
                Assert.False(cache.Clear().HasRuntimeError);
                Assert.False(cache.Has("a.png"));

                // p and q share one write time, so the load stops part-way at q; nothing stale is
                // counted then: q (10) and r (85) fit in 100 bytes.
                var metadata = new Drarorel.Collections.CustomTable();
                var time = DateTime.UtcNow;
                foreach (string key in new[] { "p", "q" })
                {
                    var entry = new Drarorel.Collections.CustomTable();
                    entry.Add("time", time);
                    entry.Add("size", 10);
                    metadata.Add(key, entry);
                }
                // The hand-written metadata goes where the next cache of this name reads it, so
                // that cache loads p and q.
                FileUtil.Write<Drarorel.Collections.CustomTable>("../BinaryCache/cache.dat", metadata, 0);
                var reloaded = new Drarorel.SDK.Caching.BinaryFileCache("BinaryCache", 100);
                reloaded.Set("q", new Drarorel.Caching.BinaryCacheItem(new byte[10]));
                // q 10 + r 85 = 95 fits only if p's 10 is not counted; with p counted the total
                // would be 105.
                reloaded.Set("r", new Drarorel.Caching.BinaryCacheItem(new byte[85]));
                Assert.True(reloaded.Has("q"));
                Assert.True(reloaded.Has("r"));
            }
            finally
            {
                ConfigManager.Clear();
                // The folder is deleted after Clear so that no later test reads this cache's
                // files.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void MultiWorker_SetToNoThreads_HandsTheItemsItsWorkersStillHeldToTheHandler()
        {
            var handled = new System.Collections.Concurrent.ConcurrentBag<string>();
            // Two worker threads; the handler adds to a concurrent bag because workers call it
            // from their own threads.
            MultiWorker<string> multi = WorkerFactory.CreateMulti<string>("runtime-tests-multi", handled.Add, 2);
            // Suspended, the workers leave the four enqueued items unhandled until the thread
            // count changes.
            multi.Suspend();
            for (int i = 0; i < 4; i++) multi.Enqueue(i, "item" + i);

            // SetThreads is non-public and invoked by reflection; with 0 threads all four held
            // items reach the bag before Invoke returns.
            typeof(MultiWorker<string>).GetMethod("SetThreads", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(multi, new object[] { 0 });

            string[] items = handled.ToArray();
            // Sorted because the order in which items reach the bag depends on the threads.
            Array.Sort(items);
            Assert.Equal(new[] { "item0", "item1", "item2", "item3" }, items);
        }

        [Fact]
        public void JobEntry_DisposedBeforeItsRun_NeitherRunsNorComesBack()
        {
            int runs = 0;
            // JobEntry is internal, so it is found by name and built through its non-public
            // constructor from a name, the counting action, null and a one-minute TimeSpan.
            Type type = typeof(WorkerFactory).Assembly.GetType("Drarorel.Threading.JobEntry", true);
            object entry = Activator.CreateInstance(type, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null,
                new object[] { "runtime-tests-job", (Action<object>)(state => runs++), null, TimeSpan.FromMinutes(1) }, null);
            ((IDisposable)entry).Dispose();

            // OnPerform runs after Dispose; the action must not be called and Priority must not be
            // positive.
            type.GetMethod("OnPerform", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(entry, null);

            Assert.Equal(0, runs);
            Assert.True((long)type.GetProperty("Priority").GetValue(entry) <= 0);
        }

        [Fact]
        public void ConnectionMonitor_MarksAConnectionDestroyedAfterAFailedCreationForTheSameServer()
        {
            // The proxy answers get_ID with -4242 and every other member with null.
            IServer server = Answering.Create<IServer>(name => name == "get_ID" ? (object)-4242 : null);
            var client = new Drarorel.Net.Http.TcpClientWrap();
            ConnectionMonitor.ServerConnection destroyed = null;
            var raised = new ManualResetEventSlim();
            Action<ConnectionMonitor.ServerConnection> onDestroyed = connection => { destroyed = connection; raised.Set(); };
            ConnectionMonitor.CommunicatorDestroyed += onDestroyed;
            try
            {
                // ConnectionManager.Pop registers a creation that failed with a null client.
                ConnectionMonitor.OnCommunicatorCreated(server, null);
                // A failed creation, a real creation and a destruction for the same server; the
                // destroyed event must carry the real client, not the null one.
                ConnectionMonitor.OnCommunicatorCreated(server, client);
                ConnectionMonitor.OnCommunicatorDestroyed(server, client);

                // The event may be raised on another thread, so the test waits on the reset event
                // for up to 30 seconds.
                Assert.True(raised.Wait(30000));
                Assert.Same(client, destroyed.client);
                Assert.True(destroyed.destroyed);
            }
            finally
            {
                // The handler is removed in finally, so the static event does not call into this
                // test later.
                ConnectionMonitor.CommunicatorDestroyed -= onDestroyed;
            }
        }

        [Fact]
        public void ServiceLocator_RegistersAServiceWithItsCodeAndServerSelector()
        {
            var locator = new ComponentsLocator();
            Func<IService, IServer> selector = service => null;
            locator.Register<IService>("game", 12, ServiceMethodFlags.None, selector);

            // The context registered for IService is found by its type through the locator's
            // components table.
            var context = (ServiceLocatorContext<IService>)locator.Find(typeof(IService));
            Assert.Equal("game", context.Name);
            Assert.Equal(12, context.Code);
            Assert.Same(selector, context.ServerSelector);
        }

        [Fact]
        public void ServiceResponse_ATypedResultReadFromTheWireCountsAsAResultUntilCleared()
        {
            var parser = new Drarorel.Serialization.Json.JsonParser();
            // The parser takes a version and the JSON text; the result object fills Item32, and
            // Error stays null.
            parser.Deserialize(0, "{\"error\":null,\"result\":{\"name\":\"tsid\",\"value\":12}}");
            var response = parser.To<ServiceResponse<Item32>>();

            Assert.Null(response.Error);
            Assert.Equal(12, response.Result.Value);
            Assert.True(response.HasResult);

            // Clear resets the response, so it no longer reports a result and Result becomes null.
            response.Clear();
            Assert.False(response.HasResult);
            Assert.Null(response.Result);
        }

        /// <summary>
        /// An interface whose calls are answered by name, for the framework's endpoint interfaces.
        /// </summary>
        public class Answering : System.Reflection.DispatchProxy
        {
            private Func<string, object> answer;

            public static T Create<T>(Func<string, object> answer)
            {
                // DispatchProxy.Create builds a type implementing T that routes every call to
                // Invoke; the answer function is set on the instance afterwards.
                T proxy = Create<T, Answering>();
                ((Answering)(object)proxy).answer = answer;
                return proxy;
            }

            protected override object Invoke(System.Reflection.MethodInfo method, object[] args)
            {
                // Only the method name is passed on, so property getters arrive as get_ names and
                // arguments are ignored.
                return answer(method.Name);
            }
        }

        /// <summary>
        /// The service locator with its registered contexts open to the test.
        /// </summary>
        private sealed class ComponentsLocator : Drarorel.Runtime.Services.ServiceLocator
        {
            public object Find(Type type)
            {
                // components is the locator's table of registered contexts, keyed by service type.
                return components.GetValue(type);
            }
        }
    }
}
