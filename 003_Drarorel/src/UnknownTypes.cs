/*
 * Byte-sized type tags: None, String or Bytes.
 */
namespace Drarorel
{
    public enum UnknownTypes : byte
    {
        None,
        String,
        Bytes
    }
}
