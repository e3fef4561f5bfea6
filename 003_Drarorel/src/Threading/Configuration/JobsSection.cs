/*
 * Keeps a table of per-job settings filled from the jobs element of the configuration XML, plus a
 * gcInterval value. Parse merges each named child element into any entry already stored under that
 * name. Find returns a stored entry, or creates, stores and returns a default one, so repeated
 * lookups for one name share a single entry.
 */
using System;
using System.Xml;

using Drarorel.Collections;
using Drarorel.Configuration;
using Drarorel.Utilities;

namespace Drarorel.Threading.Configuration
{
    /// <summary>
    /// Reads job entries from drarorel/jobs, keyed by their name attribute.
    /// </summary>
    sealed class JobsSection : ConfigSection
    {
        /// <summary>
        /// Zero when the jobs element or its gcInterval attribute is missing.
        /// </summary>
        TimeSpan gcInterval;

        public JobsSection() { }

        public TimeSpan GcInterval
        {
            get { return this.gcInterval; }
        }

        public JobSection Find(string name)
        {
            JobSection section;
            // Unknown names get a stored default: enabled, a default CustomBoolean, and zero
            // interval and timeout.
            if((section = this.parameters.GetValue<JobSection>(name)) == null)
            {
                this.parameters.Add(name, section = new JobSection
                {
                    Enabled = true, Synchronized = new CustomBoolean() , Interval=TimeSpan.Zero , Timeout  = TimeSpan.Zero
                });
            }
            return section;
        }

        protected internal override void Parse(XmlNode rootNode, string xPath)
        {
            if (rootNode == null)
            {
                return;
            }
            XmlNode node = XmlUtil.GetNode(rootNode, "//drarorel/jobs", true);
            if (node != null)
            {
                this.gcInterval = XmlUtil.GetValue<TimeSpan>(node, "gcInterval", TimeSpan.Zero);
                foreach (XmlNode jobNode in node.ChildNodes)
                {
                    // Comments, text and other non-element children are skipped.
                    if (jobNode.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    var key = XmlUtil.GetValue<string>(jobNode, "name", null);
                    // Reuses the entry already stored for this name, so attributes left out keep
                    // their earlier values.
                    var j = this.parameters.GetValue<JobSection>(key) ?? new JobSection();

                    // enabled falls back to true, not to the stored value, so leaving it out
                    // re-enables a job.
                    j.Enabled = XmlUtil.GetValue<bool>(jobNode, "enabled", true);
                    j.Interval = XmlUtil.GetValue<TimeSpan>(jobNode, "interval", j.Interval);
                    j.Synchronized = new CustomBoolean(XmlUtil.GetValue<bool>(jobNode, "synchronized", j.Synchronized.Value));
                    j.Timeout = XmlUtil.GetValue<TimeSpan>(jobNode, "timeout", j.Timeout);

                    this.parameters.Add(key, j);
                }
            }
            else
            {
                // Without a jobs element only gcInterval is reset; the stored entries stay as they
                // were.
                this.gcInterval = TimeSpan.Zero;
            }
        }
    }
}
