/*
 * Two time display modes; Numeral is zero and the default.
 */
namespace Assets.Scripts.Pool.Utils.Time
{
	public enum TimeMode
	{
		Numeral,
		Abbreviation
	}
}
