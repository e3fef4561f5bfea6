/*
 * Describes one asset bundle in a resource manifest: its numeric ID, name, folder path, size,
 * checksum, hash, shared and atlas flags, and the ResourceInfo entries it holds. Serialize and
 * Deserialize write and read every field under a key taken from the field name with nameof, in the
 * same order, so the two methods must change together. GetUri builds the bundle's download
 * location from a root, a fixed folder, the path and the name.
 */
using JetBrains.Annotations;
using Drarorel.Collections;
using Drarorel.Serialization;
using Drarorel.Utilities;
using Drarorel.Diagnostics;

using IO = System.IO;

namespace Drarorel.Multiplayer.Providers.ResourceSystem
{
	[System.Serializable]
	public class ResourceBundleInfo : Serializable
	{
		private int id;
		private string name;
		private string path;
		private long size;
		private long crc;
		private string hash;
		private bool isShared;
		private Collection<ResourceInfo> resources;
		public bool isAtlas;

		private const float MEGABYTE = 1024 * 1024;

		/// <summary>
		/// Used when the object is filled by Deserialize; resources stays null until then.
		/// </summary>
		public ResourceBundleInfo()
		{
		}

		public ResourceBundleInfo(int id, [NotNull] string name, [NotNull] string path, bool isShared)
		{
			this.id = id;
			this.name = name;
			this.path = path;
			this.isShared = isShared;

			// Only this constructor starts the bundle with an empty resource list.
			resources = new Collection<ResourceInfo>();
		}

		public int ID => id;

		public string Name => name;

		public string Path => path;

		public long Size
		{
			get => size;
			internal set => size = value;
		}

		public long Crc
		{
			get => crc;
			internal set => crc = value;
		}

		public string Hash
		{
			get => hash;
			set => hash = value;
		}

		public bool IsShared => isShared;

		public Collection<ResourceInfo> Resources => resources;

		public bool IsAtlas => isAtlas;
		
		public override void Serialize(Builder builder)
		{
			// Keys come from nameof, so renaming a field changes the key written here and the key
			// Deserialize reads.
			builder.Write(nameof(id), id);
			builder.Write(nameof(name), name);
			builder.Write(nameof(path), path);
			builder.Write(nameof(size), size);
			builder.Write(nameof(crc), crc);
			builder.Write(nameof(hash), hash);
			builder.Write(nameof(resources), resources);
			builder.Write(nameof(isShared), isShared);
			builder.Write(nameof(isAtlas), isAtlas);
		}

		public override void Deserialize(Parser parser)
		{
			id = parser.ReadInt32(nameof(id));
			name = parser.ReadString(nameof(name));
			path = parser.ReadString(nameof(path));
			size = parser.ReadInt64(nameof(size));
			crc = parser.ReadInt64(nameof(crc));
			hash = parser.ReadString(nameof(hash));
			resources = parser.ReadCollection<ResourceInfo>(nameof(resources));
			// The flags come last, so a manifest written without them still reads, with both false.
			isShared = parser.ReadBoolean(nameof(isShared));
			isAtlas = parser.ReadBoolean(nameof(isAtlas));
		}

		public string GetUri(string cdnRoot)
		{
			// Parts are combined in a fixed order: root "r", path "p" and name "n" give r,
			// assetbundles, p, n joined by FileUtil.CombinePath.
			return FileUtil.CombinePath(FileUtil.CombinePath(FileUtil.CombinePath(cdnRoot, "assetbundles"), path), name);
		}
	}
}
