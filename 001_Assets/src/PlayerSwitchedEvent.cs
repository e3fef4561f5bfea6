/*
 * Event that carries the new current MatchPlayer and player one's BallTypes. Both are set in the
 * constructor and stored as given.
 */
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Simulation;

public class PlayerSwitchedEvent : AbstractEvent
{
    public MatchPlayer currentPlayer;
    public BallTypes player1BallType;

    public PlayerSwitchedEvent(MatchPlayer currentPlayer, BallTypes player1BallType)
    {
        this.currentPlayer = currentPlayer;
        this.player1BallType = player1BallType;
    }
}
