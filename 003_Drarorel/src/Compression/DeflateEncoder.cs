/*
 * Compresses a byte range, or a BinaryStream's bytes from its position to its length, into a
 * caller-supplied stream through a Deflater built with the given gzip flag. Each Compress call
 * records the output stream, checks its arguments, then hands the input to the deflater and writes
 * each compressed chunk through a 4096-byte scratch buffer. Dispose drains and finishes the
 * deflater into the last stream used. Reset clears the buffer and deflater so the instance can be
 * reused.
 */
using System;
using System.IO;
using Drarorel.Compression.Core;
using Drarorel.Runtime;
using Drarorel.Utilities;

namespace Drarorel.Compression
{
    internal class DeflateEncoder : Poolable
    {
        #region Variables
        private Stream stream;

        /// <summary>
        /// Scratch space for each chunk the deflater emits; only the first count bytes returned for
        /// a chunk are written out.
        /// </summary>
        private readonly byte[] buffer;
        private readonly Deflater deflater;
        #endregion

        #region Constructor
        public DeflateEncoder()
            : this(false)
        {

        }
        #endregion

        internal DeflateEncoder(bool doGZip)
        {
            deflater = new Deflater(doGZip);
            buffer = new byte[4096];
        }

        /// <summary>
        /// Reports a capacity of 0, and the setter throws the exception ExceptionUtil builds.
        /// </summary>
        public override int Capacity
        {
            get
            {
                return 0;
            }

            set
            {
                throw ExceptionUtil.CreateNotSupported(this);
            }
        }

        public override void Dispose()
        {
            try
            {
                // A null stream means Compress was never called, so there is nothing to flush.
                if (stream != null)
                {
                    int total;

                    // Pending output is drained before Finish, then whatever Finish places in the
                    // buffer is written; the output stream is not closed here.
                    while (!deflater.NeedsInput())
                    {
                        total = deflater.GetCompressedOutput(buffer);

                        if (total != 0)
                        {
                            this.stream.Write(buffer, 0, total);
                        }
                    }
                    
                    total = deflater.Finish(buffer);

                    if (total > 0)
                    {
                        this.stream.Write(buffer, 0, total);
                    }
                }
            }
            finally
            {
                // Inside finally so base disposal still runs when a write throws.
                base.Dispose();
            }
        }

        /// <summary>
        /// Zeroes the scratch buffer and resets the deflater before the instance is used again.
        /// </summary>
        public override void Reset()
        {
            for (int index = 0; index < buffer.Length; index++)
            {
                this.buffer[index] = 0;
            }

            deflater.Reset();
        }

        public void Compress(byte[] input, int offset, int count, Stream output)
        {
            this.stream = output;
            
            if (input == null)
            {
                throw new ArgumentNullException("array");
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset");
            }
            
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            
            // Rejects ranges past the end: with length 10, offset 4 and count 7, only 6 bytes
            // remain, so this throws.
            if ((input.Length - offset) < count)
            {
                throw new ArgumentException("InvalidArgumentOffsetCount");
            }
            
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            
            if (!stream.CanWrite)
            {
                throw new ArgumentException("NotWriteableStream");
            }

            InternalWrite(input, offset, count);
        }

        public void Compress(BinaryStream input, Stream output)
        {
            this.stream = output;
            
            if (input == null)
            {
                throw new ArgumentNullException("array");
            }

            // Throws when the position is past the end; otherwise, with length 100 and position
            // 40, the 60 bytes from offset 40 of the underlying buffer are compressed.
            if ((input.Length32 - input.Position32) < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            if (!stream.CanWrite)
            {
                throw new ArgumentException("NotWriteableStream");
            }

            InternalWrite(input.GetBuffer(), input.Position32, input.Length32 - input.Position32);
        }

        internal void InternalWrite(byte[] array, int offset, int count)
        {
            int compressedCount;
            // Output still pending from earlier input is written first, so it reaches the stream
            // before new input goes to the deflater.
            while (!this.deflater.NeedsInput())
            {
                compressedCount = this.deflater.GetCompressedOutput(this.buffer);
                if (compressedCount != 0)
                {
                    this.stream.Write(this.buffer, 0, compressedCount);
                }
            }
            this.deflater.SetInput(array, offset, count);

            // Pull compressed chunks until the deflater asks for more input again.
            while (!this.deflater.NeedsInput())
            {
                compressedCount = this.deflater.GetCompressedOutput(this.buffer);
                if (compressedCount != 0)
                {
                    this.stream.Write(this.buffer, 0, compressedCount);
                }
            }
        }
    }
}
