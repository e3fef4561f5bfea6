/*
 * Byte-backed cache expiry kinds: None (0), Absolute or Sliding.
 */
namespace Drarorel.Utilities
{
    public enum CacheExpiration : byte {
        None,
        Absolute,
        Sliding
    }
}
