/*
 * Packs a 4-byte header: bytes 0–2 hold a 24-bit value, low byte first, and byte 3 holds the
 * OpCodes value.
 */
namespace Drarorel.Net.Sockets
{
  public static class TcpHelper
  {
    public static int ParseHeader( byte[] bytes, out OpCodes oc )
    {
      oc = ( OpCodes )bytes[3];
      // For example, 70000 (0x011170) round-trips through the bytes 0x70, 0x11, 0x01; WriteHeader
      // drops any bits above 24.
      return bytes[0] | bytes[1] << 8 | bytes[2] << 16;
    }
    public static void WriteHeader( byte[] bytes, OpCodes oc, int value )
    {
      bytes[0] = ( byte )value;
      bytes[1] = ( byte )( value >> 8 );
      bytes[2] = ( byte )( value >> 16 );
      bytes[3] = ( byte )oc;
    }
  }
}
