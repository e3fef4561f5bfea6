/*
 * Event payload that lists which game content keys were modified. It implements IEventData
 * directly instead of deriving from Serializable, and it stores the list under the name modified.
 */
using Drarorel.Collections;
using Drarorel.Principal;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Games.Events
{
	public class GameModifiedEventData : IEventData
	{
		private Collection<string> modifiedKeys;

		public GameModifiedEventData()
		{ }

		public GameModifiedEventData(Collection<string> modifiedKeys)
		{
			this.modifiedKeys = modifiedKeys;
		}
		public Collection<string> ModifiedKeys
		{
			get { return modifiedKeys; }
		}
		public void Serialize(Builder builder)
		{
			builder.WriteCollectionString("modified", modifiedKeys);
		}
		public void Deserialize(Parser parser)
		{
			modifiedKeys = parser.ReadCollectionString("modified");
		}
	}
}
