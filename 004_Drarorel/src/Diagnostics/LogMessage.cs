/*
 * Carries one log entry's fields from creation to the writers, stamping the local time at
 * construction. Only type, header, message, trace and time have properties, and ToString gives a
 * short one-line form.
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Diagnostics
{
    /// <summary>
    /// One log line as the writers pass it around: type, header, message, trace and output flags,
    /// stamped with the local time it was created.
    /// </summary>
    public class LogMessage : Serializable
    {
        protected string key;
        protected LogMessageType type;
        protected int code;
        protected string source;
        protected string header;
        protected string trace;
        protected string message;
        /// <summary>
        /// Protected internal, unlike the other fields, so code in the same assembly can read and
        /// change the output flags.
        /// </summary>
        protected internal LogOutputFlags flags;
        protected DateTime time;

        public LogMessage()
        {
            time = DateTime.Now;
        }

        public LogMessage(string key, LogMessageType type, int code, string source, string header, string trace,
            string message, LogOutputFlags flags)
        {
            this.key = key;
            this.type = type;
            this.code = code;
            this.source = source;
            this.header = header;
            this.trace = trace;
            this.message = message;
            this.flags = flags;
            time = DateTime.Now;
        }

        public LogMessageType Type
        {
            get { return type; }
        }

        public string Header
        {
            get { return header; }
        }

        public string Message
        {
            get { return message; }
        }

        public string Trace
        {
            get { return trace; }
        }

        public DateTime Time
        {
            get { return time; }
        }

        public override string ToString()
        {
            // Gives "[14:05:09] " then the type's enum name, the header and the message. The date
            // is left out, and a null header or message prints as empty.
            return "[" + time.ToString("HH:mm:ss") + "] " + type + " " + header + ": " + message;
        }
    }
}
