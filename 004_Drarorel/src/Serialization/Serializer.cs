/*
 * Static entry point that turns ISerializable objects into bytes or text and back again. The From
 * methods take a parser from Parser.GetFactory, deserialize the input, and convert it with To or
 * ToCollection. The To and ToString methods take a builder from Builder.GetFactory, serialize into
 * it, and return the builder's bytes or string. Parsers and builders are disposed in using blocks,
 * and a version of 0 or less means the current version from VersionInfo. VersionInfo must be
 * assigned before any call that resolves a version, or GetCurrentVersion is called on null.
 */
using System;
using System.Runtime.Serialization;
using Drarorel.Collections;
using Drarorel.Serialization.Binary;
using Drarorel.Serialization.Json;
using Drarorel.Utilities;

namespace Drarorel.Serialization
{
	public static class Serializer
	{
		private static IVersionInfo versionInfo;

		public static int Version { get { return versionInfo.GetCurrentVersion(); } }
		public static IVersionInfo VersionInfo { get { return versionInfo; } set { versionInfo = value; } }

		/// <summary>
		/// Only positive versions pass through: 5 stays 5, while 0 or -3 become the current
		/// version.
		/// </summary>
		public static int GetVersion( int version ) { return version > 0 ? version : versionInfo.GetCurrentVersion(); }

		public static T From<T>( ContentFormat format, byte[] value, int version = 0, CustomTable parameters = null ) where T : ISerializable, new()
		{
			// Empty or null input returns default(T), which is null for classes, without creating
			// a parser.
			if( CollectionUtil.IsNullOrEmpty( value ) ) return default(T);
			using( Parser parser = Parser.GetFactory( format ) )
			{
				parser.Deserialize( GetVersion( version ), value, parameters );
				return parser.To<T>();
			}
		}
		public static T From<T>( ContentFormat format, string value, int version = 0, CustomTable parameters = null ) where T : ISerializable, new()
		{
			if( StringUtil.IsNullOrEmpty( value ) ) return default(T);
			using( Parser parser = Parser.GetFactory( format ) )
			{
				parser.Deserialize( GetVersion( version ), value, parameters );
				return parser.To<T>();
			}
		}
		public static Collection<T> FromToCollection<T>( ContentFormat format, byte[] value, int version = 0, CustomTable parameters = null ) where T : ISerializable, new()
		{
			// The collection variants return null rather than an empty collection on empty input.
			if( CollectionUtil.IsNullOrEmpty( value ) ) return null;
			using( Parser parser = Parser.GetFactory( format ) )
			{
				parser.Deserialize( GetVersion( version ), value, parameters );
				return parser.ToCollection<T>();
			}
		}
		public static Collection<T> FromToCollection<T>( ContentFormat format, string value, int version = 0, CustomTable parameters = null ) where T : ISerializable, new()
		{
			if( StringUtil.IsNullOrEmpty( value ) ) return null;
			using( Parser parser = Parser.GetFactory( format ) )
			{
				parser.Deserialize( GetVersion( version ), value, parameters );
				return parser.ToCollection<T>();
			}
		}
		public static T From<T>( ContentFormat format, BinaryStream value, int version = 0, CustomTable parameters = null ) where T : ISerializable, new()
		{
			// A null stream or one of zero length counts as empty input.
			if( value == null || value.Length == 0 ) return default( T );
			using( Parser parser = Parser.GetFactory( format ) )
			{
				parser.Deserialize( GetVersion( version ), value, parameters );
				return parser.To<T>();
			}
		}

		#region Casts From

		public static T FromJson<T>( string str, int version = 0, CustomTable parameters = null ) where T : ISerializable, new() { return From<T>( ContentFormat.Json, str, version, parameters ); }
		public static T FromJson<T>( byte[] bytes, int version = 0, CustomTable parameters = null ) where T : ISerializable, new() { return From<T>( ContentFormat.Json, bytes, version, parameters ); }
		public static Collection<T> FromJsonToCollection<T>( string str, int version = 0, CustomTable parameters = null ) where T : ISerializable, new() { return FromToCollection<T>( ContentFormat.Json, str, version, parameters ); }
		public static Collection<T> FromJsonToCollection<T>( byte[] bytes, int version = 0, CustomTable parameters = null ) where T : ISerializable, new() { return FromToCollection<T>( ContentFormat.Json, bytes, version, parameters ); }

		#endregion

		/// <summary>
		/// Extension method; the builder is disposed only after ToBytes has produced its result.
		/// </summary>
		public static byte[] To( this ISerializable value, ContentFormat format, int version = 0, CustomTable parameters = null )
		{
			using( Builder builder = Builder.GetFactory( format ) )
			{
				builder.Serialize( GetVersion( version ), value, parameters );
				return builder.ToBytes();
			}
		}

		#region Casts To

		public static string ToString( this ISerializable value ) { return value.ToString( Version, null ); }
		/// <summary>
		/// True passes a parameter table containing "enumAsString" set to true, and false passes no
		/// table at all.
		/// </summary>
		public static string ToString( this ISerializable value, bool enumAsString ) { return value.ToString( Version, enumAsString ? new CustomTable { { "enumAsString", true } } : null ); }
		/// <summary>
		/// Always builds JSON, whatever format the object is read with elsewhere.
		/// </summary>
		public static string ToString( this ISerializable value, int version, CustomTable parameters = null )
		{
			using( Builder builder = Builder.GetFactory( ContentFormat.Json ) )
			{
				builder.Serialize( GetVersion( version ), value, parameters );
				return builder.ToString();
			}
		}

		public static byte[] ToJson( this ISerializable value, int version = 0, CustomTable parameters = null ) { return value.To( ContentFormat.Json, version, parameters ); }
		public static byte[] ToBinary( this ISerializable value, int version = 0, CustomTable parameters = null ) { return value.To( ContentFormat.Binary, version, parameters ); }
		/// <summary>
		/// Parser.GetFactory has no UnsafeBinary case, so From throws NotSupportedException for
		/// this format.
		/// </summary>
		public static byte[] ToUnsafeBinary( this ISerializable value, int version = 0, CustomTable parameters = null ) { return value.To( ContentFormat.UnsafeBinary, version, parameters ); }

		#endregion
	}
}
