/*
 * Serializable rule made of a mode, an action and a string value, all read-only after construction
 * or deserialization. Builders below version 40200 receive only the part of the value before the
 * first '|'.
 */
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Tracing
{
    public class TraceRule : Serializable
    {
        #region Constructor

        public TraceRule() { }
        public TraceRule(TraceRuleMode mode, TraceRuleAction action, string value)
        {
            this.mode = mode;
            this.action = action;
            this.value = value;
        }

        #endregion

        #region Variables

        protected TraceRuleMode mode;
        protected TraceRuleAction action;
        protected string value;

        #endregion

        #region Properties

        public TraceRuleMode Mode { get { return mode; } }
        public TraceRuleAction Action { get { return action; } }
        public string Value { get { return value; } }

        #endregion

        #region Overridable members
        public override void Serialize(Builder builder)
        {
            if (builder.Version >= 40200)
            {
                builder.Write("mode", mode);
                builder.Write("action", action);
                builder.Write("value", value);
            }
            else
            {
                builder.Write("mode", mode);
                builder.Write("action", action);
                builder.Write("value", TrimValue(value));
            }
        }
        /// <summary>
        /// Reads all three fields whatever the parser version is, so the value is taken as written.
        /// </summary>
        public override void Deserialize(Parser parser)
        {
            mode = (TraceRuleMode)parser.ReadEnum(typeof(TraceRuleMode), "mode");
            action = (TraceRuleAction)parser.ReadEnum(typeof(TraceRuleAction), "action");
            value = parser.ReadString("value");
        }

        #endregion

        #region Private methods

        /// <summary>
        /// 'abc|def' gives 'abc'; a value without '|', or a null or empty value, is returned
        /// unchanged.
        /// </summary>
        private string TrimValue(string v) { if (StringUtil.IsNullOrEmpty(v)) return v; int i = v.IndexOf('|'); return (i < 0 ? v : v.Substring(0, i)); }

        #endregion
    }
}
