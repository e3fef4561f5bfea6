/*
 * Byte-sized storage error codes, starting at None = 0.
 */
namespace Drarorel.Multiplayer.Storages {
	public enum StorageErrorType : byte	{
		None = 0,
		Error = 1,
		DataID = 2,
		NotExists = 3,
		Section = 4
	}
}
