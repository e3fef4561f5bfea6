/*
 * Holds one trace rule made of a mode, an action and a string value. The properties are read-only,
 * so only the constructor and Deserialize set the fields; Deserialize reads the enums back in the
 * order Serialize writes them.
 */
using System;

using Drarorel.Caching;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.IO;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Tracing {
    public class TraceRule : Serializable {

        protected TraceRuleMode mode;
        protected TraceRuleAction action;
        protected string value;

        public TraceRule() {
        }
        public TraceRule(TraceRuleMode mode, TraceRuleAction action, string value) {
            this.mode = mode;
            this.action = action;
            this.value = value;
        }

        public TraceRuleMode Mode {
            get { return this.mode; }
        }
        public TraceRuleAction Action {
            get { return this.action; }
        }
        public string Value {
            get { return this.value; }
        }

        public override void Serialize(Builder builder) {

            builder.Write("mode", this.mode);
            builder.Write("action", this.action);
            builder.Write("value", this.value);
        }
        public override void Deserialize(Parser parser) {

            this.mode = (TraceRuleMode)parser.ReadEnum(typeof(TraceRuleMode), "mode");
            this.action = (TraceRuleAction)parser.ReadEnum(typeof(TraceRuleAction), "action");
            this.value = parser.ReadString("value");
        }
    }
}
