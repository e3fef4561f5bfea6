/*
 * Carries a bonus outcome: a status plus a delay before the bonus is granted. Serialize and
 * Deserialize handle them as the named fields "status" and "grantAfter", in the same order.
 */
using System;

using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Bonus.Results
{
    [Serializable]
    public class BonusPerform : Serializable
    {
        private BonusPerformStatus status;
        private TimeSpan grantAfter;

        public BonusPerform()
        {
        }
        /// <summary>
        /// Only the delay is set here; status keeps its enum default until it is assigned.
        /// </summary>
        public BonusPerform(TimeSpan grantAfter)
        {
            this.grantAfter = grantAfter;
        }

        public BonusPerformStatus Status
        {
            get { return status; }
            set { status = value; }
        }
        public TimeSpan GrantAfter
        {
            get { return grantAfter; }
            set { grantAfter = value; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("status", status);
            builder.Write("grantAfter", grantAfter);
        }
        public override void Deserialize(Parser parser)
        {
            status = (BonusPerformStatus)parser.ReadEnum(typeof(BonusPerformStatus), "status");
            grantAfter = parser.ReadTimeSpan("grantAfter");
        }
    }
}
