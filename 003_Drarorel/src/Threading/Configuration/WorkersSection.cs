/*
 * Keeps a table of per-worker settings filled from the workers element of the configuration XML.
 * Parse merges each named child element into any entry already stored under that name. Find
 * returns a stored entry, or creates and stores one with enabled set to true, -1 threads, a queue
 * limit of 1000 and a 90-second timeout.
 */
using System;
using System.Xml;

using Drarorel.Collections;
using Drarorel.Configuration;
using Drarorel.Utilities;

namespace Drarorel.Threading.Configuration
{
    /// <summary>
    /// Reads worker entries from drarorel/workers, keyed by their name attribute.
    /// </summary>
    sealed class WorkersSection : ConfigSection
    {
        public WorkersSection() { }

        public WorkerSection Find(string name)
        {
            WorkerSection section;
            if ((section = this.parameters.GetValue<WorkerSection>(name)) == null)
            {
                this.parameters.Add(name, section = new WorkerSection
                {
                    Enabled = true,
                    Threads = -1,
                    QueueLimit = 1000,
                    Timeout = TimeSpan.FromSeconds(90)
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
            XmlNode node = XmlUtil.GetNode(rootNode, "//drarorel/workers", true);
            // Without a workers element the table is left unchanged.
            if (node != null)
            {
                foreach (XmlNode workerNode in node.ChildNodes)
                {
                    if (workerNode.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    var key = XmlUtil.GetValue<string>(workerNode, "name", null);
                    // Existing entries are updated in place, so threads, queueLimit and timeout
                    // keep their earlier values when those attributes are absent.
                    var worker = this.parameters.GetValue<WorkerSection>(key) ?? new WorkerSection();

                    // enabled resets to true when the attribute is missing, even if an earlier
                    // parse disabled the worker.
                    worker.Enabled = XmlUtil.GetValue<bool>(workerNode, "enabled", true);
                    worker.Threads = XmlUtil.GetValue<int>(workerNode, "threads", worker.Threads);
                    worker.QueueLimit = XmlUtil.GetValue<int>(workerNode, "queueLimit", worker.QueueLimit);
                    worker.Timeout = XmlUtil.GetValue<TimeSpan>(workerNode, "timeout", worker.Timeout);

                    this.parameters.Add(key, worker);
                }
            }
        }
    }
}
