using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Drarorel.Utilities
{
    /// <summary>
    /// Hashes of text (as lowercase hex of its UTF-8 bytes) and the decryption of response bodies.
    /// </summary>
    public static class CryptoUtil
    {
        private static readonly uint[] crcTable = CreateCrcTable();

        public static string ComputeMd5(string value)
        {
            return ToHex(MD5.HashData(Encoding.UTF8.GetBytes(value ?? string.Empty)));
        }

        public static string ComputeHmacMd5(byte[] key, string value)
        {
            return ToHex(HMACMD5.HashData(key ?? new byte[0], Encoding.UTF8.GetBytes(value ?? string.Empty)));
        }

        /// <summary>CRC-32 (the polynomial of zip and gzip) of the UTF-8 bytes.</summary>
        public static uint ComputeCrc32(string value)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(value ?? string.Empty))
            {
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return ~crc;
        }

        /// <summary>
        /// Decrypts a response body in place. key is the CK header: the AES key in Base64 (16, 24
        /// or 32 bytes). From the stream's position the body holds a 16-byte IV and then the
        /// AES-CBC cipher text with PKCS7 padding; it is replaced by the plain bytes and the
        /// position stays at their start. On failure the stream is left as it was.
        /// </summary>
        public static bool Decode(string key, BinaryStream stream, out string error)
        {
            error = null;
            try
            {
                int start = stream.Position32;
                int count = stream.Length32 - start;
                if (count < 16) throw new CryptographicException("The body is shorter than the IV.");
                byte[] plain;
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Convert.FromBase64String(key);
                    byte[] iv = new byte[16];
                    Buffer.BlockCopy(stream.GetBuffer(), start, iv, 0, 16);
                    plain = aes.DecryptCbc(new ReadOnlySpan<byte>(stream.GetBuffer(), start + 16, count - 16), iv, PaddingMode.PKCS7);
                }
                stream.SetLength(start);
                stream.Write(plain, 0, plain.Length);
                stream.Position32 = start;
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        private static string ToHex(byte[] hash)
        {
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        private static uint[] CreateCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }
    }
}
