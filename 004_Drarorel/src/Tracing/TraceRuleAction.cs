/*
 * Byte-backed rule outcome: Include (0) or Exclude (1).
 */
using System;

namespace Drarorel.Tracing {
    public enum TraceRuleAction : byte {
        Include,
        Exclude,
    }
}
