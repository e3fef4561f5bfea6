/*
 * Byte-sized parse modes None, Empty and New for the collections namespace.
 */
namespace Drarorel.Collections
{
    public enum ParseMode : byte
    {
        None,
        Empty,
        New
    }
}
