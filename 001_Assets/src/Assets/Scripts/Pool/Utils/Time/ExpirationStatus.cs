/*
 * Values are fixed at 0 to 3; NotExpiration is 0, so it is the default.
 */
namespace Assets.Scripts.Pool.Utils.Time
{
	public enum ExpirationStatus
	{
		NotExpiration = 0,
		Immature = 1,
		Overdue = 2,
		Available = 3
	}
}
