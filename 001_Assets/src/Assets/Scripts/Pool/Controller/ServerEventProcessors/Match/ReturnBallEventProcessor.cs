/*
 * Replaces one ball in the match model with the server's version, indexed by its ID, then rebuilds
 * physics from the full ball list. No postpone condition is set.
 */
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Maths;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    internal class ReturnBallEventProcessor : SingleEventProcessor<ReturnBallServerEvent>
    {
        public ReturnBallEventProcessor()
        {
            postponeCondition = null;
        }

        public override void ProcessEvent(ReturnBallServerEvent e)
        {
            Pool.Model.Match.Balls[e.Data.ID] = e.Data;
            Pool.Model.Physics.ReInit(Pool.Model.Match.Balls);
        }
    }
}
