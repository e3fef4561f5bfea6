/*
 * Base for application states whose controller reacts to view events. It creates its own screen,
 * receives the state machine and event router through PreInit, and passes routed controller events
 * to the first processor that accepts them. Subclasses fill eventProcessors by overriding
 * InitProcessors and hook view events in RegisterViewEventHandlers. Init must run before Destroy
 * or TryProcessEvent, because the list is created there.
 */
#region using

using System;
using System.Collections.Generic;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.ServerEventInterpret;
using Assets.Scripts.Pool.Controller.ServerEventRouter;
using Assets.Scripts.Pool.View;

#endregion

namespace Assets.Scripts.Pool.Controller.AppFsm
{
    /**
     * Abstract class to be used when implementing a controller that will only react to View events.
     * Implements PreInit and Destroy methods.
     */

    public abstract class AbstractStateCtrl<TScreen> : IAppState where TScreen : AbstractViewScreen, new()
    {
        protected List<AbstractControllerEventProcessor> eventProcessors;
        protected Fsm fsm;
        protected EventRouter router;
        protected TScreen screen;
        protected bool isDestroyed;

        public abstract void TransitionIn();
        public abstract void TransitionOut();

        public AbstractStateCtrl()
        {
            screen = new TScreen();
        }

        public void PreInit(Fsm fsm, EventRouter router)
        {
            this.fsm = fsm;
            this.router = router;
        }

        public virtual void Init()
        {
            InitProcessors();
            RegisterViewEventHandlers();
        }

        public virtual void Destroy()
        {
            isDestroyed = true;

            screen.Destroy();

            // An exception from one processor is logged, and the remaining processors are still
            // destroyed.
            foreach (AbstractControllerEventProcessor processor in eventProcessors)
            {
                try
                {
                    processor.Destroy();
                }
                catch (Exception e)
                {
                    Drarorel.Diagnostics.Logger.WriteError(e, "AbstractStateCtrl.Destroy", "Error when destroying ctrl event processor " + processor.GetType().Name);
                }
            }
        }

        public virtual void TryProcessEvent(AbstractControllerEvent e)
        {
            foreach (var processor in eventProcessors)
            {
                try
                {
                    // The first processor that accepts the event is marked on the router before it
                    // runs, and it ends the loop; if it throws, the error is logged and later
                    // processors are still tried.
                    if (processor.CanProcess(e))
                    {
                        router.SetEventProcessed(e);
                        processor.ProcessEvent(e);
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Drarorel.Diagnostics.Logger.WriteError(ex, "AbstractStateCtrl.TryProcessEvent", "Error when processing ctrl event " + e.GetType().Name + " with controller " + processor.GetType().Name);
                }
            }
        }

        protected virtual void InitProcessors()
        {
            eventProcessors = new List<AbstractControllerEventProcessor>();
        }

        protected virtual void TransitionInFinished()
        {
            // Detaches itself from the screen event before notifying the state machine, so a later
            // transition does not call it again.
            screen.TransitionInFinished -= TransitionInFinished;
            fsm.SetTransitionInFinished();
        }

        protected virtual void TransitionOutFinished()
        {
            screen.TransitionOutFinished -= TransitionOutFinished;
            UnregisterViewEventHandlers();
            fsm.SetTransitionOutFinished();
        }

        protected virtual void RegisterViewEventHandlers() { }
        protected virtual void UnregisterViewEventHandlers() { }
    }
}
