/*
 * Applies a server shot result to the local match model. Execute stores the result as
 * LastShotResult, even when it is null. For a non-null result it notes the shooter and swaps the
 * on-turn and waiting players when the next player differs from the shooter. It then counts the
 * shot, copies pocketed balls into the match's ball table, reassigns ball types and sets the
 * on-turn player's score. The swap happens early, so every later GetUserOnTurn call refers to the
 * player who moves next.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Matches;

namespace Assets.Scripts.Pool.Controller.Commands.Match
{
    public class ShotStartCmd : AbstractCommand
    {
        ShotResultData shotResult;

        public ShotStartCmd(ShotResultData shot)
        {
            shotResult = shot;
        }

        protected override void Execute()
        {
            Pool.Model.LastShotResult = shotResult;

            EvaulateShotResultData();
        }

        void EvaulateShotResultData()
        {
            if (shotResult == null)
                return;

            // Read before the swap below, so this is the player who took the shot.
            Pool.Model.LastShotPlayer = Pool.Model.Match.GetUserOnTurn();
            var match = Pool.Model.Match;

            if (shotResult.NextPlayerID != shotResult.PlayerID)
            {
                var swap = match.OnTurn;
                match.OnTurn = match.OnWait;
                match.OnWait = swap;
            }

            match.ShotCount++;

            if (shotResult.PocketedBalls != null)
            {
                // After the swap this is the next player, so pocketed balls matching that player's
                // current type are added to their BallsPotted.
                int pottedBallOfOwnBallType = 0;
                MatchPlayer player = match.GetUserOnTurn();
                for (int i = 0; i < shotResult.PocketedBalls.Count; i++)
                {
                    Pool.Model.Match.Balls[shotResult.PocketedBalls[i].ID] = shotResult.PocketedBalls[i];
                    if (player.BallType == shotResult.PocketedBalls[i].Type)
                    {
                        pottedBallOfOwnBallType++;
                    }
                }
                match.GetUserOnTurn().BallsPotted += pottedBallOfOwnBallType;
            }

            Pool.Model.Match.GetUserOnTurn().BallType = shotResult.NextPlayerBallType;

            BallTypes otherball = BallUtil.GetOppositeBallType(shotResult.NextPlayerBallType);
            // The waiting player gets the opposite type only when one exists; a None opposite
            // leaves their type unchanged.
            if (otherball != BallTypes.None)
            {
                Pool.Model.Match.GetUserOnWait().BallType = otherball;
            }

            if (shotResult.NextPlayerBallType != BallTypes.None)
            {
                Pool.Observer.FireEvent(new BallTypeAssignedEvent(shotResult.NextPlayerBallType, Pool.Model.Match.GetUserOnTurn()));
            }

            Pool.Model.Match.GetUserOnTurn().Score = shotResult.Score;

           
        }
    }
}
