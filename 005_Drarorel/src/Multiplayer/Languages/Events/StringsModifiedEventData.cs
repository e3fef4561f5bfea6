/*
 * Event payload listing the languages whose strings were modified, stored as one string collection
 * under the key modified.
 */
using Drarorel.Collections;
using Drarorel.Principal;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Languages.Events
{
	public class StringsModifiedEventData : IEventData, ISerializable
	{
		private Collection<string> modifiedLanguages;

		/// <summary>
		/// Leaves the list null until Deserialize fills it.
		/// </summary>
		public StringsModifiedEventData()
		{ }

		public StringsModifiedEventData(Collection<string> modifiedLanguages)
		{
			this.modifiedLanguages = modifiedLanguages;
		}

		public Collection<string> ModifiedLanguages
		{
			get { return modifiedLanguages; }
		}

		public void Serialize(Builder builder)
		{
			builder.WriteCollectionString("modified", this.modifiedLanguages);
		}

		public void Deserialize(Parser parser)
		{
			this.modifiedLanguages = parser.ReadCollectionString("modified");
		}
	}
}
