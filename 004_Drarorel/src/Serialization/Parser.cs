/*
 * Defines the reading side of serialization as an abstract, pooled base class that has one
 * implementation per content format. A caller gets an instance from GetFactory, loads input with
 * one of the Deserialize overloads, and then pulls values through To, ToCollection or the named
 * Read methods. Each instance carries a version and a table of parameters that the Param_ helpers
 * read and write. Position and ReadProperty have base behavior that throws or returns null unless
 * a subclass overrides them.
 */
using System;
using Drarorel.Collections;
using Drarorel.Runtime;
using Drarorel.Serialization.Binary;
using Drarorel.Serialization.Json;
using Drarorel.Utilities;

namespace Drarorel.Serialization
{
	public abstract class Parser : Poolable
	{
		/// <summary>
		/// Format is set once in the constructor, while version and parameters are stored for the
		/// concrete parser to use.
		/// </summary>
		protected ContentFormat format;
		protected int version;
		protected CustomTable parameters;

		public abstract void Deserialize( int version, byte[] value, CustomTable parameters = null, int offset = 0, int count = 0 );
		public abstract void Deserialize( int version, BinaryStream value, CustomTable parameters = null );
		public abstract void Deserialize( int version, string value, CustomTable parameters = null );

		public abstract T To<T>() where T : ISerializable, new();
		public abstract object[] To( Type[] types );

		public abstract Collection<T> ToCollection<T>() where T : ISerializable, new();

		public abstract System.Collections.Generic.Dictionary<TKey, TValue> ReadTable<TKey, TValue>( string name, System.Collections.Generic.Dictionary<TKey, TValue> instance = null );
		public abstract SyncTable<TKey, TValue> ReadSyncTable<TKey, TValue>( string name, SyncTable<TKey, TValue> instance = null );
		public abstract CustomTable ReadTable( string name, CustomTable instance = null );

		public abstract CustomList ReadCustomList( string name, CustomList instance = null );

		public abstract Collection<T> ReadCollection<T>( string name ) where T : ISerializable;
		public abstract Collection<string> ReadCollectionString( string name );
		public abstract Collection<long> ReadCollectionInt64( string name );
		public abstract Collection<int> ReadCollectionInt32( string name );
		public abstract Collection<short> ReadCollectionInt16( string name );
		public abstract Collection<double> ReadCollectionDouble( string name );
		public abstract Collection<T> ReadCollection<T>( string name, Collection<T> instance ) where T : ISerializable;
		public abstract Collection<string> ReadCollectionString( string name, Collection<string> instance );
		public abstract Collection<long> ReadCollectionInt64( string name, Collection<long> instance );
		public abstract Collection<int> ReadCollectionInt32( string name, Collection<int> instance );
		public abstract Collection<short> ReadCollectionInt16( string name, Collection<short> instance );
		public abstract Collection<double> ReadCollectionDouble( string name, Collection<double> instance );

		public abstract System.Collections.Generic.HashSet<TValue> ReadSet<TValue>( string name );

		public abstract object[] ReadArray( string name, Type[] types );
		public abstract T[] ReadArray<T>( string name ) where T : ISerializable;
		public abstract string[] ReadArrayString( string name );
		public abstract long[] ReadArrayInt64( string name );
		public abstract int[] ReadArrayInt32( string name );
		public abstract short[] ReadArrayInt16( string name );
		public abstract double[] ReadArrayDouble( string name );

		public abstract T Read<T>( string name ) where T : ISerializable, new();
		public abstract Identifier ReadIdentifier( string name );
		public abstract DateTime ReadDateTime(  string name );
		public abstract TimeSpan ReadTimeSpan( string name );
		public abstract Unknown ReadUnknown( string name );
		public abstract string ReadString( string name, bool intern = false );
		public abstract double ReadDouble( string name );
		public abstract float ReadSingle( string name );
		public abstract long ReadInt64( string name );
		public abstract int ReadInt32( string name );
		public abstract short ReadInt16( string name );
		public abstract byte ReadByte( string name );
		public abstract char ReadChar( string name );
		public abstract bool ReadBoolean( string name );

		public abstract object ReadEnum( Type enumType, string name );
		public abstract byte[] ReadBytes( string name );

		/// <summary>
		/// Each parser starts with its own empty parameter table, so Param_Add works before any
		/// Deserialize call.
		/// </summary>
		protected Parser( ContentFormat cf ) { this.format = cf; this.parameters = new CustomTable(); }

		/// <summary>
		/// Takes parsers from InstanceProvider rather than constructing them; Serializer releases
		/// them again by wrapping each one in a using block.
		/// </summary>
		public static Parser GetFactory( ContentFormat format )
		{
			switch( format )
			{
				// Binary gets its own parser, Json and Javascript share the JSON parser, and every
				// other format, UnsafeBinary included, throws NotSupportedException.
				case ContentFormat.Binary: return InstanceProvider.Get<BinaryParser>();
				case ContentFormat.Json:
				case ContentFormat.Javascript:
					return InstanceProvider.Get<JsonParser>();
				default: throw new NotSupportedException( string.Format( "Serializer type '{0}' not supported!", format ) );
			}
		}

		public ContentFormat Format { get { return this.format; } }
		public int Version { get { return this.version; } protected set { this.version = value; } }
		protected CustomTable Parameters { get { return this.parameters; } set { this.parameters = value; } }

		/// <summary>
		/// Throws unless a concrete parser overrides it.
		/// </summary>
		public virtual long Position { get { throw ExceptionUtil.CreateNotImplemented( "position" ); } }

		public void Param_Add( string name, object value ) { this.parameters.Add( name, value ); }
		public bool Param_Contains(string name) { return this.parameters.ContainsKey( name ); }
		/// <summary>
		/// A stored null becomes default(T) before the cast, so for value types a null entry reads
		/// as zero instead of failing: with T = int it returns 0.
		/// </summary>
		public T Param_GetValue<T>( string name ) { object value = this.parameters[ name ]; if( value == null ) value = default(T); return (T)value; }
		public bool Param_Remove( string name ) { return this.parameters.Remove( name ); }

		/// <summary>
		/// The base parser returns null.
		/// </summary>
		public virtual string ReadProperty()
		{
			return null;
		}
	}
}
