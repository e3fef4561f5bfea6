using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Events.Match;
using Drarorel.Multiplayer.Client;
using Drarorel.Multiplayer.Matches;
using Assets.Scripts.Utils;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    using MatchState = Assets.Scripts.Pool.Controller.AppFsm.MatchAppState.MatchState;
    /// <summary>
    /// The opponent left the room during the match (its connection dropped): it counts as disconnected, and any playback
    /// stops, so the match end the server sends next is not held back by it. A disconnect dispatched once the match has
    /// already ended (the owner's own, MatchRestartAppRequestEventProcessor) is left to the after-match screen.
    /// </summary>
    class UserDisconnectedEventProcessor : AbstractRoomEventProcessor<UserDisconnectedServerEvent>
    {
        private readonly MatchFsm matchFsm;

        public UserDisconnectedEventProcessor(MatchFsm matchFsm)
        {
            this.matchFsm = matchFsm;
        }

        protected override void ProcessRoomEvent(UserDisconnectedServerEvent e)
        {
            if (matchFsm.State == MatchState.MatchEnd)
            {
                return;
            }
            Pool.Model.Match.GetOpponent().Status = MatchPlayerStatus.Disconnected;
            Pool.Observer.FireEvent(new StopPlaybackEvent());
        }
    }
}
