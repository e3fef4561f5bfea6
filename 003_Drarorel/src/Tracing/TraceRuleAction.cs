/*
 * Whether a trace rule includes or excludes its matches; Include is zero.
 */
namespace Drarorel.Tracing
{
    public enum TraceRuleAction : byte
    {
        Include = 0,
        Exclude
    }
}
