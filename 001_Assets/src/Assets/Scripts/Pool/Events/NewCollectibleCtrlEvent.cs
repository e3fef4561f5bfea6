using Assets.Scripts.Pool.Events;
using Assets.Scripts.Common.Events;

namespace Assets.Scripts.Pool.Events
{
	/// <summary>
	/// The server informs us that we can collect a new collectible.
	/// </summary>
	class NewCollectibleCtrlEvent : AbstractControllerEvent
	{
		/// <summary>
		/// Id of the collectible that can now be collected.
		/// </summary>
		public short CollectibleId;

		public NewCollectibleCtrlEvent(short collectibleId)
		{
			CollectibleId = collectibleId;
		}
	}
}
