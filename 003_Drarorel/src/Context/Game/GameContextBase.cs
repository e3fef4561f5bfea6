/*
 * Base for game contexts that own a typed event consumer and a list of deferred asynchronous
 * tasks. The constructor registers the consumer as the singleton IEventConsumer, routes unknown
 * event types to a warning log, and schedules the consumer's own timer through ContextContainer.
 * OnTimer moves tasks that report themselves scheduled onto the worker queue. RegisterEvent maps
 * event type IDs to data classes on the consumer's locator.
 */
namespace Drarorel.Context.Game {
    using Drarorel.Collections;
    using Drarorel.Diagnostics;
    using Drarorel.Principal;
    using Drarorel.Serialization;
    using Drarorel.Statistics;
    using Drarorel.Utilities;
    using Drarorel.Net;
    using Drarorel.Net.Handlers;
    using System;
    using Drarorel.Runtime.Model;
    using Drarorel.Runtime;
    using Drarorel.Threading;
    using Drarorel.Runtime.Tasks;
    using Drarorel.Runtime.Events;
    
    /// <summary>
    /// Provides global context accessible to all <see cref="IGameContext"/> .
    /// </summary>
    public abstract class GameContextBase<TEventConsumer> : IGameContextBase where TEventConsumer : EventConsumerBase, new() {

        protected TEventConsumer eventConsumer;
        public TrafficStatistics trafficStatistics;
        /// <summary>
        /// Tasks waiting for IsScheduled to become true. AddTask fills it and ExecuteTasks drains
        /// it.
        /// </summary>
        private Collection<IAsyncTask> asyncTasks;
        
        protected GameContextBase()
            : base() {
            
            this.trafficStatistics = new TrafficStatistics();
            this.asyncTasks = new Collection<IAsyncTask>();

            // create event consumer here to prevent vurtial call chains in constructors
            var loc = (Drarorel.Runtime.Models.Locator)ContainerProvider.Get<IInstanceLocator>(true);
            // One consumer, kept as a singleton under IEventConsumer, where the comet looks it up.
            loc.Register<Drarorel.Framework.Core.Runtime.Events.IEventConsumer, TEventConsumer>(LocatorMode.Singleton, () => new TEventConsumer(), null);
            eventConsumer = InstanceProvider.Get<TEventConsumer>();
            // Any event whose type ID has no registered data class goes to
            // UnregistredEventInternal, which only logs a warning.
            eventConsumer.Locator.RegisterEventUnregisteredPerformHandler(UnregistredEventInternal);
            
            // The consumer gets its own timer, with its first tick 1000 ms later than its
            // interval. This constructor does not register the game context's own timer.
            ContextContainer.Register(this.eventConsumer, 1000);
        }

        public bool TimerEnabled
        {
            get { return true; }
        }

        public abstract int TimerIntervalMilis { get; }

        /// <summary>
        /// Nothing by default; a context that loads stored data at start overrides it.
        /// </summary>
        public virtual void OnApplicationStart() {
        }
        
        public string Name {
            get { return "GameContext"; }
        }

        internal TEventConsumer EventConsumer {
            get { return this.eventConsumer; }
        }

        public void OnApplicationStop() {
        }
        
        public virtual void OnApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus) {
        }

        public virtual void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus) {
        }
        
        public void OnTimer() {
            ExecuteTasks();
        }
        
        /// <summary>
        /// Adds the specified task.
        /// </summary>
        public void AddTask(IAsyncTask task) {
            // Null tasks are dropped without a message.
            if (task != null) {
                this.asyncTasks.Add(task);
            }
        }

        /// <summary>
        /// Enqueues the queued asyncromous tasks that are scheduled and removes them from the queue.
        /// </summary>
        protected virtual void ExecuteTasks() {
            if (this.asyncTasks.IsNullOrEmpty()) {
                return;
            }

            // Walking backward lets RemoveAt delete the current task without shifting the tasks
            // not yet visited.
            for (int i = this.asyncTasks.Count - 1; i > -1; i--) {
                try {
                    IAsyncTask task = this.asyncTasks[i];
                    // A task that is not yet scheduled stays in the list and is checked again on
                    // the next tick. If IsScheduled throws, the task also stays and is retried.
                    if (task.IsScheduled()) {
                        // The local task is captured so each queued action performs its own task.
                        // Perform runs later on a worker, so its failures are not caught by this
                        // try/catch.
                        WorkerFactory.Enqueue("gameContext.asyncTask", new Action(() => task.Perform()));
                        this.asyncTasks.RemoveAt(i);
                    }
                }
                catch (Exception ex) {
                    Logger.WriteError(ex, "GameContextBase.ExecuteTasks", null);
                }
            }
        }

        public void RegisterEvent<T>(short typeID, Action<DateTime, T> performHandler = null) where T : class, IEventData, new() {
            // Maps typeID to data class T on the consumer's locator; performHandler may be left
            // null.
            this.eventConsumer.Locator.Register<T>(typeID, performHandler);
        }

        private void UnregistredEventInternal(DateTime dateTime, Unknown unknown, short type) {
            Logger.WriteWarning("GameContextBase.UnregistredEvent", "Unregistred event of type " + type + " received! EventData: " + (unknown == null ? "null" : unknown.ToString()));
        }

        public virtual void Reset() {
            // Only the event consumer is reset; the pending task list is left as it is.
            this.eventConsumer.Reset();
        }
    }
}
