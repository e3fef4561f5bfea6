/*
 * Specializes the framework's application base with three hooks. During preparation it registers
 * CommunicatorProvider as the communicator provider, lets it prepare, and then runs the base
 * preparation. Network errors are handed to the registered connectivity error handler, and on
 * resume the last opened notification is logged.
 */
namespace Drarorel
{
    using Drarorel.Communication.Basic;
    using Drarorel.Context;
    using Drarorel.Core;
    using Drarorel.Diagnostics;
    using Drarorel.Net;
    using Drarorel.Providers.Models;
    using Drarorel.Runtime;
    using Drarorel.Runtime.StateHandling;

    public abstract class ApplicationFramework : ApplicationFrameworkCore
    {
        protected ApplicationFramework()
        {
        }

        protected override void OnPrepare(ApplicationContext context)
        {
            // Registration comes before CommunicatorProvider.OnPrepare and base.OnPrepare, so both
            // run with this provider already in the context.
            context.RegisterInstance<Drarorel.Framework.Core.Communication.ICommunicatorProvider, CommunicatorProvider>(LocatorMode.OverrideFirstRegisteredEntryIfExists, null);
             CommunicatorProvider.OnPrepare(context);
			base.OnPrepare(context);
        }

        protected internal override void OnNetError(NetErrorArgs args)
        {
            InstanceProvider.Get<IConnectivityErrorHandler>().OnNetError(args);
        }

        public override void OnResumed(ApplicationResumeArgs args)
        {
            INotificationProvider notificationProvider = InstanceProvider.TryGet<INotificationProvider>();
            // TryGet can return null when no notification provider is registered, and then nothing
            // is logged.
            if (notificationProvider != null)
            {
                Logger.WriteDebug("ApplicationFramework", "LastOpenedNotification=" + notificationProvider.LastOpenedMessage, null, null, LogOutputFlags.None, null);
            }
        }
    }
}
