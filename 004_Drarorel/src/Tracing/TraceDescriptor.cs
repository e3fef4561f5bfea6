/*
 * Holds the settings for one trace: a key with a numeric id, enable and debug switches, an
 * optional rule collection and an optional profile table. Serialize and Deserialize use the same
 * entry names in the same order, so what one writes through a Builder the other reads back through
 * a Parser.
 */
using System;

namespace Drarorel.Tracing
{
    using Drarorel.Collections;
    using Drarorel.Serialization;
    using Drarorel.Utilities;

    [Serializable]
    public class TraceDescriptor : Serializable
    {
        /// <summary>
        /// Numeric identity. The Key setter fills it from a hash of the key, while the constructors
        /// and Deserialize assign it directly.
        /// </summary>
        protected int id;
        protected string key;
        protected bool enabled;
        protected bool debugEnabled;
        protected Collection<TraceRule> rules;
        protected CustomTable profile;

        public TraceDescriptor() { }

        /// <summary>
        /// Throws ArgumentNullException whenever StringUtil.IsNullOrEmpty reports the key. Rules
        /// and profile may stay null. The id is not derived here, so it stays 0 until ID or Key is
        /// set.
        /// </summary>
        public TraceDescriptor(string key, bool enabled, bool debugEnabled, Collection<TraceRule> rules = null, CustomTable profile = null)
        {
            if (StringUtil.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            this.key = key;
            this.enabled = enabled;
            this.debugEnabled = debugEnabled;
            this.rules = rules;
            this.profile = profile;
        }

        /// <summary>
        /// Copies every field by plain assignment, id included; rules and profile are not cloned
        /// here.
        /// </summary>
        protected TraceDescriptor(TraceDescriptor descriptor)
        {
            this.id = descriptor.id;
            this.key = descriptor.key;
            this.enabled = descriptor.enabled;
            this.debugEnabled = descriptor.debugEnabled;
            this.rules = descriptor.rules;
            this.profile = descriptor.profile;
        }

        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        public string Key
        {
            get { return key; }
            set
            {
                key = value;
                // Recomputes id on every key change, so ID and Key match when set through this
                // property. Setting ID afterwards replaces the hashed value.
                id = StringUtil.ToHashCode(key, true);
            }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public virtual bool DebugEnabled
        {
            get { return debugEnabled; }
            set { debugEnabled = value; }
        }

        public Collection<TraceRule> Rules
        {
            get { return rules; }
            set { rules = value; }
        }

        public CustomTable Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("id", id);
            builder.Write("key", key);
            builder.Write("enabled", enabled);
            builder.Write("debugEnabled", debugEnabled);
            builder.WriteCollection<TraceRule>("rules", rules);
            builder.Write("profile", profile);
        }

        /// <summary>
        /// A missing "profile" entry falls back to null.
        /// </summary>
        public override void Deserialize(Parser parser)
        {
            id = parser.ReadInt32("id");
            key = parser.ReadString("key", false);
            enabled = parser.ReadBoolean("enabled");
            debugEnabled = parser.ReadBoolean("debugEnabled");
            rules = parser.ReadCollection<TraceRule>("rules");
            profile = parser.ReadTable("profile", null);
        }
    }
}
