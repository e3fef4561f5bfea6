/*
 * Holds per-job settings and loads them from the drarorel/jobs XML node into the section's
 * parameter table, keyed by each child's name attribute. Find returns the stored entry for a name,
 * or creates one with defaults, stores it and returns it. On reparse, an existing entry is reused,
 * so interval, flags and timeout keep their earlier values when an attribute is missing.
 */
using System;
using System.Xml;
using Drarorel.Collections;
using Drarorel.Configuration;
using Drarorel.Utilities;

namespace Drarorel.Threading.Configuration
{
	internal sealed class JobSection
	{
		public bool Enabled;
		public JobFlags Flags;
		public TimeSpan Interval;
		public TimeSpan Timeout;

		public JobSection() { }

		/// <summary>
		/// True only if every bit of flag is set: with Flags = A|B, Is(A) is true but Is(A|C) is
		/// false.
		/// </summary>
		public bool Is( JobFlags flag ) { return ( this.Flags & flag ) == flag; }
	}

	internal sealed class JobsSection : ConfigSection
	{
		private TimeSpan gcInterval;

		public JobsSection() { }

		public TimeSpan GcInterval { get { return this.gcInterval; } }

		public JobSection Find( string name )
		{
			JobSection job = this.parameters.GetValue<JobSection>(name);
			if( job == null )
			{
				// Unknown jobs default to enabled with zero interval and timeout, and are stored
				// so later lookups return the same object.
				job = new JobSection { Enabled = true, Flags = JobFlags.Undefined, Interval = TimeSpan.Zero, Timeout = TimeSpan.Zero };
				this.parameters.Add( name, job );
			}
			return job;
		}

		protected internal override void Parse( System.Xml.XmlNode rootNode, string xPath )
		{
			if( rootNode == null ) return;

			XmlNode node = XmlUtil.GetNode( rootNode, "//drarorel/jobs" );
			if( node != null )
			{
				// gcInterval is zero when the attribute or the whole jobs node is missing.
				this.gcInterval = XmlUtil.GetValue( node, "gcInterval", TimeSpan.Zero );

				foreach( XmlNode child in node.ChildNodes )
				{
					if( child.NodeType != XmlNodeType.Element ) continue;
					string name = XmlUtil.GetValue<string>( child, "name" );

					JobSection job = this.parameters.GetValue<JobSection>(name) ?? new JobSection();
					// Unlike the fields below, Enabled falls back to true rather than keeping its
					// previous value.
					job.Enabled = XmlUtil.GetValue( child, "enabled", true );
					job.Interval = XmlUtil.GetValue( child, "interval", job.Interval );
					// The config may write flags as "A|B"; replacing '|' with ',' gives "A,B",
					// which Enum.Parse accepts. Matching is case-sensitive, and Enum.Parse throws
					// on an unknown name.
					job.Flags = (JobFlags)Enum.Parse( typeof(JobFlags), XmlUtil.GetValue( child, "flags", job.Flags.ToString() ).Replace( '|', ',' ) );
					job.Timeout = XmlUtil.GetValue( child, "timeout", job.Timeout );

					this.parameters.Add( name, job );
				}
			}
			else this.gcInterval = TimeSpan.Zero;
		}
	}
}
