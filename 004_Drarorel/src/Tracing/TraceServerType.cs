/*
 * Byte-backed trace server kinds; Unknown is 0, the default.
 */
namespace Drarorel.Tracing {
    public enum TraceServerType : byte {
        Unknown,
        Production,
        Test,
        Dev,
        Local
    }
}
