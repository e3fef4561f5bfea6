/*
 * Error kinds a cache operation reports; GetAsync uses NotFound for missing keys.
 */
namespace Drarorel.Caching
{
    public enum CacheOperationErrorType
    {
        None,
        NotFound,
        EmptyData,
        ItemSizeTooBigToCache,
        Error,
        OperationFailed,
        InvalidInputData,
        Unknown
    }
}
