using Drarorel.Multiplayer.Users;
using Drarorel.Runtime.Events;

namespace Drarorel.Runtime
{
    /// <summary>
    /// Base of a game's event consumer: the multiplayer event consumer for the game's user type,
    /// whose On* handlers the game overrides.
    /// </summary>
    public abstract class EventConsumerBase<TUser> : EventConsumer<TUser>
        where TUser : UserModel, new()
    {
        protected EventConsumerBase()
        {
        }
    }
}
