/*
 * Carries one client log entry together with the exception, caller stack and caller type behind
 * it, and turns it into a ClientTraceEvent. The main constructor stamps the UTC creation time and
 * fixed action and version values, and ToTraceEvent passes these through unchanged. Derived
 * messages may set those fields themselves and override the conversion.
 */
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Diagnostics.LogDistributor;
using Drarorel.Tracing;
using Drarorel.Utilities;
using System;
using System.Diagnostics;

namespace Drarorel.Diagnostics
{
  public class ClientLogMessage : LogMessage
  {
    protected DateTime createTime;
    protected string action;
    protected int version;
    protected StackTrace callerStack;
    private string callerStackString;
    protected Type callerType;
    protected Exception e;

    public ClientLogMessage() 
    {
    }

    /// <summary>
    /// createTime, action and version are set here only; the parameterless constructor leaves them
    /// at their defaults for subclasses to fill.
    /// </summary>
    public ClientLogMessage(LogType type, string header, string trace, string message, Exception e, StackTrace callerStack, Type callerType, LogOutputFlags flags = LogOutputFlags.None)
      : base(String.Empty, type, null, header, trace, message, flags)
    {
      this.createTime = DateTime.UtcNow;
      this.e = e;
      this.callerStack = callerStack;
      this.callerType = callerType;
      this.action = "ec";
      this.version = 0;
    }

    public string CallerNS
    {
      get { return this.callerType != null ? this.callerType.Namespace : null; }
    }

    public string CallerName
    {
      get { return this.callerType != null ? this.callerType.Name : null; }
    }

    public string CallerStack
    {
      get
      {

        // The formatted stack is built on first access and cached; if formatting throws, the cache
        // stays empty and the next access tries again.
        if (this.callerStack != null && StringUtil.IsNullOrEmpty(this.callerStackString))
        {
          try
          {
            this.callerStackString = ClientLogWriter.ToStackString(this.callerStack, 3, null);
          }
          catch (Exception) 
          {
          }
        }
        return this.callerStackString;
      }
    }

    public Exception Ex
    {
      get { return this.e; }
    }

    public virtual ClientTraceEvent ToTraceEvent()
    {
      DateTime actionTime = this.createTime;
      string traceAction = this.action;
      int traceVersion = this.version;

      // The event parameters are positional, so the order and count of these fifteen entries must
      // stay as they are; trace and message travel together in the nested table under "t" and "m".
      CustomList eventParams = new CustomList()
      {
        "client." +this.type,
        "system",
        this.type.ToString().ToLower(),
        null,
        0,
        0,
        0,
        0,
        this.key,
        this.ip,
        this.header,
        DateTime.MinValue,
        DateTime.MinValue,
        new CustomTable()
        {
          { "t", this.trace },
          { "m", this.message }
        },
        "logger"
      };

      return new ClientTraceEvent(actionTime, traceAction, traceVersion, eventParams);
    }
  }
}
