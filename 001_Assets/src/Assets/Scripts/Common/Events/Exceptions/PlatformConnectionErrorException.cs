/*
 * Exception event carrying message-box arguments for a platform connection error, at the Critical
 * level inherited from ExceptionEventBase.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Events;

namespace Assets.Scripts.Common.Events.Exceptions
{
    public class PlatformConnectionErrorException : ExceptionEventBase
    {
        public PoolMessageBoxArgs args;

        public PlatformConnectionErrorException(PoolMessageBoxArgs args)
        {
            this.args = args;
        }
    }
}
