/*
 * Describes one connectivity problem so it can be reported. Each instance gets a process-wide
 * sequence number and a token built from the current UTC ticks and the attempt duration.
 * ToUrlParams puts the issue type, fallback details, resolved state and identifiers from the
 * application and game context into a CustomTable and returns its string form.
 */
using System;
using Drarorel.Collections;
using Drarorel.Communication;
using Drarorel.Context;
using Drarorel.Net;
using Drarorel.Utilities;

namespace Drarorel.Diagnostics
{
    public class ConnectivityIssueItem
    {
        /// <summary>
        /// Shared by all instances and advanced through InterlockedUtil.Increment in each
        /// constructor.
        /// </summary>
        private static int counter;

        protected string token;
        protected ConnectivityIssueType type;
        protected TimeSpan attemptDuration;
        protected ConnectionFallbackData details;
        /// <summary>
        /// 0 until SetResolved is called, then 1; sent under "r".
        /// </summary>
        protected int resolved;
        protected int c;
        protected TimeSpan sendDelay;
        protected bool performPing;

        /// <summary>
        /// Short form: ping on, and a send delay of DateTimeUtil.TS_SECONDS_10.
        /// </summary>
        public ConnectivityIssueItem(ConnectivityIssueType type, TimeSpan attemptDuration,
            ConnectionFallbackData details) : this(type, attemptDuration, details, true, DateTimeUtil.TS_SECONDS_10)
        {
        }

        public ConnectivityIssueItem(ConnectivityIssueType type, TimeSpan attemptDuration,
            ConnectionFallbackData details, bool performPing, TimeSpan sendDelay)
        {
            c = InterlockedUtil.Increment(ref counter);
            // For example, ticks 1000 and an attempt of 50 ticks give "1000_50".
            token = DateTime.UtcNow.Ticks + "_" + attemptDuration.Ticks;
            this.type = type;
            this.attemptDuration = attemptDuration;
            // A null details object is replaced by an empty one, so ToUrlParams can always add to
            // it.
            this.details = details ?? new ConnectionFallbackData();
            this.performPing = performPing;
            this.sendDelay = sendDelay;
        }

        public ConnectivityIssueType Type
        {
            get { return type; }
        }

        public ConnectionFallbackData Details
        {
            get { return details; }
        }

        public bool PerformPing
        {
            get { return performPing; }
        }

        public TimeSpan SendDelay
        {
            get { return sendDelay; }
        }

        public void SetResolved()
        {
            resolved = 1;
        }

        public virtual string ToUrlParams(ConnectionFallbackData data)
        {
            string uid;
            try
            {
                // Any exception from GetIdentifier yields the text "FailedToGenerateUID".
                uid = GetIdentifier();
            }
            catch (Exception)
            {
                uid = "FailedToGenerateUID";
            }

            // Writes the sequence number into details under "09" before details is serialized as
            // "d". This changes the stored details, and each call repeats it.
            details.Add("09", c);
            var table = new CustomTable();
            table.Add("uniqueid", uid);
            table.Add("gid", ApplicationManager.Key);
            table.Add("t", (int) type);
            table.Add("uid", ContextContainer.GameContext.UserIndex);
            table.Add("gst", ContextContainer.GameContext.GuestID);
            table.Add("d", details.ToString());
            table.Add("r", resolved);
            return table.ToString();
        }

        protected string GetIdentifier()
        {
            try
            {
                return null;
            }
            catch (Exception)
            {
                return "FailedToGenerateUID";
            }
        }
    }
}
