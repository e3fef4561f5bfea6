/*
 * Reads values from a binary layout in which each value starts with a one-byte FieldTypeCode;
 * collections follow the code with an Int32 element count, and primitives follow it with their
 * BinaryReader encoding. A parser either owns a growable MemoryStream, which Deserialize fills and
 * Reset clears, or reads straight from a caller's stream passed to the second constructor. Typed
 * readers check the code through ParseProperty or ParseCode. The two Parse overloads dispatch
 * either by a target Type or by a peeked code, and they recurse for nested lists, tables and
 * arrays. Reads are strictly sequential, so the calls must match the order in which the values
 * were written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Drarorel.Collections;
using Drarorel.Runtime;
using Drarorel.Runtime.Instances;
using Drarorel.Utilities;

namespace Drarorel.Serialization.Binary
{
	public class BinaryParser : Parser
	{
		/// <summary>
		/// Owned buffer. It is null when the parser wraps a caller's stream, which makes Capacity
		/// report 0, Position report -1 and Free do nothing.
		/// </summary>
		protected MemoryStream stream;
		/// <summary>
		/// All reads go through this reader. PeekCode and ParseProperty move its base stream back
		/// one byte, so that stream must be seekable.
		/// </summary>
		protected BinaryReader reader;
		
		public BinaryParser() : base( ContentFormat.Binary )
		{
			// Starts with 4096 bytes of capacity. Deserialize overwrites the contents and the
			// MemoryStream grows as needed.
			stream = new MemoryStream( 4096 );
			reader = new BinaryReader( stream );

			// Clears version and parameters, so a new parser starts from the same state as a
			// reused one.
			Reset();
		}

		public BinaryParser(Stream stream, int version ) : base( ContentFormat.Binary )
		{
			// The stream field is still null here, so Reset only clears version and parameters.
			// The stream argument is never stored in the field, so the owned-buffer paths stay
			// inactive for this parser.
			Reset();
			this.stream = null;
			reader = new BinaryReader( stream );
			// Set after Reset, which would otherwise zero it.
			Version = version;
		}

		#region Gets & Sets

		public override int Capacity
		{
			get 
			{ 
				return stream == null ? 0 : stream.Capacity;
			}

			set 
			{ 
				throw ExceptionUtil.CreateNotSupported( this );
			}
		}

		public override long Position
		{
			get
			{
				return stream != null ? stream.Position : -1;
			}
		}

		#endregion

		public override void Reset()
		{
			// Drops the version and parameters of the previous message so they do not carry over
			// into the next one.
			Version = 0;
			Parameters.Clear();

			if ( stream != null )
			{
				// Empties the owned stream by length rather than replacing it, so MemoryStream
				// keeps its allocated buffer for the next Deserialize.
				stream.SetLength( 0 );
				stream.Position = 0;
			}
		}

		public override void Free()
		{
			// Only an owned stream is disposed. A parser built over a caller's stream keeps its
			// reader here, and the caller keeps control of that stream.
			if ( stream != null )
			{
				stream.Dispose();
				stream = null;

				reader.Close();
				reader = null;
			}
		}

		#region Deserialize

		public override void Deserialize( int version, BinaryStream value, CustomTable parameters = null )
		{
			// Without an owned buffer there is nowhere to copy the bytes, so the call does
			// nothing.
			if ( stream == null ) return;

			// Only the unread tail of the source is copied. With Length32 100 and Position32 40,
			// count is 60 and the copy starts at offset 40 of the source's buffer. When nothing
			// remains, an empty array with offset 0 is passed, which leaves the owned stream
			// empty.
			var count = value.Length32 - value.Position32;
			Deserialize( version, count > 0 ? value.GetBuffer() : new byte[0], parameters, count > 0 ? value.Position32 : 0, count );
		}

		public override void Deserialize( int version, byte[] bytes, CustomTable parameters = null, int offset = 0, int count = 0 )
		{
			if ( bytes == null ) return;


			Version = version;
			// Incoming parameters are merged into the existing set, which Reset clears between
			// messages.
			this.parameters.AddRange( parameters, false );

			stream.SetLength( 0 );
			// A count of zero or less means "to the end of the array"; for example, a 10-byte
			// array with offset 4 copies 6 bytes.
			stream.Write( bytes, offset, count <= 0 ? ( bytes.Length - offset ) : count );
			// Rewound so that the first read starts at the first copied byte.
			stream.Position = 0;
		}

		public override void Deserialize( int version, string value, CustomTable parameters = null )
		{
			// Only byte input is handled, so string input always throws.
			throw new NotSupportedException();
		}

		#endregion
		#region Part Reading

		/// <summary>
		/// Reads a positional argument array with no field name. ReadArray decides how missing or
		/// extra elements are handled.
		/// </summary>
		public override object[] To( Type[] types )
		{
			return ReadArray( null, types );
		}

		public override T To<T>()
		{
			// CustomTable and CustomList are tested before the general collection check so that
			// each uses its own reader. Other ISerializableCollection types are filled element by
			// element, and every other type falls through to Read<T>, which lets the object read
			// itself.
			if ( typeof( T ) == typeof( CustomTable ) )
			{
				return (T)(object)ReadTable( null );
			}
			
			if ( typeof( T ) == typeof( CustomList ) )
			{
				return (T)(object)ReadCustomList( null );
			}
			
			if ( TypeUtil.IsSubclass( typeof(T), typeof( ISerializableCollection ), true ) )
			{
				// A Null code returns default(T), so a reference-type result is null rather than
				// an empty collection.
				if ( ParseCode() != FieldTypeCode.Null )
				{
					int size = ParseSize();
					Type type = TypeUtil.GetTypeOfListValue( typeof(T) );
					
					// T needs a parameterless constructor. Each element is read by Parse, using
					// the element type that TypeUtil derives from T.
					var value = Activator.CreateInstance<T>() as IList;
					for ( int i = 0; i < size; i++ )
					{
						value.Add( Parse( type, null ) );
					}
					return (T)(object)value;
				}

				return default(T);
			}

			return Read<T>( null );
		}

		#region IList

		public override Collection<T> ToCollection<T>()
		{
			// Nameless form of ReadCollection. A Null code yields null.
			return ReadCollection<T>( null, null );
		}

		#endregion

		public override object[] ReadArray( string name, Type[] types )
		{
			// The result array exists only when types is non-empty. A Null code therefore returns
			// either null or an array whose slots are all null.
			var args = CollectionUtil.IsNullOrEmpty( types ) ? null : new object[ types.Length ];

			if ( ParseCode() == FieldTypeCode.Null )
				return args;

			// With null or empty types, the code byte has been consumed but neither the count nor
			// the elements are read.
			if ( types == null || types.Length == 0 || args == null )
				return args;

			var size = ParseSize();
			// Only the first min(size, types.Length) elements are read. With 3 encoded values and
			// 2 types, the third value stays unread in the stream; with 1 value and 2 types, the
			// second slot stays null.
			for ( int i = 0; i < System.Math.Min( size, args.Length ); i++ )
			{
				// Slots whose type is null or CompletionHandler<> are left null and read no bytes,
				// so the next encoded value goes into the following slot.
				if ( types[i] == null || ( types[i].IsGenericType && types[i].GetGenericTypeDefinition() == typeof( Drarorel.Runtime.Services.CompletionHandler<> ) ) ) 
					continue;
				
				try
				{
					args[i] = Parse( types[i], null );
				}
				catch ( Exception ex )
				{
					// A failing element is rethrown with its index, declared type, version and
					// stream position, which together locate the bad argument.
					throw ExceptionUtil.Create( ex, 
						new Item( "PARAM_INDEX", i ),
						new Item( "PARAM_TYPE", types[i] ),
						new Item( "VERSION", Version ),
						new Item( "POS", Position )
					);
				}
			}
			return args;
		}

		#endregion
		#region Collections

		/// <summary>
		/// Each name-only overload forwards with a null instance, so the two-argument overload
		/// creates a fresh collection from the encoded count.
		/// </summary>
		public override Collection<T> ReadCollection<T>( string name )
		{
			return ReadCollection<T>( name, null );
		}
		public override Collection<long> ReadCollectionInt64( string name )
		{
			return ReadCollectionInt64( name, null );
		}
		public override Collection<int> ReadCollectionInt32( string name )
		{
			return ReadCollectionInt32( name, null );
		}
		public override Collection<short> ReadCollectionInt16( string name )
		{
			return ReadCollectionInt16( name, null );
		}
		public override Collection<double> ReadCollectionDouble( string name )
		{
			return ReadCollectionDouble( name, null );
		}
		public override Collection<string> ReadCollectionString( string name )
		{
			return ReadCollectionString( name, null );
		}
		/// <summary>
		/// When instance is given, elements are appended to it without clearing it, and that same
		/// instance is returned. A Null code returns null and leaves instance untouched. The typed
		/// overloads below follow the same rule.
		/// </summary>
		public override Collection<string> ReadCollectionString( string name, Collection<string> instance )
		{
			if ( ParseCode() != FieldTypeCode.Null )
			{
				int size = ParseSize();
				var value = instance ?? new Collection<string>( size );
				
				var type = typeof( string );
				for ( int i = 0; i < size; i++ )
				{
					// Each element carries its own code, so a null string element comes back as
					// null.
					value.Add( (string)Parse( type, null ) );
				}

				return value;
			}
			return null;
		}
		public override string[] ReadArrayString( string name )
		{
			// Returns null rather than an empty array when the field was written as Null.
			var value = ReadCollectionString( name );
			
			return value == null ? null : value.ToArray();
		}
		public override Collection<T> ReadCollection<T>( string name, Collection<T> instance )
		{
			if ( ParseCode() != FieldTypeCode.Null )
			{
				int size = ParseSize();
				var value = instance ?? new Collection<T>( size );
				
				var type = typeof( T );
				for ( int i = 0; i < size; i++ )
				{
					value.Add( (T)Parse( type, null ) );
				}

				return value;
			}
			return null;
		}
		public override Collection<long> ReadCollectionInt64( string name, Collection<long> instance )
		{
			if ( ParseCode() != FieldTypeCode.Null )
			{
				int size = ParseSize();
				var value = instance ?? new Collection<long>( size );
				
				var type = typeof( long );
				for ( int i = 0; i < size; i++ )
				{
					// Parse checks each element's code, so Int32 elements in the data fail with a
					// code-mismatch error instead of widening to long. The same holds for the
					// other typed readers.
					value.Add( (long)Parse( type, null ) );
				}

				return value;
			}
			return null;
		}
		public override Collection<int> ReadCollectionInt32( string name, Collection<int> instance )
		{
			if ( ParseCode() != FieldTypeCode.Null )
			{
				int size = ParseSize();
				var value = instance ?? new Collection<int>( size );
				
				var type = typeof( int );
				for ( int i = 0; i < size; i++ )
				{
					value.Add( (int)Parse( type, null ) );
				}

				return value;
			}
			return null;
		}
		public override Collection<short> ReadCollectionInt16( string name, Collection<short> instance )
		{
			if ( ParseCode() != FieldTypeCode.Null )
			{
				int size = ParseSize();
				var value = instance ?? new Collection<short>( size );
				
				var type = typeof( short );
				for ( int i = 0; i < size; i++ )
				{
					value.Add( (short)Parse( type, null ) );
				}

				return value;
			}
			return null;
		}
		public override Collection<double> ReadCollectionDouble( string name, Collection<double> instance )
		{
			if ( ParseCode() != FieldTypeCode.Null )
			{
				int size = ParseSize();
				var value = instance ?? new Collection<double>( size );
				
				var type = typeof( double );
				for ( int i = 0; i < size; i++ )
				{
					value.Add( (double)Parse( type, null ) );
				}

				return value;
			}
			return null;
		}

		/// <summary>
		/// The table's own Deserialize runs against this parser before any entries are read. Then
		/// each of the size entries is read as a string name followed by a value whose type is
		/// taken from its peeked code.
		/// </summary>
		public override CustomTable ReadTable( string name, CustomTable instance = null )
		{
			if ( ParseCode() != FieldTypeCode.Null )
			{
				int size = ParseSize();
				var value = instance ?? new CustomTable( size );
				value.Deserialize( this );

				for ( int i = 0; i < size; i++ )
				{
					// The name parameter is reused to hold each entry's key.
					name = ReadString( null );
					value.Add( name, Parse( PeekCode(), null ) );
				}

				return value;
			}
			return null;
		}

		/// <summary>
		/// Elements may have mixed types, because each one is read according to its own peeked
		/// code. A Null code returns null rather than an empty list.
		/// </summary>
		public override CustomList ReadCustomList( string name, CustomList instance = null )
		{
			CustomList result = null;
			if ( ParseCode() != FieldTypeCode.Null )
			{
				int size = ParseSize();
				result = instance ?? new CustomList( size );

				var index = 0;
				try
				{
					for ( index = 0; index < size; index++ )
					{
						var code = PeekCode();
						result.Add( Parse( code, null ) );
					}
				}
				catch ( Exception ex )
				{
					// The rethrown error carries the index of the element that failed.
					throw ExceptionUtil.Create( ex,
						new Item( "PARAM_INDEX", index )
					);
				}
			}
			return result;
		}

		#endregion
		#region Tables & Sets

		public override Dictionary<TKey, TValue> ReadTable<TKey, TValue>( string name, Dictionary<TKey, TValue> instance = null )
		{
			if ( ParseCode() != FieldTypeCode.Null )
			{
				int size = ParseSize();
				var ktype = typeof( TKey );
				var vtype = typeof( TValue );

				// String keys get a case-insensitive ordinal comparer, so "Id" and "ID" count as
				// one key and a second Add of either throws. Other key types pass null, which
				// Dictionary treats as the default comparer. Capacity is at least 1 even for an
				// empty table, and a supplied instance keeps its own comparer.
				var result = instance ?? new Dictionary<TKey, TValue>( System.Math.Max( 1, size ), (IEqualityComparer<TKey>)(object)( ( ktype == typeof( string ) ) ? StringComparer.OrdinalIgnoreCase : null ) );
				
				for ( int i = 0; i < size; i++ )
				{
					result.Add( (TKey)Parse( ktype, null ), (TValue)Parse( vtype, null ) );
				}
				return result;
			}
			return null;
		}

		/// <summary>
		/// Same layout and key-comparer rule as the Dictionary overload above, but it fills a
		/// SyncTable.
		/// </summary>
		public override SyncTable<TKey, TValue> ReadSyncTable<TKey, TValue>( string name, SyncTable<TKey, TValue> instance = null )
		{
			if ( ParseCode() != FieldTypeCode.Null )
			{
				int size = ParseSize();
				var ktype = typeof( TKey );
				var vtype = typeof( TValue );

				var result = instance ?? new SyncTable<TKey, TValue>( System.Math.Max( 1, size ), (IEqualityComparer<TKey>)(object)( ( ktype == typeof( string ) ) ? StringComparer.OrdinalIgnoreCase : null ) );
				
				for ( int i = 0; i < size; i++ )
				{
					result.Add( (TKey)Parse( ktype, null ), (TValue)Parse( vtype, null ) );
				}
				return result;
			}
			return null;
		}

		/// <summary>
		/// Duplicate values in the data are dropped silently, because HashSet.Add returns false
		/// rather than throwing. The set uses the default comparer, even for strings.
		/// </summary>
		public override HashSet<TValue> ReadSet<TValue>( string name )
		{
			if ( ParseCode() != FieldTypeCode.Null )
			{
				int size = ParseSize();
				var table = new HashSet<TValue>();
				var type = typeof( TValue );

				for ( int i = 0; i < size; i++ )
				{
					table.Add( (TValue)Parse( type, null ) );
				}
				return table;
			}
			return null;
		}

		#endregion
		#region Arrays

		public override T[] ReadArray<T>( string name )
		{
			if ( ParseCode() != FieldTypeCode.Null )
			{
				int size = ParseSize();
				// ParseSize has already checked the count against the remaining bytes, which
				// bounds this allocation.
				var result = new T[size];
				var type = typeof( T );

				for ( int i = 0; i < size; i++ )
				{
					result[i] = (T)Parse( type, null );
				}
				return result;
			}
			return null;
		}
		public override long[] ReadArrayInt64( string name )
		{
			if ( ParseCode() != FieldTypeCode.Null )
			{
				int size = ParseSize();
				var result = new long[size];
				var type = typeof( long );

				for ( int i = 0; i < size; i++ )
				{
					result[i] = (long)Parse( type, null );
				}
				return result;
			}
			return null;
		}
		public override int[] ReadArrayInt32( string name )
		{
			if ( ParseCode() != FieldTypeCode.Null )
			{
				int size = ParseSize();
				var result = new int[size];
				var type = typeof( int );

				for ( int i = 0; i < size; i++ )
				{
					result[i] = (int)Parse( type, null );
				}
				return result;
			}
			return null;
		}
		public override short[] ReadArrayInt16( string name )
		{
			if ( ParseCode() != FieldTypeCode.Null )
			{
				int size = ParseSize();
				var result = new short[size];
				var type = typeof( short );

				for ( int i = 0; i < size; i++ )
				{
					result[i] = (short)Parse( type, null );
				}
				return result;
			}
			return null;
		}
		public override double[] ReadArrayDouble( string name )
		{
			if ( ParseCode() != FieldTypeCode.Null )
			{
				int size = ParseSize();
				var result = new double[size];
				var type = typeof( double );

				for ( int i = 0; i < size; i++ )
				{
					result[i] = (double)Parse( type, null );
				}
				return result;
			}
			return null;
		}
		
		#endregion
		#region Objects 

		public override TSerializable Read<TSerializable>( string name )
		{
			// The code is only peeked here because ReadTable and ReadCustomList consume it
			// themselves. The other branches call ParseCode before reading, and a Null code is
			// consumed in the final else.
			if ( PeekCode() != FieldTypeCode.Null )
			{
				// An instance is created up front only to test its runtime kind, so TSerializable
				// needs a parameterless constructor on every branch.
				var result = Activator.CreateInstance<TSerializable>();
				if ( result is CustomTable )
				{
					return (TSerializable)(object)ReadTable( name, Activator.CreateInstance<TSerializable>() as CustomTable );
				}
				else if ( result is CustomList )
				{
					return (TSerializable)(object)ReadCustomList( name );
				}
				else if ( result is ISerializableCollection )
				{
					if ( ParseCode() != FieldTypeCode.Null )
					{
						int size = ParseSize();
						Type type = TypeUtil.GetTypeOfListValue( typeof(TSerializable) );
						var value = Activator.CreateInstance<TSerializable>() as IList;
						for ( int i = 0; i < size; i++ )
						{
							value.Add( Parse( type, null ) );
						}
						return (TSerializable)(object)value;
					}

					return default(TSerializable);
				}
				else
				{
					// Plain serializable objects skip the code byte, then read their own fields
					// from this parser in the order they were written.
					ParseCode();
					result.Deserialize( this );
					return result;
				}
			}
			else ParseCode();

			return default(TSerializable);
		}
		
		public override Identifier ReadIdentifier( string name )
		{
			var code = ParseCode();
			switch ( code )
			{
				case FieldTypeCode.Null:
					// A Null code yields an identifier holding Identifier.UndefinedNumber instead
					// of null, so callers always receive an instance.
					return new Identifier( Identifier.UndefinedNumber );

				case FieldTypeCode.Identifier:
					return Identifier.Parse( reader.ReadString(), true );

				default:
					// The error records both the expected and the read code, along with the
					// version and the position, to locate the mismatch.
					throw SerializationException.Create( "Read FieldTypeCode!", 
						new Item( "NAME", name ),
						new Item( "CODE", FieldTypeCode.Identifier ),
						new Item( "READ_CODE", code ),
						new Item( "VERSION", Version ),
						new Item( "POS", Position )
					);
			}
		}
		
		public override Unknown ReadUnknown( string name )
		{
			var code = ParseCode();
			switch ( code )
			{
				case FieldTypeCode.Null:
					// A Null code yields Unknown.Empty rather than null.
					return Unknown.Empty;

				case FieldTypeCode.Unknown:
					return new Unknown( reader.ReadString() );

				default:
					throw SerializationException.Create( "Read FieldTypeCode!", 
						new Item( "NAME", name ),
						new Item( "CODE", FieldTypeCode.Unknown ),
						new Item( "READ_CODE", code ),
						new Item( "VERSION", Version ),
						new Item( "POS", Position )
					);
			}
		}
		
		public override string ReadString( string name, bool intern = false )
		{
			var code = ParseCode();
			// Both the dedicated StringNull code and the general Null code map to null.
			if ( code == FieldTypeCode.StringNull || code == FieldTypeCode.Null )
			{
				return null;
			}

			if ( code == FieldTypeCode.String )
			{
				// Interning only happens on request, and neither Parse overload requests it.
				return intern ? StringUtil.Intern( reader.ReadString() ) : reader.ReadString();
			}

			throw SerializationException.Create( "Read FieldTypeCode!", 
				new Item( "NAME", name ),
				new Item( "CODE", FieldTypeCode.String ),
				new Item( "READ_CODE", code ),
				new Item( "VERSION", Version ),
				new Item( "POS", Position )
			);
		}

		#endregion
		#region Built-In Types

		public override DateTime ReadDateTime( string name )
		{
			// Each primitive reader requires its exact code. ParseProperty throws on a mismatch,
			// so no conversion happens between numeric types.
			ParseProperty( name, FieldTypeCode.DateTime );
			// Stored as an Int64 tick count, so the value comes back with
			// DateTimeKind.Unspecified.
			return new DateTime( reader.ReadInt64() );
		}
		
		public override TimeSpan ReadTimeSpan( string name )
		{
			ParseProperty( name, FieldTypeCode.TimeSpan );
			// Stored as an Int64 tick count.
			return new TimeSpan( reader.ReadInt64() );
		}
		
		public override double ReadDouble( string name )
		{
			ParseProperty( name, FieldTypeCode.Double );
			return reader.ReadDouble();
		}
		
		public override float ReadSingle( string name )
		{
			ParseProperty( name, FieldTypeCode.Single );
			return reader.ReadSingle();
		}
		
		public override long ReadInt64( string name )
		{
			ParseProperty( name, FieldTypeCode.Int64 );
			return reader.ReadInt64();
		}
		
		public override int ReadInt32( string name )
		{
			ParseProperty( name, FieldTypeCode.Int32 );
			return reader.ReadInt32();
		}
		
		public override short ReadInt16( string name )
		{
			ParseProperty( name, FieldTypeCode.Int16 );
			return reader.ReadInt16();
		}
		
		public override byte ReadByte( string name )
		{
			ParseProperty( name, FieldTypeCode.Byte );
			return reader.ReadByte();
		}
		
		public override char ReadChar( string name )
		{
			ParseProperty( name, FieldTypeCode.Char );
			return reader.ReadChar();
		}

		public override bool ReadBoolean( string name )
		{
			ParseProperty( name, FieldTypeCode.Boolean );
			return reader.ReadBoolean();
		}

		public override object ReadEnum( Type enumType, string name )
		{
			// Forwards to the overload below, with the arguments in its order.
			return ReadEnum( name, enumType );
		}

		public object ReadEnum( string name, Type type )
		{
			ParseProperty( name, FieldTypeCode.Enum );
			// An enum is laid out as the Enum code, then a Byte code checked by ReadByte, then one
			// byte, which Enum.ToObject converts to the requested type.
			return Enum.ToObject( type, ReadByte( name ) );
		}

		public override byte[] ReadBytes( string name )
		{
			switch ( ParseCode() )
			{
				case FieldTypeCode.Null:
					return null;

				case FieldTypeCode.ByteArray:
					// A ByteArray code is followed by an Int32 length and then that many raw
					// bytes.
					int size = ParseSize();
					return reader.ReadBytes( size );

				case FieldTypeCode.Unknown:
				case FieldTypeCode.Object:
					break;
			}

			// For any code other than Null or ByteArray, the code byte is already consumed, and
			// every byte left in the base stream is returned.
			return reader.ReadBytes( (int)(reader.BaseStream.Length - reader.BaseStream.Position) );
		}

		#endregion
	
		#region Service Reader

		private bool ParseProperty( string name, FieldTypeCode code, bool throwEx = true )
		{
			// Consumes one code byte and compares it with the expected code.
			var readCode = ParseCode();
			if ( code != readCode )
			{
				if ( throwEx )
					throw SerializationException.Create( "Parse Property FieldTypeCode!", 
						new Item( "NAME", name ),
						new Item( "CODE", code ),
						new Item( "READ_CODE", readCode ),
						new Item( "VERSION", Version )
					);
				
				// With throwEx false, the byte is pushed back so the caller can try a different
				// read at the same position.
				reader.BaseStream.Position -= 1;
				return false;
			}

			return true;
		}

		#endregion
		#region Reader

		protected FieldTypeCode PeekCode()
		{
			// Reads one byte and rewinds it, leaving the position unchanged. At the end of the
			// stream, ReadByte throws EndOfStreamException.
			var result = (FieldTypeCode)reader.ReadByte();
			reader.BaseStream.Position -= 1;
			return result;
		}
		protected FieldTypeCode ParseCode() { return (FieldTypeCode)reader.ReadByte(); }

		protected int ParseSize()
		{
			// The count is a raw Int32 read with no code byte in front of it.
			var size = reader.ReadInt32();
			var baseStream = reader.BaseStream;
			// Every element takes at least one byte, so a count larger than the remaining bytes is
			// rejected. With Length 10 and Position 6, a count of 5 exceeds the 4 remaining bytes
			// and throws. Negative counts always throw, while the upper bound is checked only on
			// seekable streams.
			if ( size < 0 || ( baseStream.CanSeek && size > baseStream.Length - baseStream.Position ) )
				throw SerializationException.Create( "Invalid size!", 
					new Item( "SIZE", size ),
					new Item( "VERSION", Version ),
					new Item( "POS", Position )
				);
			return size;
		}

		/// <summary>
		/// Branches are tested in order and the first match wins. The collection branches return
		/// null through the final return when they read a Null code.
		/// </summary>
		protected object Parse( Type type, string name )
		{
			// Enums are tested before the convertible check, because Type.GetTypeCode reports an
			// enum's underlying integral code, and the value would otherwise be read as a plain
			// integer.
			if ( TypeUtil.IsEnum( type ) )
			{
				return ReadEnum( name, type );
			}

			if ( TypeUtil.IsConvertible( type ) )
			{
				var code = Type.GetTypeCode( type );
				switch ( code )
				{
					case TypeCode.String:
						return ReadString( name );

					case TypeCode.Char:
						return ReadChar( name );

					case TypeCode.Boolean:
						return ReadBoolean( name );

					case TypeCode.Int16:
						return ReadInt16( name );

					case TypeCode.Int32:
						return ReadInt32( name );

					case TypeCode.Byte:
						return ReadByte( name );

					case TypeCode.Int64:
						return ReadInt64( name );

					case TypeCode.Single:
						return ReadSingle( name );

					case TypeCode.Double:
						return ReadDouble( name );

					case TypeCode.DateTime:
						return ReadDateTime( name );

					// Convertible types with no case above, such as decimal and the unsigned
					// integers, throw here.
					default:
						throw SerializationException.Create( "Not supported convertible type!", 
							new Item( "TYPE", type == null ? "null" : type.FullName ),
							new Item( "CODE", code )
						);
				}
			}
			else if ( type == typeof(Identifier) )
			{
				return ReadIdentifier( null );
			}
			else if ( type == typeof(Unknown) )
			{
				return ReadUnknown( null );
			}
			else if ( type == typeof(CustomList) )
			{
				// An Unknown code means the list was stored as an Unknown string, which
				// CustomList.Parse turns back into a list. Any other code means the binary list
				// layout follows.
				return PeekCode() == FieldTypeCode.Unknown ? CustomList.Parse( ReadUnknown( null ) ) : ReadCustomList( name );
			}
			else if ( type == typeof(CustomTable) )
			{
				// Tables use the same fallback. On the binary path, ReadTable fills an instance
				// from InstanceFactory instead of allocating its own.
				return PeekCode() == FieldTypeCode.Unknown ? CustomTable.Parse( ReadUnknown( null ) ) : ReadTable( name, Runtime.Instances.InstanceFactory.Create( type ) as CustomTable );
			}
			else if ( TypeUtil.IsSubclass( type, typeof( IList<> ), true ) )
			{
				if ( ParseCode() != FieldTypeCode.Null )
				{
					var value = InstanceUtil.Create<IList>( type );
					var gtype = TypeUtil.GetTypeOfListValue( type );
					int size = ParseSize();
					for ( int i = 0; i < size; i++ )
					{
						value.Add( Parse( gtype, null ) );
					}
					return value;
				}
			}
			else if ( type == typeof( byte[] ) )
			{
				return ReadBytes( null );
			}
			else if ( TypeUtil.IsSubclass( type, typeof( System.Array ), true ) )
			{
				if ( ParseCode() != FieldTypeCode.Null )
				{
					Type gtype = TypeUtil.GetTypeOfListValue( type );
					int size = ParseSize();
					// Array.CreateInstance builds an array of the element type, so a string[]
					// target comes back as a string[].
					var items = Array.CreateInstance( gtype, size );
					for ( int i = 0; i < size; i++ )
					{
						items.SetValue( Parse( gtype, null ), i );
					}
					return items;
				}
			}
			else if ( TypeUtil.IsSubclass( type, typeof( Dictionary<,> ), true ) )
			{
				switch ( ParseCode() )
				{
					case FieldTypeCode.Null:
						return null;

					case FieldTypeCode.Unknown:
						// This branch returns a CustomTable parsed in implicit mode, not an
						// instance of the requested dictionary type.
						return CustomTable.Parse( reader.ReadString(), ParseMode.Implicit );
					
					default:
						// Any code other than Null or Unknown is taken as the dictionary marker,
						// followed by the count and the key/value pairs.
						var value = InstanceUtil.Create<IDictionary>( type );
						var ktype = TypeUtil.GetTypeOfDictionaryKey( type );
						var vtype = TypeUtil.GetTypeOfDictionaryValue( type );
						var size = ParseSize();

						for ( int i = 0; i < size; i++ )
						{
							// IDictionary.Add throws on a duplicate key.
							value.Add( Parse( ktype, null ), Parse( vtype, null ) );
						}
						return value;
				}
			}
			else if ( TypeUtil.IsSerializable( type ) )
			{
				if ( ParseCode() != FieldTypeCode.Null )
				{
					var value = InstanceUtil.Create<ISerializable>( type );
					// Serializable collections skip Deserialize and are filled element by element.
					if ( TypeUtil.IsSubclass( type, typeof( ISerializableCollection ), true ) )
					{
						int size = ParseSize();
						var itemsType = TypeUtil.GetTypeOfListValue( type );
						var collection = value as IList;

						for ( int i = 0; i < size; i++ )
						{
							collection.Add( Parse( itemsType, null ) );
						}
						
						return collection;
					}

					// Other serializable objects read their own fields from this parser.
					value.Deserialize( this );
					return value;
				}
			}
			else
			{
				// Types that match none of the branches throw with their full name.
				throw SerializationException.Create( "Not supported convertible type!", 
					new Item( "TYPE", type == null ? "null" : type.FullName )
				);
			}

			return null;
		}

		protected object Parse( FieldTypeCode code, string name )
		{
			// The caller has only peeked the code, so it is still unread. Each Read method
			// consumes and checks it again, while Null and StringNull are consumed here. Codes
			// with no case, such as Enum, ByteArray, Object or TimeSpan, throw, so untyped lists
			// and tables can hold only the kinds listed.
			switch ( code )
			{
				case FieldTypeCode.Null:
					ParseCode();
					return null;

				case FieldTypeCode.StringNull:
					ParseCode();
					return null;

				case FieldTypeCode.Unknown:
					return ReadUnknown( name );

				case FieldTypeCode.Identifier:
					return ReadIdentifier( name );

				case FieldTypeCode.String:
					return ReadString( name );

				case FieldTypeCode.Char:
					return ReadChar( name );

				case FieldTypeCode.Boolean:
					return ReadBoolean( name );

				case FieldTypeCode.Int16:
					return ReadInt16( name );

				case FieldTypeCode.Int32:
					return ReadInt32( name );

				case FieldTypeCode.Byte:
					return ReadByte( name );

				case FieldTypeCode.Int64:
					return ReadInt64( name );

				case FieldTypeCode.Single:
					return ReadSingle( name );

				case FieldTypeCode.Double:
					return ReadDouble( name );

				case FieldTypeCode.DateTime:
					return ReadDateTime( name );

				case FieldTypeCode.Array:
					return ReadCustomList( name );

				case FieldTypeCode.Dictionary:
					return ReadTable( name );

				default:
					throw SerializationException.Create( "Not supported FielTypeCode!", 
						new Item( "CODE", code )
					);
			}
		}

		#endregion
		#region Stream

		public byte[] ToStream()
		{
			// MemoryStream.ToArray copies every written byte, whatever the current position is.
			return stream.ToArray();
		}

		public override string ToString()
		{
			throw ExceptionUtil.CreateNotSupported( this );
		}

		#endregion
	}
}
