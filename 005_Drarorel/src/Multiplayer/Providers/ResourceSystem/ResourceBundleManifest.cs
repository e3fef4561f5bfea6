/*
 * Lists the bundles built for one client version and platform key, and reads a whole manifest from
 * JSON text through Parse. The two identifying strings are kept only for serialization; callers
 * reach the bundle list through Bundles.
 */
using JetBrains.Annotations;
using Drarorel.Serialization;
using Drarorel.Collections;

namespace Drarorel.Multiplayer.Providers.ResourceSystem
{
	public class ResourceBundleManifest : Serializable
	{
		private string clientVersion;
		private string platformKey;
		private Collection<ResourceBundleInfo> bundles;

		public ResourceBundleManifest()
		{
			bundles = new Collection<ResourceBundleInfo>();
		}

		public ResourceBundleManifest(string clientVersion, string platformKey)
		{
			this.clientVersion = clientVersion;
			this.platformKey = platformKey;

			bundles = new Collection<ResourceBundleInfo>();
		}

		public Collection<ResourceBundleInfo> Bundles => bundles;

		public override void Serialize(Builder builder)
		{
			builder.Write(nameof(clientVersion), clientVersion);
			builder.Write(nameof(platformKey), platformKey);
			builder.Write(nameof(bundles), bundles);
		}

		public override void Deserialize(Parser parser)
		{
			clientVersion = parser.ReadString(nameof(clientVersion));
			platformKey = parser.ReadString(nameof(platformKey));
			// Replaces the list made by the constructor with the one read from the data.
			bundles = parser.ReadCollection<ResourceBundleInfo>(nameof(bundles));
		}

		public static ResourceBundleManifest Parse(string content)
		{
			// The content must be JSON, as ContentFormat.Json tells the serializer.
			return Serializer.From<ResourceBundleManifest>(ContentFormat.Json, content);
		}
	}
}
