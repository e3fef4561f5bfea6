using System;

namespace Drarorel.ClientSDK.Core.Cache
{
	/// <summary>
	/// Byte arrays stored by key; every operation reports back through its callback.
	/// </summary>
	public interface IBinaryCache
	{
		bool Has(string key);

		void GetAsync(string key, Action<byte[]> onDone);

		void SetAsync(string key, byte[] data, Action<string, byte[]> onDone = null);

		void RemoveAsync(string key, Action<string> onDone);

		void ClearAsync(Action onDone = null);
	}
}
