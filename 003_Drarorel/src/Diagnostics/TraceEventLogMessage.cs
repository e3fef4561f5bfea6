/*
 * Holds an already assembled trace event: its creation time, action, version, value list and
 * delay. ToTraceEvent sends those values unchanged when the list has entries, and otherwise falls
 * back to the positional list that ClientLogMessage builds.
 */
using Drarorel.Collections;
using System;

namespace Drarorel.Diagnostics
{
  public class TraceEventLogMessage : ClientLogMessage
  {
    protected CustomList values;

    /// <summary>
    /// Uses the parameterless base constructor, so type, header, trace and message are not set
    /// here.
    /// </summary>
    public TraceEventLogMessage(DateTime createTime, string action, int version, CustomList values, int delay = 0)
    {
      this.createTime = createTime;
      this.action = action;
      this.version = version;
      this.values = values;
      this.delay = delay;
    }

    public DateTime CreateTime
    {
      get { return this.createTime; }
    }

    public CustomList Values
    {
      get { return this.values; }
    }

    public override Tracing.ClientTraceEvent ToTraceEvent()
    {
      if (CustomList.IsNotNullOrEmpty(this.values))
      {
        return new Drarorel.Tracing.ClientTraceEvent(this.createTime, this.action, this.version, this.values, this.delay);
      }
      return base.ToTraceEvent();
    }
  }
}
