/*
 * Describes a trace setting keyed by a string: an id, enabled and debug flags, a collection of
 * TraceRule entries and a profile table. Serialize and Deserialize handle the fields by name in a
 * fixed order.
 */
using System;

using Drarorel.Caching;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.IO;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Tracing {
    [Serializable]
    public class TraceDescriptor : Serializable {

        protected int id;
        protected string key;
        protected bool enabled;
        protected bool debugEnabled;
        protected Collection<TraceRule> rules;
        protected CustomTable profile;

        public TraceDescriptor() {
        }
        /// <summary>
        /// A null or empty key throws. id stays 0 here, because only the Key setter derives it.
        /// </summary>
        public TraceDescriptor(string key, bool enabled, bool debugEnabled, Collection<TraceRule> rules = null, CustomTable profile = null) {

            if (StringUtil.IsNullOrEmpty(key)) {
                throw new ArgumentNullException("key");
            }

            this.key = key;
            this.enabled = enabled;
            this.debugEnabled = debugEnabled;

            this.rules = rules;
            this.profile = profile;
        }
        /// <summary>
        /// Copies field by field; rules and profile are the same references, so changes made
        /// through either object are seen by both.
        /// </summary>
        protected TraceDescriptor(TraceDescriptor descriptor) {
            this.id = descriptor.id;
            this.key = descriptor.key;
            this.enabled = descriptor.enabled;
            this.debugEnabled = descriptor.debugEnabled;
            this.rules = descriptor.rules;
            this.profile = descriptor.profile;
        }

        public int ID {
            get { return this.id; }
            set { this.id = value; }
        }

        public string Key {
            get { return this.key; }
            // Setting Key recomputes id through StringUtil.ToHashCode, overwriting any ID set
            // earlier.
            set {
                this.key = value;
                this.id = StringUtil.ToHashCode(this.key, true);
            }
        }

        public bool Enabled {
            get { return this.enabled; }
            set { this.enabled = value; }
        }
        
        public bool DebugEnabled {
            get { return this.debugEnabled; }
            set { this.debugEnabled = value; }
        }

        public Collection<TraceRule> Rules {
            get { return this.rules; }
            set { this.rules = value; }
        }

        public CustomTable Profile {
            get { return this.profile; }
            set { this.profile = value; }
        }

        public override void Serialize(Builder builder) {

            builder.Write("id", this.id);
            builder.Write("key", this.key);
            builder.Write("enabled", this.enabled);
            builder.Write("debugEnabled", this.debugEnabled);
            builder.WriteCollection("rules", this.rules);
            builder.Write("profile", this.profile);
        }
        /// <summary>
        /// id is taken from the stream, not recomputed from key, so a stored id and key stay as
        /// written.
        /// </summary>
        public override void Deserialize(Parser parser) {

            this.id = parser.ReadInt32("id");
            this.key = parser.ReadString("key", false);
            this.enabled = parser.ReadBoolean("enabled");
            this.debugEnabled = parser.ReadBoolean("debugEnabled");
            this.rules = parser.ReadCollection<TraceRule>("rules");
            this.profile = parser.ReadTable("profile", null);
        }
    }
}
