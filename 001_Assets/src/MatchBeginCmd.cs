using Drarorel.Multiplayer.Game;

public class MatchBeginCmd : AbstractCommand
{
	public MatchBeginCmd ()
	{
	}

	protected override void Execute ()
	{
		long stageId = Assets.Scripts.Utils.MatchExt.GetOwner (Assets.Scripts.Pool.Pool.Model.Match).StageID;
		// Always passes default(GameType), whatever the match.
		Assets.Scripts.Pool.Pool.Observer.FireEvent<DisplaceBallsEvent> (new DisplaceBallsEvent (default(GameType)));
		Assets.Scripts.Pool.Pool.Observer.FireEvent<MatchStartEvent> (new MatchStartEvent (stageId));
		// The AI player is replaced and initialised before MatchInitedEvent fires, so its
		// listeners see an initialised AIPlayer.
		Assets.Scripts.Pool.Pool.Controller.AIPlayer = new AIPlayer ();
		Assets.Scripts.Pool.Pool.Controller.AIPlayer.Init ();
		Assets.Scripts.Pool.Pool.Observer.FireEvent<Assets.Scripts.Pool.Events.Match.MatchInitedEvent> (new Assets.Scripts.Pool.Events.Match.MatchInitedEvent ());
	}

	protected override ExceptionEventBase CheckConditions ()
	{
		return base.CheckConditions ();
	}
}
