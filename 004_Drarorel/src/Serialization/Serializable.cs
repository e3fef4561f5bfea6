/*
 * Base class for serializable types whose Serialize and Deserialize throw a not-implemented
 * exception until a subclass overrides them, and whose ToString renders the object as JSON at the
 * current version.
 */
using System;
using Drarorel.Collections;
using Drarorel.Utilities;

namespace Drarorel.Serialization
{
	public abstract class Serializable : ISerializable
	{
		protected Serializable() { }

		public virtual void Serialize( Builder builder ) { throw ExceptionUtil.CreateNotImplemented( this ); }
		public virtual void Deserialize( Parser parser ) { throw ExceptionUtil.CreateNotImplemented( this ); }

		public override string ToString() { return Serializer.ToString( this, Serializer.Version ); }
	}
}
