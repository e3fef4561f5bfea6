/*
 * Maps currency keys to and from the CurrencyType and RealCurrencyType enums. IsCoins and IsCash
 * compare a key against the long names through StringUtil.IsEquals with its third argument set to
 * true. FromString first accepts the long names and their short forms, then falls back to an enum
 * parse.
 */
using Drarorel.Utilities;

namespace Drarorel.Multiplayer
{
	public static class Currencies
	{
		public const string COINS = "COINS";
		public const string CASH = "CASH";

		public static bool IsCoins(string currency)
		{
			return StringUtil.IsEquals(COINS, currency, true);
		}
		public static bool IsCash(string currency)
		{
			return StringUtil.IsEquals(CASH, currency, true);
		}
		public static CurrencyType FromString(string value)
		{
			// The switch is case-sensitive. "CASH" and "GOL" give Cash, and "COINS" and "CON" give
			// Coins. Any other text, including "cash" or null, goes to Enum.Parse, which ignores
			// case and throws on null or on a name that matches no member.
			switch (value)
			{
				//since 4.3.0: this keys has been shrunk from COINS to CON, CASH to GOL
				case CASH:
				case "GOL":
					return CurrencyType.Cash;
				case COINS:
				case "CON":
					return CurrencyType.Coins;
				default:
					return (CurrencyType)System.Enum.Parse(typeof(CurrencyType), value, true);
			}
		}
		public static RealCurrencyType RealFromString(string value)
		{
			return (RealCurrencyType)System.Enum.Parse(typeof(RealCurrencyType), value, true);
		}
		public static string ToString(CurrencyType value)
		{
			return value.ToString();
		}
		public static string ToString(RealCurrencyType value)
		{
			return value.ToString();
		}
	}
}
