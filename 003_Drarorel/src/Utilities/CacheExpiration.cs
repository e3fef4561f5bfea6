/*
 * Cache expiry policy: none, absolute or sliding.
 */
namespace Drarorel.Utilities
{
    public enum CacheExpiration : byte
    {
        None,
        Absolute,
        Sliding
    }
}
