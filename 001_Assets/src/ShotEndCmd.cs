/*
 * Finishes a shot once the balls stop. It fires XP events for the owner's skill shots and then
 * BallsStoppedMovingEvent. When the match has a winner it queues MatchEndCmd. Otherwise it resets
 * the turn timer, reports fouls and player switches for a non-null result, and queues
 * TurnStartCmd.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller.Commands.Match;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Users;
using UnityEngine;
using ShotResultState = Drarorel.Multiplayer.Rules.ShotResultState;

public class ShotEndCmd : AbstractCommand
{
    ShotResultData shotResult;
    /// <summary>
    /// A null result, the default, still resets the timer and starts the next turn but skips foul
    /// and switch handling.
    /// </summary>
    public ShotEndCmd(ShotResultData shot = null)
    {
        shotResult = shot;
    }
    protected override void Execute()
    {
        CheckXpResult();

        Pool.Observer.FireEvent(new BallsStoppedMovingEvent(Pool.Model.Match.GetUserOnTurn()));
        if (Pool.Model.Match.Winner == null)
        {
            Pool.Model.TurnModel.ResetTime();
            if (shotResult != null)
            {
                CheckFoul();
                SetNextPlayer();
            }
            Pool.CmdQueue.Add(new TurnStartCmd());
        }
        else
        {
            Pool.CmdQueue.Add(new MatchEndCmd());
        }
    }


    /// <summary>
    /// Each skill shot's Score is added to ScoreBase after its event, so later entries start
    /// higher. Example: ScoreBase 200 with scores 50 and 30 gives fromBase 200, then 250, and ends
    /// at 280; fromBoosted is Score minus ScoreDelta for all of them.
    /// </summary>
    private void CheckXpResult()
    {
        if (shotResult != null && shotResult == shotResult && shotResult.PlayerID == Pool.Model.Owner.UserID)
        {
            var skillShots = shotResult.SkillShots;
            if (skillShots != null)
            {
                for (var i = 0; i < skillShots.Count; i++)
                {
                    var skillShotScore = skillShots[i];
                    var skillShot = Pool.Defs.SkillShots.GetItemById(skillShotScore.SkillShotID);
                    Pool.Observer.FireEvent(new MatchXpObtainedEvent(skillShot.Name, Pool.Model.Match.GetOwner().ScoreBase, shotResult.Score - shotResult.ScoreDelta, skillShotScore.Score, skillShotScore.Score + skillShotScore.Boost));
                    Pool.Model.Match.GetOwner().ScoreBase += skillShotScore.Score;
                }
            }
        }
    }


    void CheckFoul()
    {
        if (shotResult.State == ShotResultState.Foul)
        {
            Pool.Observer.FireEvent(new PlaceCueBallEvent());
            Pool.Observer.FireEvent(new ShotFailEvent
            {
                IsOwners = shotResult.PlayerID == Pool.Model.Owner.UserID,
                Type = shotResult.Status
            });

        }
    }

    void SetNextPlayer()
    {
        if (shotResult.NextPlayerID != shotResult.PlayerID)
        {
            // Picks the player named by NextPlayerID: the owner if the IDs match, otherwise the
            // opponent.
            var player = Pool.Model.Owner.UserID == shotResult.NextPlayerID ? Pool.Model.Match.GetOwner() : Pool.Model.Match.GetOpponent();
            Pool.Observer.FireEvent(new PlayerSwitchedEvent(player, shotResult.NextPlayerBallType));
        }
    }

    /// <summary>
    /// A missing match is reported at Critical level.
    /// </summary>
    protected override ExceptionEventBase CheckConditions()
    {
        if (Pool.Model.Match == null)
        {
            return new ExceptionEventBase { Level = WarningLevel.Critical };
        }
        return base.CheckConditions();
    }
}
