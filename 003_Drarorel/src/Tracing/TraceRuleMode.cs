/*
 * Whether a trace rule matches by action or by namespace.
 */
using System;

namespace Drarorel.Tracing
{
    public enum TraceRuleMode : byte
    {
        Action = 0,
        Namespace
    }
}
