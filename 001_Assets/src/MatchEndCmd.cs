/*
 * Ends the current match locally. When the owner won with a frame-won score whose skill shot is
 * defined, it first fires MatchXpObtainedEvent. It then switches the room state, moves Match to
 * LastMatch, clears the turn model and AI player, destroys physics, fires MatchEndEvent and grants
 * any collectible won.
 */
using System;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Service.DrarorelPlatform.Room;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Products;
using UnityEngine;

public class MatchEndCmd : AbstractCommand
{
    public MatchEndCmd() { }

    protected override void Execute()
    {
        if (Pool.Model.Match.Winner != null &&
           Pool.Model.Match.Winner.UserID == Pool.Model.Owner.UserID &&
           Pool.Model.Match.Winner.FrameWonScore != null)
        {
            var frameWonScore = Pool.Model.Match.Winner.FrameWonScore;
            var skillShot = Pool.Defs.SkillShots.GetItemById(frameWonScore.SkillShotID);
            if (skillShot != null)
            {
                // Example: owner Score 500, frame Score 100 and Boost 20 give fromBoosted 380,
                // deltaBase 100 and deltaBoosted 120.
                Pool.Observer.FireEvent(new MatchXpObtainedEvent(skillShot.Name,
                                                                 Pool.Model.Match.GetOwner().ScoreBase,
                                                                 Pool.Model.Match.GetOwner().Score - frameWonScore.Score - frameWonScore.Boost,
                                                                 frameWonScore.Score,
                                                                 frameWonScore.Score + frameWonScore.Boost));
            }
        }

        Pool.Service.Platform.RoomMsgStateManager.State = new MatchEndRoomState();
        // The winner check above must run first, because Match is null after this.
        Pool.Model.LastMatch = Pool.Model.Match;
        Pool.Model.Match = null;
        Pool.Model.TurnModel = null;
        Pool.Model.Physics.Destroy();
        Pool.Controller.AIPlayer = null;

        // An exception from MatchEndEvent is only logged, so the collectible step below still
        // runs.
        try
        {
            Pool.Observer.FireEvent(new MatchEndEvent());
        }
        catch (Exception e)
        {
            Debug.Log(e.StackTrace);
        }


        // 0 means no collectible; the ID is not reset here, and ResetMatchModelCmd clears it.
        if (Pool.Model.LastWonCollectibleItemID != 0)
        {
            var colectible = Pool.Defs.Collectibles.GetItemById(Pool.Model.LastWonCollectibleItemID);
            Pool.Model.Inv.AddCollectible(colectible);
            Pool.Observer.FireEvent(new Assets.Scripts.Pool.Events.Room.CollectibleObtainedEvent(colectible));
        }
    }

    protected override ExceptionEventBase CheckConditions()
    {
        ExceptionEventBase error = null;
        if (Pool.Model.Match == null)
        {
            error = new ExceptionEventBase();
        }
        return error;
    }
}
