/*
 * Carries a platform connection error through the command queue. Execute does nothing, and
 * CheckConditions returns the exception given to the constructor; MatchDisconnectCmd builds that
 * exception around its disconnect dialog.
 */
using Assets.Scripts.Common.Controller.Commands;
using Assets.Scripts.Common.Events.Exceptions;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Service.DrarorelPlatform.Room;
using Drarorel.ClientSDK.Core;
using Drarorel.ClientSDK.Localization;
using UnityEngine;

namespace Assets.Scripts.Pool.Controller.Commands.Platform
{
    public class PlatformConnectionErrorCmd : AbstractCommand
    {
        private PlatformConnectionErrorException exc;
        public PlatformConnectionErrorCmd(PlatformConnectionErrorException exc)
        {
            this.exc = exc;
        }
        protected override void Execute()
        {
        }

        protected override ExceptionEventBase CheckConditions()
        {
            return exc;
        }
    }
}
