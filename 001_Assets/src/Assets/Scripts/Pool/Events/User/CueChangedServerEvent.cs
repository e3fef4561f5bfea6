using Drarorel.Multiplayer.Users;

namespace Assets.Scripts.Pool.Events.User
{
    /// <summary>
    ///     Dispatched when the active cue was changed.
    /// </summary>
    internal class CueChangedServerEvent : AbstractEvent
    {
        /// <summary>
        /// Despite its name, this is dispatched as a plain event, not a controller event.
        /// </summary>
        public UserProduct UserProduct;

        public CueChangedServerEvent(UserProduct userProduct)
        {
            UserProduct = userProduct;
        }
    }
}
