/*
 * Holds incoming controller events that some processor accepts, and hands them out only after the
 * state's transition-in has finished and while the FSM is not in a transition. Init builds the
 * preprocessor list and groups eventProcessors into priority buckets. TryProcessEvent queues
 * accepted events in processedEvents and, once the first transition-in is done, starts a
 * processing pass. Each pass first lets preprocessors discard events, then offers the remaining
 * events bucket by bucket; every handled or discarded event is removed from the queue and reported
 * to router through SetEventProcessed. On Destroy, queued NonPersistingControllerEvent entries are
 * reported and dropped, while other entries stay in the list.
 */
using System.Collections.Generic;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.ServerEventInterpret;
using Assets.Scripts.Pool.Controller.ServerEventRouter;
using Assets.Scripts.Pool.Controller.ServerEventPreProcessor;
using Assets.Scripts.Pool.View.Screen;
using Assets.Scripts.Utils;
using Drarorel.Diagnostics;

namespace Assets.Scripts.Pool.Controller.AppFsm
{
    public abstract class DeferringStateCtrl<TScreen> : AbstractStateCtrl<TScreen>
        where TScreen : AbstractViewScreen, new()
    {
        /// <summary>
        /// Set by the first TransitionInFinished; until then TryProcessEvent only queues events.
        /// </summary>
        private bool initialEventEmited;
        protected List<AbstractControllerEventPreprocessor> eventPreprocessors;
        /// <summary>
        /// Keyed by processor.Priority() and ordered by IntDescComparer; processors that share a
        /// priority keep their order from eventProcessors.
        /// </summary>
        protected SortedList<int, List<AbstractControllerEventProcessor>> bucketedProcessors;
        /// <summary>
        /// Holds events that were accepted but not yet handled; an entry leaves it when a processor
        /// handles it, a preprocessor discards it, or Destroy drops it as non-persisting.
        /// </summary>
        protected List<AbstractControllerEvent> processedEvents;
        /// <summary>
        /// Re-entrance guard: a call made while a pass is running only sets newProcessingTriggered,
        /// and one more full pass runs afterwards.
        /// </summary>
        private bool isProcessingInProgress;
        private bool newProcessingTriggered;


        protected DeferringStateCtrl()
        {
        }

        public override void Init()
        {
            base.Init();

            processedEvents = new List<AbstractControllerEvent>();

            InitPreprocessors();
            BucketProcessors();
        }

        /// <summary>
        /// The base list is empty, so PreprocessQueuedEvents does nothing unless a subclass adds
        /// preprocessors here.
        /// </summary>
        protected virtual void InitPreprocessors()
        {
            eventPreprocessors = new List<AbstractControllerEventPreprocessor>();
        }
        private void BucketProcessors()
        {
            bucketedProcessors = new SortedList<int, List<AbstractControllerEventProcessor>>(new IntDescComparer());
            foreach (AbstractControllerEventProcessor processor in eventProcessors)
            {
                // Example: processors A(5), B(1), C(5) give two buckets, 5 holding [A, C] and 1
                // holding [B].
                if (!bucketedProcessors.ContainsKey(processor.Priority()))
                {
                    bucketedProcessors.Add(processor.Priority(), new List<AbstractControllerEventProcessor>());
                }
                bucketedProcessors[processor.Priority()].Add(processor);
            }
        }
        protected override void TransitionInFinished()
        {
            base.TransitionInFinished();
            // Events queued during the transition-in are flushed here.
            initialEventEmited = true;
            ProcessQueuedEvents();
        }

        public override void Destroy()
        {
            base.Destroy();

            // Iterates over a copy because entries are removed from processedEvents inside the
            // loop.
            foreach (AbstractControllerEvent e in processedEvents.ToArray())
            {
                if (e is NonPersistingControllerEvent)
                {
                    processedEvents.Remove(e);
                    router.SetEventProcessed(e);
                }
            }
        }

        public override void TryProcessEvent(AbstractControllerEvent e)
        {
            // An event that no processor can process is not queued and is not reported to router
            // by this state.
            foreach (AbstractControllerEventProcessor processor in eventProcessors)
            {
                if (processor.CanProcess(e))
                {
                    processedEvents.Add(e);
                    break;
                }
            }
            if (initialEventEmited)
            {
                ProcessQueuedEvents();
            }
        }

        protected void ProcessQueuedEvents()
        {
            // While any transition runs, nothing is handled; queued events wait for a later call
            // such as the one in TransitionInFinished.
            if (fsm.CurrentTransition != TransitionType.None)
            {
                return;
            }
            if (isProcessingInProgress)
            {
                newProcessingTriggered = true;
                return;
            }
            isProcessingInProgress = true;

            PreprocessQueuedEvents();

            // Priority is the outer loop, so each bucket sees only the events left unhandled by
            // the buckets before it.
            foreach (int priority in bucketedProcessors.Keys)
            {
                foreach (AbstractControllerEvent e in processedEvents.ToArray())
                {
                    foreach (AbstractControllerEventProcessor processor in bucketedProcessors[priority])
                    {
                        try
                        {
                            // The transition check is repeated because a handled event can start a
                            // transition partway through a pass; after that, the remaining events
                            // stay queued.
                            if (processor.CanProcess(e) && !processor.IsProcessingPostponed(e) && fsm.CurrentTransition == TransitionType.None)
                            {
                                // processedEvents can shrink during a pass (Destroy removes
                                // entries), so an event from the copy is handled only if it is
                                // still queued.
                                if (processedEvents.Contains(e))
                                {
                                    processedEvents.Remove(e);
                                    // The event is removed and reported before ProcessEvent runs,
                                    // so it counts as handled even if ProcessEvent throws; the
                                    // exception is logged and the loop continues.
                                    router.SetEventProcessed(e);
                                    processor.ProcessEvent(e);
                                }
                                // Only the first matching processor in a bucket is tried; the rest
                                // of that bucket never sees the event.
                                break;
                            }
                        }
                        catch (System.Exception exc)
                        {
                            Logger.WriteError(exc, "DeferringStateCtrl.ProcessQueuedEvents", "Trying to replace null object.");
                        }
                    }
                }
            }
            isProcessingInProgress = false;
            // One extra pass covers any number of calls that arrived while this pass was running.
            if (newProcessingTriggered)
            {
                newProcessingTriggered = false;
                ProcessQueuedEvents();
            }
        }

        protected void PreprocessQueuedEvents()
        {
            foreach (AbstractControllerEventPreprocessor preprocessor in eventPreprocessors)
            {
                try
                {
                    // The preprocessor gets the live queue and returns the events to drop. If one
                    // preprocessor throws, the error is logged and the later preprocessors still
                    // run.
                    List<AbstractControllerEvent> discardedEvents = preprocessor.PreprocessEventList(processedEvents);
                    foreach (AbstractControllerEvent discardedEvent in discardedEvents)
                    {
                        processedEvents.Remove(discardedEvent);
                        router.SetEventProcessed(discardedEvent);
                    }
                }
                catch (System.Exception exc)
                {
                    Logger.WriteError(exc, "DeferringStateCtrl.ProcessQueuedEvents", "Trying to replace null object.");
                }
            }
        }
    }
}
