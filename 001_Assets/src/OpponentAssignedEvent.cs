using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Service.DrarorelPlatform;

	/// <summary>
	/// Emitted when an opponent is assigned.
	/// </summary>
	public class OpponentAssignedEvent : AbstractEvent
	{

    /// <summary>
    /// The user assigned as opponent.
    /// </summary>
    public PoolGameUser Opponent;

    public OpponentAssignedEvent(PoolGameUser opponent)
    {
        this.Opponent = opponent;
    }

}
