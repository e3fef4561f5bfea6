/*
 * Payload-free event signalling that the handshake has completed.
 */
using Assets.Scripts.Pool.Controller.AppFsm;

namespace Assets.Scripts.Pool.Events.PreMatch
{
    internal class HandshakeDoneEvent : AbstractEvent
    {
    }
}
