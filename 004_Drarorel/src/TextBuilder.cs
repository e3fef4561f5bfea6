using System;
using System.Diagnostics;
using System.Text;
using Drarorel.Runtime;
using Drarorel.Utilities;

namespace Drarorel
{
	/// <summary>
	/// Pooled wrapper over StringBuilder. Dispose returns it to the pool, so never use an instance
	/// after disposing it.
	/// </summary>
	public sealed class TextBuilder : Poolable
	{
		/// <summary>
		/// Builders holding more than about 1 MB (1024*1000 chars) are dropped instead of pooled,
		/// so one large build does not keep its memory alive.
		/// </summary>
		internal static int MaxReusableCapacity = 1024 * 1000;
		internal static int DefaultCapacity = 1024;

		private StringBuilder builder;

		public TextBuilder() { this.builder = new StringBuilder( DefaultCapacity ); }

		/// <summary>
		/// Capacity is read-only because the pool relies on the builder's own growth; setting it
		/// throws NotSupportedException.
		/// </summary>
		public override int Capacity
		{
			get { return this.builder.Capacity; }
			set { throw ExceptionUtil.CreateNotSupported( this ); }
		}

		public char this[ int index ]
		{
			get { return this.builder[ index ]; }
			set { this.builder[ index ] = value; }
		}
		/// <summary>
		/// Gets or sets the length of this instance.
		/// </summary>
		public int Length
		{
			get { return this.builder.Length; }
			set { this.builder.Length = value; }
		}
		public int MaxCapacity { get { return this.builder.MaxCapacity; } }

		public override void Dispose()
		{
			// Length is checked rather than capacity; Reset clears Length after the pool reclaims
			// the instance.
			if( this.builder.Length > MaxReusableCapacity ) InstanceProvider.Remove<TextBuilder>( this );
			else InstanceProvider.Release<TextBuilder>( this );
		}
		public override void Reset() { this.Length = 0; }
		/// <summary>
		/// After Free the instance is unusable; every member would throw NullReferenceException.
		/// </summary>
		public override void Free() { this.builder = null; }


		public TextBuilder Append( bool value ) { this.builder.Append( value ); return this; }
		public TextBuilder Append( byte value ) { this.builder.Append( value ); return this; }
		public TextBuilder Append( char value ) { this.builder.Append( value ); return this; }
		public TextBuilder Append( decimal value ) { this.builder.Append( value ); return this; }
		public TextBuilder Append( double value ) { this.builder.Append( value ); return this; }
		public TextBuilder Append( short value ) { this.builder.Append( value ); return this; }
		public TextBuilder Append( int value ) { this.builder.Append( value ); return this; }
		public TextBuilder Append( long value ) { this.builder.Append( value ); return this; }
		public TextBuilder Append( object value ) { this.builder.Append( value ); return this; }
		public TextBuilder Append( float value ) { this.builder.Append( value ); return this; }
		public TextBuilder Append( string value ) { this.builder.Append( value ); return this; }
		public TextBuilder Append( char[] value ) { this.builder.Append( value ); return this; }
		/// <summary>
		/// Appends a character copies to this instance.
		/// </summary>
		/// <param name="value">The character.</param>
		/// <param name="repeatCount">The number of times this instance is to be copied.</param>
		public TextBuilder Append( char value, int repeatCount ) { this.builder.Append( value, repeatCount ); return this; }
		/// <summary>
		/// Appends characters copies to this instance.
		/// </summary>
		/// <param name="value">The characters.</param>
		/// <param name="startIndex">Starts at this index.</param>
		/// <param name="charCount">The length to be copied.</param>
		public TextBuilder Append( char[] value, int startIndex, int charCount ) { this.builder.Append( value, startIndex, charCount ); return this; }
		/// <summary>
		/// Appends string copies to this instance.
		/// </summary>
		/// <param name="value">The string.</param>
		/// <param name="startIndex">Starts at this index.</param>
		/// <param name="count">The length to be copied, or -1 for entire string.</param>
		public TextBuilder Append( string value, int startIndex, int count=-1 ) { this.builder.Append( value, startIndex, count == -1 ? value.Length - startIndex : count ); return this; }

		public TextBuilder AppendFormat( System.Globalization.CultureInfo culture, string format, params object[] args ) { this.builder.AppendFormat( culture, format, args ); return this; }

		public TextBuilder AppendFormat( string format, params object[] args ) { this.builder.AppendFormat( format, args ); return this; }
		public TextBuilder AppendFormat( string format, object arg0 ) { this.builder.AppendFormat( format, arg0 ); return this; }
		public TextBuilder AppendFormat( string format, object arg0, object arg1 ) { this.builder.AppendFormat( format, arg0, arg1 ); return this; }
		public TextBuilder AppendFormat( string format, object arg0, object arg1, object arg2 ) { this.builder.AppendFormat( format, arg0, arg1, arg2 ); return this; }

		public TextBuilder AppendLine() { this.builder.AppendLine(); return this; }
		public TextBuilder AppendLine( string value ) { this.builder.AppendLine( value ); return this; }
		/// <summary>
		/// Returns the first location of a character in this instance.
		/// </summary>
		/// <param name="c">The character to be found.</param>
		public int IndexOf( char c )
		{
			for( int i = 0; i < this.builder.Length; i++ )
				if( this.builder[ i ] == c ) return i;
			return -1;
		}
		/// <summary>
		/// Returns the first location of a character in this instance.
		/// </summary>
		/// <param name="chars">Characters to be found.</param>
		public int IndexOfAny( char[] chars )
		{
			if( chars == null ) throw new ArgumentNullException( "chars" );
			for( int i = 0; i < this.builder.Length; i++ )
				if( Array.IndexOf( chars, this.builder[ i ] ) != -1 ) return i;
			return -1;
		}

		/// <summary>
		/// Removes all characters on this instance.
		/// </summary>
		public void Clear() { this.builder.Length = 0; }
		public TextBuilder Insert( int index, char value ) { this.builder.Insert( index, value ); return this; }
		public TextBuilder Insert( int index, string value ) { this.builder.Insert( index, value ); return this; }
		public TextBuilder Remove( int startIndex, int length ) { this.builder.Remove( startIndex, length ); return this; }
		public TextBuilder Replace( string oldValue, string newValue ) { this.builder.Replace( oldValue, newValue ); return this; }

		[DebuggerStepThrough]
		public override string ToString() { return this.builder.ToString(); }
		public string ToString( int startIndex, int length ) { return this.builder.ToString( startIndex, length ); }
		[DebuggerStepThrough]
		public StringBuilder ToStringBuilder() { return this.builder; }
	}

}
