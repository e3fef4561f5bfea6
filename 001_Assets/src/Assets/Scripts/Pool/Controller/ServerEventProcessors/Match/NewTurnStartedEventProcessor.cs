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
                    return this.Model.IsShotAnimPlaying;
                };
        }

        public override void ProcessEvent(NewTurnStartedCtrlEvent e)
        {
            // With no shots yet, logs the delay from entering the match lobby to the first turn.
            if (Model.Match.ShotCount == 0)
            {
                PoolAnalytics.LogGameAction("delay-start-ok", "match", Model.MatchAnaliticsData.GetMatchTypeSt2(), null, (long)((DateTime.Now - Model.MatchAnaliticsData.EnterMatchLobby).TotalMilliseconds), 0, Model.Match.MatchID, null, null, (byte)Model.Match.GetStage().ID);
            }
            else
            {
                // Each phase is timed from ShotStart, except animation, which is timed from
                // PhxComputed; all values are in milliseconds.
                CustomTable value = new CustomTable();
                value.Add("physics", (long)(Model.MatchAnaliticsData.PhxComputed - Model.MatchAnaliticsData.ShotStart).TotalMilliseconds);
                value.Add("animation", (long)(Model.MatchAnaliticsData.PlaybackFinished - Model.MatchAnaliticsData.PhxComputed).TotalMilliseconds);
                value.Add("shot", (long)(Model.MatchAnaliticsData.ShotResultCame - Model.MatchAnaliticsData.ShotStart).TotalMilliseconds);
                value.Add("turnConfirm", (long)(Model.MatchAnaliticsData.TurnStartConfirmed - Model.MatchAnaliticsData.ShotStart).TotalMilliseconds);
                PoolAnalytics.LogGameAction("delay-turn", "match", Model.MatchAnaliticsData.GetMatchTypeSt2(), string.Empty, (long)(DateTime.Now - Model.MatchAnaliticsData.PhxComputed).TotalMilliseconds, (long)(DateTime.Now - Model.MatchAnaliticsData.PlaybackFinished).TotalMilliseconds, Model.Match.MatchID, Model.Match.IsOwnerTurn() == false ? "opponent" : "owner", value, (byte)Model.Match.GetStage().ID);
            }
            // Ball positions are forced before the new turn starts so the turn begins from the
            // synced layout.
            Observer.FireEvent(new BallPositionsForcedEvent());
            this.Model.TurnModel.StartNewTurn();
        }
    }
}
