/*
 * Event that pairs an assigned BallTypes value with the MatchPlayer who owns those balls.
 */
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Simulation;

public class BallTypeAssignedEvent : AbstractEvent
{
    public BallTypeAssignedEvent(BallTypes t, MatchPlayer ballOwner)
    {
        this.Type = t;
        this.BallOwner = ballOwner;
    }

    public BallTypes Type;
    public MatchPlayer BallOwner;
}
