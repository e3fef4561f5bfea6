using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer.Gambling;

namespace Assets.Scripts.Pool.Events.User
{
    /// <summary>
    /// The server informs us that the <see cref="FreeCoinsState"/> has been updated.
    /// </summary>
    public class FreeCoinStateServerEvent : AbstractControllerEvent
    {
        /// <summary>
        /// Holds the state exactly as passed, with no copy or validation.
        /// </summary>
        public FreeCoinsState Data;

        public FreeCoinStateServerEvent(FreeCoinsState data)
        {
            this.Data = data;
        }
    }
}
