/*
 * Payload-free plain event signalling that payables have finished loading.
 */
using Assets.Scripts.Pool.Controller.AppFsm;

namespace Assets.Scripts.Pool.Events.Platform
{
    internal class PayablesLoadedEvent : AbstractEvent
    {
    }
}
