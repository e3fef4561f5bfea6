/*
 * Holds the shared base for format-specific writers. It declares the abstract Write overloads that
 * each format implements, offers a factory that picks the binary or JSON writer by ContentFormat,
 * keeps a per-builder parameter table, and provides a Write(object) that routes a value of unknown
 * type to the matching typed overload. The format is fixed at construction, and version and
 * parameters stay open to change through the accessors.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Drarorel.Collections;
using Drarorel.Utilities;
using Drarorel.Serialization.Json;
using Drarorel.Serialization.Binary;
using Drarorel.Runtime;

namespace Drarorel.Serialization
{
	/// <summary>
	/// Subclasses implement Serialize, the output methods and the typed Write overloads. The base
	/// only stores the format, version and parameters and routes untyped values.
	/// </summary>
	public abstract class Builder : Poolable
	{
		#region Vars

		protected ContentFormat format;
		protected int version;
		/// <summary>
		/// Created empty in the constructor, so the Param_ helpers always have a table unless a
		/// subclass replaces it through Parameters.
		/// </summary>
		protected CustomTable parameters;

		#endregion
		#region Methods

		public abstract void Serialize( int version, ISerializable value, CustomTable paramsters = null );
		public abstract byte[] ToBytes();
		public abstract void ToStream( ref BinaryStream output );

		#region Write

		public abstract void WriteArray( string name, ICollection value );
		public abstract void WriteCollection<T>( string name, ReadOnlyCollection<T> value ) where T : ISerializable;
		public abstract void WriteCollectionString( string name, ReadOnlyCollection<string> value );
		public abstract void WriteCollectionInt64( string name, ReadOnlyCollection<Int64> value );
		public abstract void WriteCollectionInt32( string name, ReadOnlyCollection<Int32> value );
		public abstract void WriteCollectionInt16( string name, ReadOnlyCollection<Int16> value );

		public abstract void Write( string name, CustomTable value );
		public abstract void Write( string name, CustomList value );
		public abstract void WriteTable( string name, IDictionary value );
		public abstract void Write<TKey, TValue>( string name, IDictionary<TKey, TValue> value );

		public abstract void Write( string name, ISerializable value );

		public abstract void Write( string name, Identifier value );
		public abstract void Write( string name, System.DateTime value );
		public abstract void Write( string name, System.TimeSpan value );

		public abstract void Write( string name, Unknown value );

		public abstract void Write( string name, string value );

		public abstract void Write( string name, double value );
		public abstract void Write( string name, float value );

		public abstract void Write( string name, Int64 value );
		public abstract void Write( string name, Int32 value );
		public abstract void Write( string name, Int16 value );

		public abstract void Write( string name, byte value );
		public abstract void Write( string name, char value );

		public abstract void Write( string name, bool value );
		public abstract void Write( string name, Enum value );

		/// <summary>
		/// Write(object) always passes false for isObject when it routes a byte array here.
		/// </summary>
		public abstract void Write( string name, Byte[] value, bool isObject = false );

		#endregion

		protected Builder( ContentFormat cf )
		{
			format = cf;
			parameters = new CustomTable();
		}

		public static Builder GetFactory( ContentFormat format )
		{
			// Json and Javascript share JsonBuilder, and any other format throws
			// NotSupportedException naming it. Builders come from InstanceProvider rather than
			// from a constructor call.
			switch ( format )
			{
				case ContentFormat.Binary:
					return InstanceProvider.Get<BinaryBuilder>();
				
				case ContentFormat.Json:
				case ContentFormat.Javascript:
					return InstanceProvider.Get<JsonBuilder>();

				default:
					throw new NotSupportedException( string.Format( "Serializer type '{0}' not supported!", format ) );
			}
		}

		#endregion
		#region Gets & Sets

		public ContentFormat Format { get { return format; } }

		public int Version { get { return version; } set { version = value; } }
		protected CustomTable Parameters { get { return parameters; } set { parameters = value; } }

		public void Param_Add( string name, object value ) { parameters.Add( name, value ); }
		public bool Param_Contains( string name ) { return parameters.ContainsKey( name ); }
		public T Param_GetValue<T>( string name, T defaultValue = default(T) ) 
		{ 
			// When the lookup yields null, defaultValue is returned. Otherwise the value is cast
			// directly, so a boxed int read as long throws InvalidCastException instead of being
			// converted.
			var value = parameters[ name ];
			return value == null ? defaultValue : (T)value; 
		}

		public bool Param_Remove( string name ) { return parameters.Remove( name ); }

		#endregion
		#region Object

		public override string ToString()
		{
			throw new NotSupportedException();
		}

		#endregion

		#region Write

		/// <summary>
		/// Tests run in order and the first match wins, so more specific types come before broader
		/// ones.
		/// </summary>
		public virtual void Write( string name, object value )
		{
			if ( value == null ) 
			{
				// Null goes to the ISerializable overload, which is where each format writes its
				// null marker.
				Write( name, (ISerializable)null ); 
				return;
			}
			
			// CustomTable is tested before IDictionary, so it gets its own overload even if it
			// also matches a later test.
			if ( value is CustomTable )
			{
				Write( name, value as CustomTable );
				return;
			}

			if ( value is IDictionary ) 
			{ 
				WriteTable( name, value as IDictionary ); 
				return;
			}

			// byte[] must come before the ICollection test, because every array implements
			// ICollection; without it, the bytes would go through WriteArray one by one.
			if ( value is byte[] ) 
			{ 
				Write( name, value as byte[], false );
				return;
			}

			// CustomList is tested before ICollection for the same reason CustomTable comes first.
			if ( value is CustomList ) 
			{ 
				Write( name, value as CustomList ); 
				return;
			}
			
			if ( value is ICollection ) 
			{ 
				WriteArray( name, value as ICollection );
				return;
			}

			if ( value is Unknown ) 
			{ 
				Write( name, (Unknown)value );
				return;
			}
			
			if ( value is ISerializable ) 
			{ 
				Write( name, value as ISerializable );
				return;
			}

			// Boxed primitives match only their exact type, so an int is never written as Int64.
			// Types with no case here, such as uint or decimal, reach the exception below.
			if ( value is string ) { Write( name, (string)value ); return; }
			if ( value is Int64 ) { Write( name, (Int64)value ); return; }
			if ( value is Int32 ) { Write( name, (Int32)value ); return; }
			if ( value is Int16 ) { Write( name, (Int16)value ); return; }
			if ( value is byte ) { Write( name, (byte)value ); return; }
			if ( value is char ) { Write( name, (char)value ); return; }
			if ( value is bool ) { Write( name, (bool)value ); return; }
			if ( value is double ) { Write( name, (double)value ); return; }
			if ( value is float ) { Write( name, (float)value ); return; }
			if ( value is System.DateTime ) { Write( name, (System.DateTime)value ); return; }
			if ( value is System.TimeSpan ) { Write( name, (System.TimeSpan)value ); return; }
			if ( value is Identifier ) { Write( name, (Identifier)value ); return; }
			// A boxed enum matches none of the integral tests above, so it reaches its own
			// overload here.
			if ( value is Enum ) { Write( name, (Enum)value ); return; }

			throw new NotSupportedException( string.Format( "Not supported type for serialization: '{0}'!", value.GetType().FullName ) );
		}

		#endregion
	}
}
