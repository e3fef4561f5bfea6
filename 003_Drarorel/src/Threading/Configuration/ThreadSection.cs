/*
 * Holds thread pool limits and the network threading model. Values start from built-in defaults
 * and are overwritten by Parse from the thread element of the configuration XML. Each Parse call
 * re-reads autoMode, the header list and the min and max counts for the IOCP and worker pools, but
 * the network model is taken only from the first call. Instance fetches the shared section from
 * ConfigManager.
 */
using System;
using System.Xml;

using Drarorel.Collections;
using Drarorel.Configuration;
using Drarorel.Utilities;

namespace Drarorel.Threading.Configuration
{
    /// <summary>
    /// Thread pool settings read from drarorel/thread, with defaults of 2 to 32 threads per
    /// processor.
    /// </summary>
    public sealed class ThreadSection : ConfigSection
    {
        bool autoMode;

        ThreadModel netModel;
        string[] netOrderByHeaders;
        /// <summary>
        /// Set after the first Parse, so later parses keep the first model that was read.
        /// </summary>
        bool netModelInitialized;

        int iocpMin;
        int iocpMax;
        int workerMin;
        int workerMax;

        public ThreadSection()
        {
            this.autoMode = true;
            this.iocpMin = this.workerMin = 2;
            // Upper bounds scale with the machine; for example, 8 processors give 256.
            this.iocpMax = this.workerMax = Environment.ProcessorCount * 32;
            this.netModel = ThreadModel.ThreadPool;
            this.netOrderByHeaders = new string[0];

            // Starts with an empty parameter table.
            this.SetParameters(new CustomTable());
        }

        public static ThreadSection Instance
        {
            get { return Drarorel.Configuration.ConfigManager.GetSection<ThreadSection>(); }
        }

        public bool AutoMode
        {
            get { return autoMode; }
        }

        public int IocpMin
        {
            get { return iocpMin; }
        }

        public int IocpMax
        {
            get { return iocpMax; }
        }

        public int WorkerMin
        {
            get { return workerMin; }
        }

        public int WorkerMax
        {
            get { return workerMax; }
        }

        public ThreadModel NetModel
        {
            get { return this.netModel; }
        }

        public string[] NetOrderByHeaders
        {
            get { return this.netOrderByHeaders; }
        }

        protected internal override void Parse(XmlNode rootNode, string xPath)
        {
            if (rootNode == null)
            {
                return;
            }
            // Same per-processor bound as the constructor, recomputed here for use as the
            // fallback.
            int maxProcessThreads = Environment.ProcessorCount * 32;

            var globalNode = XmlUtil.GetNode(rootNode, "//drarorel/thread/", true);
            // A missing thread element means auto mode. Otherwise the autoMode attribute is used,
            // defaulting to true.
            this.autoMode = globalNode == null || XmlUtil.GetValue<bool>(globalNode, "autoMode", true);

            var netNode = XmlUtil.GetNode(rootNode, "//drarorel/thread/net", true);
            if (!this.netModelInitialized)
            {
                // The name match ignores case. A value that is not a ThreadModel name makes
                // Enum.Parse throw ArgumentException.
                this.netModel = (ThreadModel)Enum.Parse(typeof(ThreadModel), netNode != null ? XmlUtil.GetValue<string>(netNode, "model", "ThreadPool") : "ThreadPool", true);
                this.netModelInitialized = true;
            }
            // A missing net element and a null split result both give an empty array.
            this.netOrderByHeaders = netNode == null ? new string[] { } : StringUtil.ToArray(XmlUtil.GetValue<string>(netNode,"orderByHeaders" , string.Empty)) ?? new string[] { };

            var iocpNode = XmlUtil.GetNode(rootNode, "//drarorel/thread/iocpPool", true);
            // Each bound falls back on its own: a missing node or missing attribute gives 2 for a
            // minimum and ProcessorCount * 32 for a maximum.
            iocpMin = iocpNode == null ? 2 : XmlUtil.GetValue<int>(iocpNode, "min", 2);
            iocpMax = iocpNode == null ? maxProcessThreads : XmlUtil.GetValue<int>(iocpNode, "max", maxProcessThreads);

            var threadNode = XmlUtil.GetNode(rootNode, "//drarorel/thread/workerPool", true);
            workerMin = threadNode == null ? 2 : XmlUtil.GetValue<int>(threadNode, "min", 2);
            workerMax = threadNode == null ? maxProcessThreads : XmlUtil.GetValue<int>(threadNode, "max", maxProcessThreads);
        }
    }
}
