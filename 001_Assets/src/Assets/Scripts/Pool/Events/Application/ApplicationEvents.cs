/*
 * Application-level events: a screen transition result holding a TransitionType and a target
 * screen, and three events built on AbstractControllerEvent. Of those three, only the
 * resume-finished one carries data, the suspend duration.
 */
using System;

using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Common.Events;

namespace Assets.Scripts.Pool.Events.Application
{
    /// <summary>
    /// Index of screens to which an fsm transition may occur
    /// </summary>
    class ScreenTransitionFinishedEvent : AbstractEvent
    {
        public enum ScreenType
        {
            /// <summary>
            /// Match is the only named member and also this enum's default value.
            /// </summary>
            Match
        }

        public TransitionType Type;
        public ScreenType Screen;

        public ScreenTransitionFinishedEvent(TransitionType type, ScreenType screen)
        {
            this.Type = type;
            this.Screen = screen;
        }
    }

    public class ResumeFinishedCtrlEvent : AbstractControllerEvent
    {
        public TimeSpan SuspendDuration;

        /// <summary>
        /// Calls the parameterless base constructor before storing the duration.
        /// </summary>
        public ResumeFinishedCtrlEvent(TimeSpan suspendDuration) : base()
        {
            this.SuspendDuration = suspendDuration;
        }
    }

    class ResumeStartedCtrlEvent : AbstractControllerEvent
    {
        public ResumeStartedCtrlEvent()
        {
        }
    }

    public class RestartAppRequestCtrlEvent : AbstractControllerEvent
    {
        public RestartAppRequestCtrlEvent()
        {
        }
    }

}
