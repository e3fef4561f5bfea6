/*
 * Payload-free controller event signalling that joining a lobby failed.
 */
using Assets.Scripts.Common.Events;

namespace Assets.Scripts.Pool.Events.Platform.Room
{
    internal class LobbyJoinFailedServerEvent : AbstractControllerEvent
    {
    }
}
