using Drarorel.Multiplayer.Game;

public class MatchBeginCmd : AbstractCommand
{
	public MatchBeginCmd ()
	{
	}

	protected override void Execute ()
	{
		// Always passes default(GameType), whatever the match.
		Assets.Scripts.Pool.Pool.Observer.FireEvent<DisplaceBallsEvent> (new DisplaceBallsEvent (default(GameType)));
		Assets.Scripts.Pool.Pool.Observer.FireEvent<MatchStartEvent> (new MatchStartEvent (Assets.Scripts.Pool.Pool.Model.Match));
		// The AI player is replaced and initialised before MatchInitedEvent fires, so its
		// listeners see an initialised AIPlayer, of middling accuracy and difficulty.
		Assets.Scripts.Pool.Pool.Controller.AIPlayer = new Drarorel.DPPE.ai.AIPlayer ();
		Assets.Scripts.Pool.Pool.Controller.AIPlayer.Init (Assets.Scripts.Pool.Pool.Model.Physics.Scene, 0.5f, 0.5f);
		Assets.Scripts.Pool.Pool.Observer.FireEvent<Assets.Scripts.Pool.Events.Match.MatchInitedEvent> (new Assets.Scripts.Pool.Events.Match.MatchInitedEvent ());
	}

	protected override ExceptionEventBase CheckConditions ()
	{
		return base.CheckConditions ();
	}
}
