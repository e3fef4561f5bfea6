/*
 * Runs when a new turn starts and is postponed while a shot animation plays. It logs timing
 * analytics first, then fires BallPositionsForcedEvent and starts the turn in the turn model.
 */
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Utils;
using System;
using Drarorel.Collections;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    internal class NewTurnStartedEventProcessor : SingleEventProcessor<NewTurnStartedCtrlEvent>
    {
        public NewTurnStartedEventProcessor()
        {
            postponeCondition =
                @event =>
                {
                    return Pool.Model.IsShotAnimPlaying;
                };
        }

        public override void ProcessEvent(NewTurnStartedCtrlEvent e)
        {
            // With no shots yet, only the delay from entering the match lobby until now is logged,
            // as delay-start-ok.
            if (Pool.Model.Match.ShotCount == 0)
            {
                PoolAnalytics.LogGameAction("delay-start-ok", "match", Pool.Model.MatchAnaliticsData.GetMatchTypeSt2(), null, (long)((DateTime.Now - Pool.Model.MatchAnaliticsData.EnterMatchLobby).TotalMilliseconds), 0, Pool.Model.Match.MatchID, null, null, (byte)Pool.Model.Match.GetStage().ID);
            }
            else
            {
                // Each entry is a millisecond gap between timestamps in MatchAnaliticsData. For
                // example, ShotStart at 0 ms and PhxComputed at 300 ms gives physics 300, and
                // PlaybackFinished at 1500 ms then gives animation 1200.
                CustomTable value = new CustomTable();
                value.Add("physics", (long)(Pool.Model.MatchAnaliticsData.PhxComputed - Pool.Model.MatchAnaliticsData.ShotStart).TotalMilliseconds);
                value.Add("animation", (long)(Pool.Model.MatchAnaliticsData.PlaybackFinished - Pool.Model.MatchAnaliticsData.PhxComputed).TotalMilliseconds);
                value.Add("shot", (long)(Pool.Model.MatchAnaliticsData.ShotResultCame - Pool.Model.MatchAnaliticsData.ShotStart).TotalMilliseconds);
                value.Add("turnConfirm", (long)(Pool.Model.MatchAnaliticsData.TurnStartConfirmed - Pool.Model.MatchAnaliticsData.ShotStart).TotalMilliseconds);
                // The two top-level values are the time since physics finished and since playback
                // finished, and IsOwnerTurn tags the turn as owner or opponent.
                PoolAnalytics.LogGameAction("delay-turn", "match", Pool.Model.MatchAnaliticsData.GetMatchTypeSt2(), string.Empty, (long)(DateTime.Now - Pool.Model.MatchAnaliticsData.PhxComputed).TotalMilliseconds, (long)(DateTime.Now - Pool.Model.MatchAnaliticsData.PlaybackFinished).TotalMilliseconds, Pool.Model.Match.MatchID, Pool.Model.Match.IsOwnerTurn() == false ? "opponent" : "owner", value, (byte)Pool.Model.Match.GetStage().ID);
            }
            // Analytics is logged before the turn model changes.
            Pool.Observer.FireEvent(new BallPositionsForcedEvent());
            Pool.Model.TurnModel.StartNewTurn();
        }
    }
}
