/*
 * Holds one read-only string that round-trips through the project's Builder/Parser serialization
 * under the single key "value".
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Results
{
	[Serializable]
	public class StringResult : ISerializable
	{
		/// <summary>
		/// Leaves value null until Deserialize fills it from a parser.
		/// </summary>
		public StringResult ()
		{

		}

		public StringResult (string value)
		{
			this.value = value;
		}

		private string value;
		public string Value { get { return value; } }

		#region ISerializable implementation
		public void Serialize (Builder builder)
		{
			builder.Write ("value", value);
		}

		public void Deserialize (Parser parser)
		{
			value = parser.ReadString ("value", false);
		}
		#endregion
	}
}
