using Drarorel.Multiplayer.Users;

namespace Assets.Scripts.Pool.Events.PreMatch
{
    /// <summary>
    ///     Event that is dispatched when a new opponent is assigned for the player.
    /// </summary>
    internal class NewOpponentAssignedEvent : AbstractEvent
    {
        /// <summary>
        /// The user assigned as the new opponent.
        /// </summary>
        public GameUser Opponent;

        public NewOpponentAssignedEvent(GameUser opponent)
        {
            Opponent = opponent;
        }
    }
}
