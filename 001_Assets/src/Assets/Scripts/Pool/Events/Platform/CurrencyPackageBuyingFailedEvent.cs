namespace Assets.Scripts.Pool.Events.Platform
{
	/// <summary>
	/// Fired when an in-app purchase has failed
	/// </summary>
	public class CurrencyPackageBuyingFailedEvent
	{
	}
}
