/*
 * Holds a growable char array that works both as an append target and as a forward-only reader.
 * Append and Set fill the range from 0 to Length, while Peek, Read and RestString consume that
 * range starting at Position. Every Set overload clears first, so Position starts again at 0 after
 * each load. The ToString, ToBytes, ToStream and ToUnknown methods turn the filled range into a
 * string, UTF-8 bytes, stream content or an Unknown, and some of them can clear the buffer
 * afterwards.
 */
using System;
using System.Text;

namespace Drarorel.Serialization.Json
{
    public sealed class StringBuffer
    {
        /// <summary>
        /// Shared zero-length array used by the parameterless constructor. The first Append or Set
        /// replaces it through EnsureSize, so nothing is ever written into it.
        /// </summary>
        public static readonly char[] Empty = new char[0];
        private char[] buffer;
        /// <summary>
        /// Read cursor that Peek, Read and the Position setter move. The setter does not check it
        /// against Length.
        /// </summary>
        private int position;
        /// <summary>
        /// Number of filled chars. Capacity can be larger than this.
        /// </summary>
        private int length;

        public StringBuffer()
        {
            this.buffer = Empty;
        }

        public StringBuffer(int capacity)
        {
            this.buffer = new char[capacity];
        }

        /// <summary>
        /// The setter accepts any value. Once Position is at or past Length, Peek and Read return
        /// -1.
        /// </summary>
        public int Position
        {
            get
            {
                return this.position;
            }
            set
            {
                this.position = value;
            }
        }

        public int Length
        {
            get
            {
                return this.length;
            }
        }

        public int Capacity
        {
            get
            {
                return this.buffer.Length;
            }
        }

        internal string RestString
        {
            get
            {
                // Returns the unread text from Position to Length. For example, Length 10 and
                // Position 4 give 6 chars, and the result is an empty string once everything has
                // been read.
                return this.Position >= this.Length ? string.Empty : new string(this.buffer, this.Position, this.Length - this.Position);
            }
        }

        public char this[int index]
        {
            get
            {
                // Bounds are checked against the array's size, not against Length.
                return this.buffer[index];
            }
        }

        public void Set(string value)
        {
            this.Clear();
            this.Append(value);
        }

        public void Set(BinaryStream stream)
        {
            this.Clear();
            // A null or empty stream leaves the buffer cleared.
            if (stream == null || stream.Length == 0L)
            {
                return;
            }
            // Decodes only the bytes from the stream's current position to its end, using the
            // stream's own encoding.
            this.Set(stream.Encoding, stream.GetBuffer(), stream.Position32, stream.Length32 - stream.Position32);
        }

        public void Set(Encoding encoding, byte[] bytes, int offset, int length)
        {
            this.Clear();
            if (bytes == null || length <= 0)
            {
                return;
            }
            // The array is grown to at least the byte count before decoding, and the chars are
            // written from index 0.
            if (length > this.Capacity)
            {
                this.EnsureSize(length);
            }
            // Length becomes the char count that GetChars reports. For multi-byte encodings this
            // can be smaller than the byte count.
            this.length = encoding.GetChars(bytes, offset, length, this.buffer, 0);
        }

        public void Append(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            // For example, Length 10 plus a 5-char value needs 15 slots.
            int requiredLength = this.length + value.Length;
            if (requiredLength > this.Capacity)
            {
                this.EnsureSize(requiredLength);
            }
            // Copies the value after the existing content and leaves Position unchanged.
            value.CopyTo(0, this.buffer, length, value.Length);
            this.length = requiredLength;
        }

        public void Append(char value)
        {
            if (this.length + 1 > this.buffer.Length)
            {
                this.EnsureSize(this.length + 1);
            }
            this.buffer[this.length++] = value;
        }

        public int Peek()
        {
            // Returns -1 at the end of the data. Otherwise it returns the char widened to int
            // without moving Position.
            if (this.length <= this.position)
            {
                return -1;
            }
            return this.buffer[this.position];
        }

        public int Previous()
        {
            // Looks at the last appended char regardless of Position, and returns -1 when the
            // buffer is empty.
            if (this.length <= 0)
            {
                return -1;
            }
            return this.buffer[this.length - 1];
        }

        public int Read()
        {
            if (this.length <= this.position)
            {
                return -1;
            }
            // Returns the current char and advances Position by one.
            return this.buffer[this.position++];
        }

        public void Clear()
        {
            // Resets both counters but keeps the array, so later loads reuse its capacity.
            this.position = 0;
            this.length = 0;
        }

        private void EnsureSize(int requiredLength)
        {
            // Returns without growing only when the array is strictly larger than requiredLength.
            if (this.buffer.Length > requiredLength)
            {
                return;
            }
            // Adds headroom of 256 chars or a tenth of the size, whichever is larger. For example,
            // 100 grows to 356 and 5000 grows to 5500, and Array.Resize keeps the existing
            // content.
            int newSize = requiredLength + Math.Max(256, requiredLength / 10);
            Array.Resize(ref this.buffer, newSize);
        }

        public override string ToString()
        {
            return new string(this.buffer, 0, this.length);
        }

        public string ToString(int startIndex, int length)
        {
            // startIndex and length are checked against the array size, not against Length.
            return new string(this.buffer, startIndex, length);
        }

        public string ToString(bool clear)
        {
            string result = this.ToString();
            if (clear)
            {
                this.Clear();
            }
            return result;
        }

        public void ToStream(ref BinaryStream stream)
        {
            // The byte count is computed first so the stream can be grown once before encoding.
            int bytesWritten = Encoding.UTF8.GetByteCount(this.buffer, 0, this.length);
            stream.EnsureCapacity(stream.Position32 + bytesWritten);
            // Writes the UTF-8 bytes starting at the stream's current position, then sets the
            // stream length to end right after them.
            Encoding.UTF8.GetBytes(this.buffer, 0, this.length, stream.GetBuffer(), stream.Position32);
            stream.SetLength(stream.Position32 + bytesWritten);
        }

        public byte[] ToBytes(bool clear = false)
        {
            // This local array shadows the field. The clear below runs only after the bytes have
            // been produced.
            var buffer = Encoding.UTF8.GetBytes(this.buffer, 0, this.length);
            if (clear)
            {
                this.Clear();
            }
            return buffer;
        }

        public Unknown ToUnknown(bool clear = false)
        {
            // The text is copied into a string before any clear, so the Unknown keeps the content.
            Unknown unknown = new Unknown(this.ToString());
            if (clear)
            {
                this.Clear();
            }
            return unknown;
        }
    }
}
