/*
 * Payload-free controller event signalling that payables have finished loading.
 */
using Assets.Scripts.Common.Events;

namespace Assets.Scripts.Pool.Events.Platform
{
    internal class PayablesLoadedCtrlEvent : AbstractControllerEvent
    {
    }
}
