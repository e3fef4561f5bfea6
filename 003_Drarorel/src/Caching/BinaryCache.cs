namespace Drarorel.Caching
{
    /// <summary>
    /// Cache for binary files like Textures.
    /// Data is stored as byte array in
    /// <c>BinaryCacheItem</c> container.
    /// </summary>
    /// <typeparam name="TStorage"> Binary storage type.</typeparam>
    public abstract class BinaryCache<TStorage> : Cache<TStorage, BinaryCacheItem>, IBinaryCache
        where TStorage : IBinaryCacheStorage
    {
    }
}
