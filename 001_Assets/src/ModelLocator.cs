using Assets.Scripts.Pool.Physics;
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Drarorel.Multiplayer.DailyChallenges;
using Assets.Scripts.Pool.Model;
using Drarorel.Multiplayer.Gambling;
using Drarorel.Multiplayer.Matches;

public class ModelLocator
{
	/// <summary>
	/// Falls back to a shared empty user when the platform has no user yet, so callers never get
	/// null.
	/// </summary>
	public PoolGameUser Owner
	{
		get
		{
			var pool = Assets.Scripts.Pool.Pool.Service.Platform;
			return pool.Context.User ?? dummy;
		}
	}

	private static PoolGameUser dummy = new PoolGameUser();
	
	public Inventory Inv;
	public PhysicsOwner Physics;
	public Match Match;
	public MatchTurnModel TurnModel;
	public MatchAnaliticsData MatchAnaliticsData = new MatchAnaliticsData();
	public PoolGameUser Opponent;
	public bool IsShotAnimPlaying;
	public TimeStampedFreeCoinsState FreeCoinsState;
	public DailyChallengeProgress DailyChallenge;
}
