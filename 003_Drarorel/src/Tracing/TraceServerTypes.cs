/*
 * Server environment kinds for tracing, with Unknown as the zero default.
 */
namespace Drarorel.Tracing
{
    public enum TraceServerTypes : byte
    {
        Unknown = 0,
        Production,
        Test,
        Dev,
        Local
    }
}
