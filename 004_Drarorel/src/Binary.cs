/*
 * A serializable wrapper that pairs a byte array with an integer version. Both are written and
 * read through the Builder and Parser under the keys version and value.
 */
using Drarorel.Serialization;

namespace Drarorel
{
	[System.Serializable]
	public class Binary : ISerializable
	{
		#region Vars

		/// <summary>
		/// The shared empty instance holds a null array, so its Length is -1.
		/// </summary>
		public static readonly Binary Empty = new Binary( null, 0 );

		private int		version;
		private byte[]	value;

		#endregion

		#region Constructor

		public Binary( byte[] value, int version = 0 )
		{
			this.version = version;
			this.value = value;
		}

		#endregion

		#region Properties

		public int Version
		{ get { return this.version; } set { this.version = value; } }

		public byte[] Value
		{ get { return value; } set { this.value = value; } }

		/// <summary>
		/// -1 marks a null array, which keeps it distinct from 0 for an empty one.
		/// </summary>
		public int Length
		{ get { return value == null ? -1 : value.Length; } }

		#endregion

		#region Serializable

		public void Serialize( Builder builder )
		{
			builder.Write( "version", this.version );
			builder.Write( "value", this.value, false );
		}
		public void Deserialize( Parser parser )
		{
			this.version = parser.ReadInt32( "version" );
			this.value = parser.ReadBytes( "value" );
		}

		#endregion
	}
}
