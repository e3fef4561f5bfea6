/*
 * Handles a restart request by resetting the application with all reset flags and then restarting
 * it; the reset runs before the restart. It reports priority 100, the Critical level.
 */
using Assets.Scripts.Pool.Events.Application;
using Drarorel;
using Drarorel.Runtime;
using Assets.ClientSDK;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Application
{
    class RestartAppRequestEventProcessor : SingleEventProcessor<RestartAppRequestCtrlEvent>
    {
        public RestartAppRequestEventProcessor() : base()
        {
        }

        public override void ProcessEvent(RestartAppRequestCtrlEvent e)
        {
            ApplicationManager.Get<ApplicationBase>().Reset(ResetFlags.All);
            ApplicationManager.Get<ApplicationBase>().RestartApplication();
        }

        public override int Priority()
        {
            return 100;
        }
    }
}
