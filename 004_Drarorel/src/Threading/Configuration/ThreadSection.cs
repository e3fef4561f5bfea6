/*
 * Holds thread model and pool size settings, with constructor defaults that Parse overwrites from
 * the drarorel/thread XML node. Instance returns the copy held by ConfigManager. The model is read
 * only on the first Parse, while every other value is recomputed on each call.
 */
using System;
using System.Xml;
using Drarorel.Configuration;
using Drarorel.Utilities;

namespace Drarorel.Threading.Configuration
{
	public sealed class ThreadSection : ConfigSection
	{
		private bool autoMode;
		private ThreadModel model;
		private string[] orderByHeaders;
		private bool modelInitialized = false;

		private int iocpMin;
		private int iocpMax;
		private int workerMin;
		private int workerMax;

		public ThreadSection()
		{
			this.autoMode = true;
			this.iocpMin = this.workerMin = 2;
			// The constructor allows 32 threads per processor, but Parse falls back to 8: on 4
			// processors that is 128 here and 32 after parsing.
			this.iocpMax = this.workerMax = Environment.ProcessorCount * 32;
			this.model = ThreadModel.ThreadPool;
			this.orderByHeaders = new string[] { };
			this.SetParameters( new Collections.CustomTable() );
		}

		public static ThreadSection Instance { get { return ConfigManager.GetSection<ThreadSection>(); } }

		public bool AutoMode { get { return this.autoMode; } }
		public int IocpMin { get { return this.iocpMin; } }
		public int IocpMax { get { return this.iocpMax; } }
		public int WorkerMin { get { return this.workerMin; } }
		public int WorkerMax { get { return this.workerMax; } }
		public ThreadModel Model { get { return this.model; } }
		public string[] OrderByHeaders { get { return this.orderByHeaders; } }

		protected internal override void Parse( System.Xml.XmlNode rootNode, string xPath )
		{
			if( rootNode == null ) return;
			// Processor count times 8, used both as the default maximum and as the floor for
			// workerMax.
			int cpuCount = Environment.ProcessorCount * 8;

			XmlNode node = XmlUtil.GetNode( rootNode, "//drarorel/thread/" );

			this.autoMode = XmlUtil.GetValue( node, "autoMode", true );
			// Later reparses keep the first model read.
			if( this.modelInitialized == false )
			{
				// Parsed case-insensitively; an unknown name makes Enum.Parse throw.
				this.model = (ThreadModel)Enum.Parse( typeof(ThreadModel), XmlUtil.GetValue( node, "model", "ThreadPool" ), true );
				this.modelInitialized = true;
			}
			// A null result from StringUtil.ToArray is replaced by an empty array, so
			// OrderByHeaders is never null after parsing.
			this.orderByHeaders = StringUtil.ToArray( XmlUtil.GetValue( node, "orderByHeaders", string.Empty ) ) ?? new string[] { };

			XmlNode iocp = XmlUtil.GetNode( rootNode, "//drarorel/thread/iocpPool" );
			// IOCP limits are taken as written, without the clamping applied to the worker pool
			// below.
			this.iocpMin = iocp == null ? 1 : XmlUtil.GetValue( iocp, "min", 1 );
			this.iocpMax = iocp == null ? cpuCount : XmlUtil.GetValue( iocp, "max", cpuCount );

			XmlNode thread = XmlUtil.GetNode( rootNode, "//drarorel/thread/workerPool" );
			// The worker minimum is at least 1.
			this.workerMin = Math.Max( 1, thread == null ? 1 : XmlUtil.GetValue( thread, "min", 1 ) );
			// The worker maximum can only raise the default: on 4 processors, max="10" still gives
			// Max(32, 10) = 32.
			this.workerMax = Math.Max( cpuCount, thread == null ? cpuCount : XmlUtil.GetValue( thread, "max", cpuCount ) );
		}
	}
}
