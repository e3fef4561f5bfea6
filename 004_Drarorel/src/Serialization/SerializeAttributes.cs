/*
 * Declares two attributes that carry type metadata: PresentField is placed once on a field and
 * names a Type, while VirtualField may repeat on a class and describes a field by name, type and
 * an optional description.
 */
using System;

namespace Drarorel.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class PresentFieldAttribute : Attribute
	{
		public readonly Type Type;
		public PresentFieldAttribute( Type type ) { this.Type = type; }
	}
	[AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]
	public sealed class VirtualFieldAttribute : Attribute
	{
		public readonly string Name;
		public readonly Type Type;
		public readonly string Description;

		public VirtualFieldAttribute( string name, Type type, string description = "" )
		{
			this.Name = name;
			this.Type = type;
			this.Description = description;
		}
	}
}
