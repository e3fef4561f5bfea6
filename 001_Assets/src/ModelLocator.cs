using Assets.Scripts.Pool.Physics;
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Drarorel.Multiplayer.DailyChallenges;
using Assets.Scripts.Pool.Model;
using Drarorel.Multiplayer.Gambling;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Rooms.Messages;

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

	/// <summary>
	/// What the last match left behind, kept after Match is cleared for the screens that follow it
	/// (wheel of fortune, room, collectible award); ResetMatchModelCmd clears them.
	/// </summary>
	public Match LastMatch;
	public short LastWonCollectibleItemID;
	public LastWonRewardModel LastWonReward;
	public WheelOfFortune LastWofData;

	/// <summary>
	/// The running match's last shot: its start data, simulated frames, server result and shooter.
	/// </summary>
	public ShotStartData LastShotStartData;
	public Drarorel.Physics.Framework.ShotData LastShotData;
	public ShotResultData LastShotResult;
	public ShotResultData LastOwnerShotResult;
	public MatchPlayer LastShotPlayer;
	public Vector2i LastCuBallIntPos;
}
