/*
 * Holds per-worker settings and loads them from the drarorel/workers XML node into the parameter
 * table, keyed by each child's name attribute. Find returns the stored entry or stores a new
 * default one. Parse reuses existing entries, so threads, queue limit and timeout keep earlier
 * values when an attribute is missing, while a missing enabled attribute resets Enabled to true.
 */
using System;
using System.Xml;
using Drarorel.Configuration;
using Drarorel.Utilities;

namespace Drarorel.Threading.Configuration
{
	internal sealed class WorkerSection
	{
		public bool Enabled;
		/// <summary>
		/// Timeout.Infinite is -1.
		/// </summary>
		public int Threads = System.Threading.Timeout.Infinite;
		public int QueueLimit = 1000;
		public TimeSpan Timeout = TimeSpan.FromSeconds( 90 );

		public WorkerSection() { }
	}

	internal sealed class WorkersSection : ConfigSection
	{
		public WorkersSection() { }

		public WorkerSection Find( string name )
		{
			WorkerSection worker = this.parameters.GetValue<WorkerSection>(name);
			if( worker == null )
			{
				// These values repeat the field initializers above, so a change to one set should
				// be made to the other as well.
				worker = new WorkerSection { Enabled = true, Threads = System.Threading.Timeout.Infinite, QueueLimit = 1000, Timeout = TimeSpan.FromSeconds( 90 ) };
				this.parameters.Add( name, worker );
			}
			return worker;
		}

		protected internal override void Parse( System.Xml.XmlNode rootNode, string xPath )
		{
			if( rootNode == null ) return;

			XmlNode node = XmlUtil.GetNode( rootNode, "//drarorel/workers" );
			// When the workers node is missing, entries already stored stay unchanged.
			if( node != null )
			{
				foreach( XmlNode child in node.ChildNodes )
				{
					if( child.NodeType != XmlNodeType.Element ) continue;
					string name = XmlUtil.GetValue<string>( child, "name" );

					WorkerSection worker = this.parameters.GetValue<WorkerSection>(name) ?? new WorkerSection();
					// Enabled falls back to true, not to its previous value.
					worker.Enabled = XmlUtil.GetValue( child, "enabled", true );
					worker.Threads = XmlUtil.GetValue( child, "threads", worker.Threads );
					worker.QueueLimit = XmlUtil.GetValue( child, "queueLimit", worker.QueueLimit );
					worker.Timeout = XmlUtil.GetValue( child, "timeout", worker.Timeout );

					this.parameters.Add( name, worker );
				}
			}
		}
	}
}
