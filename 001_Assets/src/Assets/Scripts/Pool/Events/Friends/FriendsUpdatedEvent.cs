/*
 * Event that carries a list of game friends. The constructor stores the list reference without
 * copying it.
 */
using Assets.Scripts.Pool.Events;
using Drarorel.Multiplayer.Friends;
using System.Collections.Generic;

namespace Assets.Scripts.Pool.Events.Friends
{
    class FriendsUpdatedEvent : AbstractEvent
    {
        public List<GameFriend> Friends;

        public FriendsUpdatedEvent(List<GameFriend> friends)
        {
            this.Friends = friends;
        }
    }
}
