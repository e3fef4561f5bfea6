/*
 * Two outcomes, Canceled and Failed; an unset Reason reads as Canceled.
 */
namespace Assets.Scripts.Pool.Events.Platform
{
    public enum Reason
    {
        Canceled,
        Failed
    }
}
