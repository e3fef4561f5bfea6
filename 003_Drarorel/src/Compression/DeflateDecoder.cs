using System.IO;
using System.IO.Compression;
using Drarorel.Runtime;
using Drarorel.Utilities;

namespace Drarorel.Compression
{
    /// <summary>
    /// Unpacks what DeflateEncoder packs: raw deflate data, or with doGZip a gzip file. The
    /// plain bytes are written at the output's position; the input is read from its position to
    /// its end and is not moved. Broken data throws InvalidDataException.
    /// </summary>
    internal class DeflateDecoder : Poolable
    {
        private readonly bool doGZip;

        public DeflateDecoder()
            : this(false)
        {
        }

        /// <summary>
        /// True expects gzip framing; false raw deflate, as in the body of a zlib stream after its
        /// two header bytes.
        /// </summary>
        internal DeflateDecoder(bool doGZip)
        {
            this.doGZip = doGZip;
        }

        public override int Capacity
        {
            get { return 0; }
            set { throw ExceptionUtil.CreateNotSupported(this); }
        }

        /// <summary>
        /// Keeps no state between calls, so there is nothing to clear.
        /// </summary>
        public override void Reset()
        {
        }

        public void Decompress(BinaryStream input, BinaryStream output)
        {
            Decompress(input.GetBuffer(), input.Position32, input.Length32 - input.Position32, output);
        }

        public void Decompress(byte[] input, BinaryStream output)
        {
            Decompress(input, 0, input.Length, output);
        }

        private void Decompress(byte[] input, int offset, int count, BinaryStream output)
        {
            using (var source = new MemoryStream(input, offset, count, false))
            using (Stream inflater = doGZip ? new GZipStream(source, CompressionMode.Decompress) : (Stream)new DeflateStream(source, CompressionMode.Decompress))
            {
                output.WriteFrom(inflater, -1);
            }
        }
    }
}
