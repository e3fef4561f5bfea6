namespace Drarorel.Multiplayer.Providers.Models {
	using Drarorel.Runtime;

	/// <summary>
	/// Bit flags, so values can be combined. All equals Memory plus LocalFile, which is 0x03.
	/// </summary>
	[System.Flags]
	public enum ResourceLoadCacheType {
		None = 0,
		Memory = 0x01,
		LocalFile = 0x02,
		All = Memory | LocalFile,
		/// <summary>
		/// Keep the downloaded bytes as well as the loaded object.
		/// </summary>
		CacheBinaryData = 0x04,
		/// <summary>
		/// Drop the resource from the temporary cache once it is loaded.
		/// </summary>
		RemoveFromTempCacheAfterLoaded = 0x08,

		// Other names the callers use for the flags above.
		Temporary = Memory,
		File = LocalFile,
		Cached = LocalFile,
		Full = All
	}

	/// <summary>
	/// This enum is not marked as flags, so each value names a single cache location. Memory is
	/// 0x03.
	/// </summary>
	public enum ResourcesCacheType {
		None,
		UrlResources = 0x01,
		AssetBundle = 0x02,
		Memory = 0x03,
		Permanent = 0x04,
		UnityObject = AssetBundle,
		Temporary = Memory
	}

	public interface IResourceDetails {
		/// <summary>
		/// Reports which cache the resource was found in; None means it was found in no cache.
		/// </summary>
		ResourcesCacheType FoundInCache { get; }
	}

	// Provide a way to unify access to local or remote resources
	public interface IResourcesProvider {
		IResourceDetails GetDetails(string filename);

		/// <summary>
		/// The async and sync loads take the same inputs. T must be a reference type.
		/// </summary>
		void LoadResourceAsync<T>(string filename, ResourceLoadCacheType cacheType, RuntimeCompletionHandler<T, ResourceProviderErrorTypes> onCompleted) where T : class;

		RuntimeCompletion<T, ResourceProviderErrorTypes> LoadResource<T>(string filename, ResourceLoadCacheType cacheType) where T : class;

		/// <summary>
		/// checkModifiedIfCached asks for the remote copy to be checked for changes even when it is
		/// cached.
		/// </summary>
		void LoadUrlResourceAsync<T>(string url, ResourceLoadCacheType cacheType, bool checkModifiedIfCached, RuntimeCompletionHandler<T, ResourceProviderErrorTypes> onCompleted) where T : class;
	}

	/// <summary>
	/// None is 0 and means no error.
	/// </summary>
	public enum ResourceProviderErrorTypes {
		None,
		ProviderNotInitialized,
		ProviderNotAvailable,
		NotSupported,
		Error,
		NotFound,
		UnsupportedResource,
		Unknown,
		InvalidArgumentException,
	}
}
