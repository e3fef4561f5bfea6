/*
 * Encoding choices stored as bytes: UTF-8, ASCII, Unicode, Base16 and Base64.
 */
namespace Drarorel.Utilities
{
    public enum EncodingMode : byte
    {
        Utf8 = 0,
        Ascii = 1,
        Unicode = 2,
        Base16 = 3,
        Base64 = 4
    }
}
