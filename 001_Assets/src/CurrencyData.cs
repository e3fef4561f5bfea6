/*
 * Payload for a currency-award notification: amount, currency kind and message text.
 */
using Drarorel.Multiplayer;

public class CurrencyData : PoolNotificationData
{
	public long Amount;
	public CurrencyType Currency;
	public string Text;

	public CurrencyData() : base(PoolNotifications.Type.AddCurrency)
	{
		
	}
}
