/*
 * A serializable ranking row with a settable position and key.
 */
namespace Drarorel.Multiplayer.Rankings {
	using Drarorel.Multiplayer.Users;
	using Drarorel.Serialization;

	public interface IRankEntry : ISerializable {
		int Position { get; set; }
		long Key { get; set; }
	}
}
