/*
 * Keeps a growable char array that works both as a text accumulator and as a character reader with
 * its own cursor. Set and Append write at the end of the valid text and grow the array through
 * EnsureSize when it is too small. Peek and Read walk Position forward and return -1 once it
 * reaches Length. Clear resets both counters but keeps the array, so one buffer can be filled and
 * read again without reallocating.
 */
using System;
using System.Text;

namespace Drarorel.Serialization.Json
{
	public sealed class StringBuffer
	{
		/// <summary>
		/// The parameterless constructor shares this zero-length array; every write method grows
		/// the array through Array.Resize before storing into it, so the shared array itself is
		/// never written to.
		/// </summary>
		public static readonly char[] Empty = new char[0];

		private char[] buffer;
		/// <summary>
		/// Read cursor used by Peek, Read and RestString; the setter does no range check.
		/// </summary>
		private int position;
		/// <summary>
		/// Count of valid characters, which may be smaller than Capacity.
		/// </summary>
		private int length;

		public StringBuffer() { this.buffer = StringBuffer.Empty; }
		public StringBuffer( int capacity ) { this.buffer = new char[ capacity ]; }

		public int Position { get { return this.position; } set { this.position = value; } }
		public int Length { get { return this.length; } }
		public int Capacity { get { return this.buffer.Length; } }
		public char this[ int index ] { get { return this.buffer[ index ]; } }

		/// <summary>
		/// Unread text from Position up to Length, or an empty string once everything has been
		/// read.
		/// </summary>
		internal string RestString { get { return this.Position < this.Length ? new string( this.buffer, this.Position, this.Length - this.Position ) : string.Empty; } }

		public void Set( string value ) { this.Clear(); this.Append( value ); }
		public void Set( BinaryStream stream )
		{
			this.Clear();
			if( stream == null || stream.Length == 0 ) return;
			// Decodes only the bytes from the stream's current position to its end, using the
			// stream's own encoding.
			this.Set( stream.Encoding, stream.GetBuffer(), stream.Position32, stream.Length32 - stream.Position32 );
		}
		public void Set( Encoding encoding, byte[] bytes, int offset, int length )
		{
			this.Clear();
			if( bytes == null || length <= 0 ) return;
			// The array is sized to the byte count, and length then takes the number of characters
			// actually decoded.
			if( length > this.Capacity ) this.EnsureSize( length );
			this.length = encoding.GetChars( bytes, offset, length, this.buffer, 0 );
		}
		public void Append( string value )
		{
			if( string.IsNullOrEmpty( value ) ) return;
			int requiredLength = this.length + value.Length;
			if( requiredLength > this.Capacity ) this.EnsureSize( requiredLength );
			value.CopyTo( 0, this.buffer, this.length, value.Length );
			this.length = requiredLength;
		}
		public void Append( char value )
		{
			if( this.length + 1 > this.buffer.Length ) this.EnsureSize( this.length + 1 );
			this.buffer[ this.length++ ] = value;
		}
		/// <summary>
		/// Peek leaves the cursor in place, Read advances it, and Previous looks at the last
		/// written character rather than the last one read.
		/// </summary>
		public int Peek() { return this.length > this.position ? this.buffer[ this.position ] : -1; }
		public int Previous() { return this.length > 0 ? this.buffer[ this.length - 1 ] : -1; }
		public int Read() { return this.length > this.position ? this.buffer[ this.position++ ] : -1; }
		public void Clear() { this.position = 0; this.length = 0; }

		private void EnsureSize( int requiredLength )
		{
			// The strict '>' means an array of exactly the required size still grows.
			if( this.buffer.Length > requiredLength ) return;
			// Adds at least 256 spare slots, or a tenth for large sizes: 300 gives 300 + 256 =
			// 556, and 5000 gives 5000 + 500 = 5500.
			int newSize = requiredLength + Math.Max( 256, requiredLength / 10 );
			Array.Resize( ref this.buffer, newSize );
		}

		public override string ToString() { return new string( this.buffer, 0, this.length ); }
		public string ToString( int startIndex, int length ) { return new string( this.buffer, startIndex, length ); }
		public string ToString( bool clear )
		{
			string s = this.ToString();
			if( clear ) this.Clear();
			return s;
		}

		public void ToStream( ref BinaryStream stream )
		{
			// Encodes the text as UTF-8 at the stream's current position, then moves the stream's
			// length to the end of the written bytes.
			int count = Encoding.UTF8.GetByteCount( this.buffer, 0, this.length );
			stream.EnsureCapacity( stream.Position32 + count );
			Encoding.UTF8.GetBytes( this.buffer, 0, this.length, stream.GetBuffer(), stream.Position32 );
			stream.SetLength( stream.Position32 + count );
		}
		public byte[] ToBytes( bool clear = false )
		{
			byte[] result = Encoding.UTF8.GetBytes( this.buffer, 0, this.length );
			if( clear ) this.Clear();
			return result;
		}
		public Unknown ToUnknown( bool clear = false )
		{
			Unknown result = new Unknown( this.ToString() );
			if( clear ) this.Clear();
			return result;
		}
	}
}
