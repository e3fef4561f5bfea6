/*
 * Wraps user change data typed over PoolGameUser. Although it is named a server event, it derives
 * from AbstractEvent rather than AbstractControllerEvent.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Drarorel.Multiplayer.Users.Events;

namespace Assets.Scripts.Pool.Events.User
{
    public class UserChangedServerEvent : AbstractEvent
    {
        public UserChangeEventData<PoolGameUser> Data;

        public UserChangedServerEvent(UserChangeEventData<PoolGameUser> data)
        {
            Data = data;
        }
    }
}
