/*
 * Holds the entries inside a bundle manifest. Each ResourceInfo names one resource by its path,
 * its path inside the bundle and a checksum, and lists the DependencyRef entries for the resources
 * it needs. A DependencyRef points to another resource by a bundle number, a path and a checksum.
 * Both types write and read their fields under nameof keys, and Deserialize reads in the order
 * Serialize writes.
 */
using System;
using JetBrains.Annotations;
using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Providers.ResourceSystem
{
	public class ResourceInfo : Serializable
	{
		private long crc;
		private string pathInBundle;
		private string path;
		private Collection<DependencyRef> dependencies;

		/// <summary>
		/// For deserialization; dependencies stays null until Deserialize runs.
		/// </summary>
		public ResourceInfo()
		{
		}

		public ResourceInfo(long crc, string pathInBundle, string path)
		{
			this.crc = crc;
			this.pathInBundle = pathInBundle;
			this.path = path;

			dependencies = new Collection<DependencyRef>();
		}

		public long Crc => crc;
		public string PathInBundle => pathInBundle;
		public string Path => path;
		public Collection<DependencyRef> Dependencies => dependencies;

		public override void Serialize(Builder builder)
		{
			// The write order differs from the field order; Deserialize follows this order, not
			// the declarations.
			builder.Write(nameof(path), path);
			builder.Write(nameof(pathInBundle), pathInBundle);
			builder.Write(nameof(crc), crc);
			builder.Write(nameof(dependencies), dependencies);
		}

		public override void Deserialize(Parser parser)
		{
			path = parser.ReadString(nameof(path));
			pathInBundle = parser.ReadString(nameof(pathInBundle));
			crc = parser.ReadInt64(nameof(crc));
			dependencies = parser.ReadCollection<DependencyRef>(nameof(dependencies));
		}
	}

	public class DependencyRef : Serializable
	{
		private int bundleID;
		private string path;
		private long crc;

		public DependencyRef()
		{
		}

		/// <summary>
		/// [NotNull] on path is an annotation for analysers only; the constructor does not check
		/// it.
		/// </summary>
		public DependencyRef(int bundleID, [NotNull] string path, long crc)
		{
			this.bundleID = bundleID;
			this.path = path;
			this.crc = crc;
		}

		public int BundleId => bundleID;

		public string Path => path;

		public long Crc => crc;

		public override void Serialize(Builder builder)
		{
			builder.Write(nameof(bundleID), bundleID);
			builder.Write(nameof(path), path);
			builder.Write(nameof(crc), crc);
		}

		public override void Deserialize(Parser parser)
		{
			bundleID = parser.ReadInt32(nameof(bundleID));
			path = parser.ReadString(nameof(path));
			crc = parser.ReadInt64(nameof(crc));
		}
	}
}
