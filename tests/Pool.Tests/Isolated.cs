using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Threading;

namespace Pool.Tests
{
    /// <summary>
    /// A second whole program in the test process: its own copies of Pool, UnityEngine, Plugins, Example and
    /// Pool.Tests in a collectible load context (so its own statics, engine and framework objects), running a
    /// static method of Pool.Tests on its own thread. Everything else (System.*, xunit) is shared with the
    /// test's program, so pass only System types across (strings, numbers, a BlockingCollection&lt;string&gt;, an
    /// Action&lt;string&gt;).
    /// </summary>
    public sealed class Isolated
    {
        static readonly string[] OwnCopies = { "Pool", "UnityEngine", "Plugins", "Example", "Pool.Tests" };

        sealed class Context : AssemblyLoadContext
        {
            public Context(string name) : base(name, isCollectible: true) { }

            protected override Assembly Load(AssemblyName name)
            {
                if (Array.IndexOf(OwnCopies, name.Name) < 0) return null;   // the default context's copy
                return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
            }
        }

        Context context;
        readonly string name;
        readonly Thread thread;
        Exception failure;
        object result;

        Isolated(string typeName, string methodName, object[] args)
        {
            name = typeName + "." + methodName;
            context = new Context(name);
            Assembly tests = context.LoadFromAssemblyName(new AssemblyName("Pool.Tests"));
            MethodInfo method = tests.GetType(typeName, true).GetMethod(methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) throw new MissingMethodException(typeName, methodName);
            Context own = context;
            thread = new Thread(() =>
            {
                using (own.EnterContextualReflection())
                {
                    try { result = method.Invoke(null, args); }
                    catch (TargetInvocationException e) { failure = e.InnerException; }
                    catch (Exception e) { failure = e; }
                }
            });
            thread.IsBackground = true;
            thread.Name = "isolated " + name;
        }

        /// <summary>Runs the static method typeName.methodName(args) of Pool.Tests in a program of its own.</summary>
        public static Isolated Start(string typeName, string methodName, params object[] args)
        {
            var run = new Isolated(typeName, methodName, args);
            run.thread.Start();
            return run;
        }

        /// <summary>Is the method still running?</summary>
        public bool IsAlive { get { return thread.IsAlive; } }

        /// <summary>Waits for the method's end and rethrows what it threw; returns what it returned (a System type).</summary>
        public object Join(double seconds = 120)
        {
            if (!thread.Join(TimeSpan.FromSeconds(seconds))) throw new TimeoutException(name + " still runs after " + seconds + " s");
            if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
            return result;
        }

        /// <summary>Lets the program's copies go once the method has ended and nothing holds them.</summary>
        public void Unload()
        {
            if (context == null || thread.IsAlive) return;
            context.Unload();
            context = null;
        }
    }
}
