using System;
using Drarorel.Collections;
using Drarorel.Core;
using Drarorel.Diagnostics;
using Drarorel.Framework.Core.Runtime.Events;
using Drarorel.Principal;
using Drarorel.Runtime;
using Drarorel.Runtime.Events;
using Drarorel.Runtime.Tasks;
using Drarorel.Statistics;
using Drarorel.Threading;
using Drarorel.Utilities;

namespace Drarorel.Context.Game
{
    /// <summary>
    /// Base implementation for <see cref="IGameContext"/>
    /// </summary>
    /// <typeparam name="TEventConsumer">The type of the <see cref="IEventConsumer"/> associated</typeparam>
    public abstract class GameContextBase<TEventConsumer> : IGameContextBase, IContext
        where TEventConsumer : EventConsumerBase, new()
    {
        protected TEventConsumer eventConsumer;
        private Collection<IAsyncTask> asyncTasks;

        /// <summary>
        /// Application traffic statistics
        /// </summary>
        public TrafficStatistics trafficStatistics = new TrafficStatistics();

        public string Name
        {
            get { return "GameContext"; }
        }


        public bool TimerEnabled
        {
            get { return true; }
        }

        public abstract int TimerIntervalMilis { get; }


        /// <summary>
        /// The private event consumer associated with the game context
        /// </summary>
        internal TEventConsumer EventConsumer
        {
            get { return eventConsumer; }
        }

        protected GameContextBase()
        {
            asyncTasks = new Collection<IAsyncTask>();

            // first register the eventConsumer into Conatiner
            ContainerProvider.Instance.Register<IEventConsumer, TEventConsumer>(LocatorMode.Singleton, delegate() { return new TEventConsumer(); }, null);

            // ... and then access it via our mechanisms
            eventConsumer = InstanceProvider.TryGet<TEventConsumer>();

            // set up a command for a response we don't have a class or action for
            eventConsumer.Locator.RegisterEventUnregisteredPerformHandler(UnregistredEventInternal);

            // The event consumer gets its own timer with its first tick pushed back 1000 ms from
            // its interval.
            ContextContainer.Register(eventConsumer, 1000);
        }

		public void OnTimer()
		{
            ExecuteTasks();
		}

        public void AddTask(IAsyncTask task)
        {
            if (task != null)
            {
                lock (asyncTasks)
                {
                    asyncTasks.Add(task);
                }
            }
        }
        protected virtual void ExecuteTasks()
        {
            // Read without the lock as a quick exit; the full check happens under the lock below.
            if (CollectionUtil.IsNullOrEmpty(asyncTasks))
            {
                return;
            }

            lock (asyncTasks)
            {
                // Loop through the commands
                int count = asyncTasks.Count;
                // Iterating backwards keeps the remaining indexes valid after RemoveAt. Null
                // entries are dropped, and tasks that are not yet scheduled stay for a later tick.
                for (int i = count - 1; i > -1; i--)
                {
                    IAsyncTask task = asyncTasks[i];
                    try
                    {
                        if (task == null)
                        {
                            asyncTasks.RemoveAt(i);
                        }
                        else if (task.IsScheduled())
                        {
                            // schedule the task execution on a worker thread from a worker Pool
                            // this will guarantee that the remove will only be performed if the async method execution was scheduled properly
                            WorkerFactory.Enqueue("gameContext.asyncTask", new Action(delegate() { task.Perform(); }));
                            // Removal follows Enqueue, so if Enqueue throws the task stays in the
                            // list and is tried again on the next timer tick.
                            asyncTasks.RemoveAt(i);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteError(ex, "GameContextBase.ExecuteTasks", "Task: " + task);
                    }
                }
            }
        }


        /// <summary>
        /// Registers an event with the context's event processor
        /// </summary>
        /// <typeparam name="T">the <see cref="IEventData"/> event to be registered</typeparam>
        /// <param name="typeID">the id of the event</param>
        /// <param name="performHandler">the action to be taken when event arrives</param>
        public void RegisterEvent<T>(short typeID, Action<DateTime, T> performHandler = null) where T: class, IEventData, new()
        {
            eventConsumer.Locator.Register<T>(typeID, performHandler);
        }



        /// <summary>
        /// This method will log for any received command that was not registered in some way
        /// </summary>
        private void UnregistredEventInternal(DateTime date, Unknown data, short type)
        {
            Logger.WriteWarning("GameContextBase.UnregistredEvent", "Unregistred event of type " + type + " received! EventData: " + (data == null ? "null" : data.ToString()));
        }

        /// <summary>
        /// This should be called every time after a login -> this guarantees that the object is in a proper state before any subsequent requests are made
        /// </summary>
        public virtual void Reset()
        {
            eventConsumer.Reset();
        }
    }
}
