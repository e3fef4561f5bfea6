/*
 * Exception raised for serialization errors and built only through the static Create methods,
 * because the constructor is private. One overload formats its message with string.Format, and
 * another copies name and value pairs into the exception's Data dictionary.
 */
using System;
using System.Runtime.Serialization;

namespace Drarorel.Serialization
{
	[Serializable]
	public sealed class SerializationException : Exception
	{
		private SerializationException( string message ) : base( message ) { }

		public static SerializationException Create( string message ) { return new SerializationException( message ); }
		public static SerializationException Create( string format, params object[] args ) { return new SerializationException( string.Format( format, args ) ); }
		public static SerializationException Create( string message, params Item[] items )
		{
			SerializationException se = new SerializationException( message );
			// A null items array adds nothing, but a name that appears twice makes Data.Add throw.
			if( items != null ) foreach( Item item in items )
					se.Data.Add( item.Name, item.Value );
			return se;
		}
	}
}
