/*
 * A byte-backed enum in which Action is 0 and Namespace is 1.
 */
using System;

namespace Drarorel.Tracing {
    public enum TraceRuleMode : byte {
        Action,
        Namespace
    }
}
