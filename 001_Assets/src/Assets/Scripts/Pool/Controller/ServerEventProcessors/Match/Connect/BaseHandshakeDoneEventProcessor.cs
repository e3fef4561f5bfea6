/*
 * After the room handshake, creates a fresh turn model and marks the analytics opponent type as AI
 * when the match opponent is a bot. It then publishes a HandshakeDoneEvent to observers.
 */
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.PreMatch;
using Assets.Scripts.Pool.Model;
using Assets.Scripts.Utils;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match.Connect
{
    class BaseHandshakeDoneEventProcessor : AbstractRoomEventProcessor<HandshakeDoneServerEvent>
    {
        public BaseHandshakeDoneEventProcessor()
        {}

        protected override void ProcessRoomEvent(HandshakeDoneServerEvent e)
        {
            // The turn model is replaced before the event fires, so listeners start from a new
            // turn model.
            Pool.Model.TurnModel = new MatchTurnModel();
            if (Pool.Model.Match.IsOpponentBot())
            {
                Pool.Model.MatchAnaliticsData.OpponentType = MatchAnaliticsData.PlayerType.AI;
            }
            Pool.Observer.FireEvent(new HandshakeDoneEvent());
        }
    }
}
