/*
 * Event with no payload, so the type alone is the signal.
 */
using Assets.Scripts.Pool.Model;

namespace Assets.Scripts.Pool.Events
{
	public class CoinsWithdrawPressedEvent : AbstractEvent
	{
	}
}
