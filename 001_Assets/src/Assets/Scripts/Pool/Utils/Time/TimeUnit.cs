/*
 * Time units from milliseconds to days; None is zero, so it is the default.
 */
namespace Assets.Scripts.Pool.Utils.Time
{
	public enum TimeUnit
	{
		None,
		Milliseconds,
		Seconds,
		Minutes,
		Hours,
		Days
	}
}
