using System;
using System.IO;
using System.IO.Compression;

namespace Drarorel.Compression.Core
{
    /// <summary>
    /// The packing engine of DeflateEncoder: takes input through SetInput and hands the packed
    /// bytes out in pieces through GetCompressedOutput, raw deflate or with doGZip a gzip file.
    /// Each SetInput is flushed at once, so Finish has only the last block and the gzip trailer
    /// left, which fit any buffer of 64 bytes or more.
    /// </summary>
    internal sealed class Deflater
    {
        private readonly bool doGZip;
        private readonly MemoryStream packed = new MemoryStream();
        private Stream compressor;
        private int readOffset;

        public Deflater(bool doGZip)
        {
            this.doGZip = doGZip;
        }

        /// <summary>True when every packed byte has been handed out.</summary>
        public bool NeedsInput()
        {
            return readOffset >= packed.Length;
        }

        public void SetInput(byte[] array, int offset, int count)
        {
            if (compressor == null)
            {
                compressor = doGZip
                    ? new GZipStream(packed, CompressionLevel.Optimal, true)
                    : (Stream)new DeflateStream(packed, CompressionLevel.Optimal, true);
            }
            compressor.Write(array, offset, count);
            compressor.Flush();
        }

        /// <summary>Copies packed bytes into output; returns how many.</summary>
        public int GetCompressedOutput(byte[] output)
        {
            int count = (int)Math.Min(output.Length, packed.Length - readOffset);
            Buffer.BlockCopy(packed.GetBuffer(), readOffset, output, 0, count);
            readOffset += count;
            if (readOffset >= packed.Length)
            {
                packed.SetLength(0);
                readOffset = 0;
            }
            return count;
        }

        /// <summary>
        /// Ends the data and copies the rest into output; returns how many bytes (none where no
        /// input was given). Afterwards the deflater starts a new file.
        /// </summary>
        public int Finish(byte[] output)
        {
            if (compressor != null) compressor.Dispose();
            compressor = null;
            return GetCompressedOutput(output);
        }

        public void Reset()
        {
            if (compressor != null) compressor.Dispose();
            compressor = null;
            packed.SetLength(0);
            readOffset = 0;
        }
    }
}
