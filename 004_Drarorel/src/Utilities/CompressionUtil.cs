/*
 * Compresses and decompresses byte arrays and BinaryStreams with GZip by default, or raw Deflate
 * when deflate is true. Each call gets a coder from InstanceProvider and disposes it afterwards.
 * The array-returning overloads write into a BinaryStream from BinaryStream.GetFactory and return
 * its contents. IsGzipped decides from request headers and a size threshold whether a body should
 * be gzipped, and DecompressZlib reads a zlib stream from its start.
 */
using System;
using System.IO;

namespace Drarorel.Utilities
{
    using Collections;
    using Drarorel.Runtime;
    using Drarorel.Compression;

    public static class CompressionUtil
    {
        /// <summary>
        /// Size in bytes that a stream must exceed before IsGzipped returns true; only code in this
        /// assembly can change it.
        /// </summary>
        private static Int32 thresholdBytes = 1024; // 1k

        public static Int32 ThresholdBytes
        {
            get { return thresholdBytes; }
            internal set { thresholdBytes = value; }
        }

        public static Boolean IsGzipped(HeaderTable headers, BinaryStream stream)
        {
            // All three tests must pass. With the default threshold, a 1024-byte body is not
            // gzipped and a 1025-byte body is, provided the Accept-Encoding header contains
            // "gzip".
            return stream != null && StringUtil.Contains(headers.AcceptEncoding, "gzip") && stream.Length32 > thresholdBytes;
        }

        public static Boolean IsGzip(Byte[] value)
        {
            if (value == null || value.Length < 2) { return false; }
            // Tests the two fixed identification bytes that begin every gzip member.
            return value[0] == 0x1f && value[1] == 0x8b;
        }

        public static void Compress(BinaryStream input, BinaryStream output, Boolean deflate = false)
        {
            // Null or empty input writes nothing, so the array-returning overloads return whatever
            // the untouched output stream yields.
            if (BinaryStream.IsNullOrEmpty(input)) { return; }

            // GetEncoder picks the coder; a GZipEncoder is used through the DeflateEncoder type.
            using (DeflateEncoder encoder = GetEncoder(deflate))
            {
                encoder.Compress(input, (Stream)output);
            }
        }

        public static void Compress(Byte[] input, BinaryStream output, Boolean deflate = false)
        {
            if (CollectionUtil.IsNullOrEmpty((Array)input)) { return; }

            using (DeflateEncoder encoder = GetEncoder(deflate))
            {
                encoder.Compress(input, 0, input.Length, (Stream)output);
            }
        }

        public static Byte[] Compress(BinaryStream input, Boolean deflate = false)
        {
            using (BinaryStream output = BinaryStream.GetFactory())
            {
                Compress(input, output, deflate);
                return output.ToArray(0, 0);
            }
        }

        public static Byte[] Compress(Byte[] input, Boolean deflate = false)
        {
            using (BinaryStream output = BinaryStream.GetFactory())
            {
                Compress(input, output, deflate);
                return output.ToArray(0, 0);
            }
        }

        public static void Decompress(BinaryStream input, BinaryStream output, Boolean deflate = false)
        {
            if (BinaryStream.IsNullOrEmpty(input)) { return; }

            using (DeflateDecoder decoder = GetDecorer(deflate))
            {
                decoder.Decompress(input, output);
            }
        }

        public static void Decompress(Byte[] input, BinaryStream output, Boolean deflate = false)
        {
            if (CollectionUtil.IsNullOrEmpty((Array)input)) { return; }

            using (DeflateDecoder decoder = GetDecorer(deflate))
            {
                decoder.Decompress(input, output);
            }
        }

        public static Byte[] Decompress(Byte[] input, Boolean deflate = false)
        {
            using (BinaryStream output = BinaryStream.GetFactory())
            {
                Decompress(input, output, deflate);
                return output.ToArray(0, 0);
            }
        }

        public static void DecompressZlib(BinaryStream input, BinaryStream output)
        {
            // Returns without writing when the input has fewer than two bytes, since a zlib stream
            // begins with a two-byte header.
            if (BinaryStream.IsNullOrEmpty(input) || input.Length < 2L) { return; }

            Byte CMF, FLG;

            // Rewinds, then reads the CMF and FLG header bytes, which moves the position past them
            // before the stream reaches the decoder.
            input.SeekToBegin();
            CMF = (Byte)input.ReadByte();
            FLG = (Byte)input.ReadByte();

            if ((FLG & 0x20) == 0x01)
            {
                input.Seek(4L, SeekOrigin.Begin);
            }

            using (ZLibDecoder decoder = InstanceProvider.Get<ZLibDecoder>())
            {
                decoder.Decompress(input, output);
            }
        }

        private static DeflateEncoder GetEncoder(Boolean deflate)
        {
            // Returns a GZipEncoder unless deflate is true; GetDecorer below makes the same choice
            // for decoders.
            return deflate ? InstanceProvider.Get<DeflateEncoder>() : InstanceProvider.Get<GZipEncoder>();
        }

        private static DeflateDecoder GetDecorer(Boolean deflate)
        {
            return deflate ? InstanceProvider.Get<DeflateDecoder>() : InstanceProvider.Get<GZipDecoder>();
        }
    }
}
