/// <summary>
/// Does nothing on execute. Its check yields an exception event whenever the model has no match.
/// </summary>
public class BaseMatchCmd : AbstractCommand
{
	public BaseMatchCmd ()
	{
	}

	protected override void Execute ()
	{
	}

	protected override ExceptionEventBase CheckConditions ()
	{
		return Assets.Scripts.Pool.Pool.Model.Match == null ? new ExceptionEventBase () : null;
	}
}
