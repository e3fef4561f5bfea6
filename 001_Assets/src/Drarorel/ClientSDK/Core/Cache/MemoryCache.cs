/*
 * Keeps byte arrays in a dictionary in process memory. It offers the same interface as the file
 * cache but runs every operation, and its callback, synchronously on the caller's thread before
 * returning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Drarorel.ClientSDK.Core.Cache
{
	public class MemoryCache : IBinaryCache
	{
		private Dictionary<string, byte[]> ramCache = new Dictionary<string, byte[]>();



		public MemoryCache ()
		{
		}

		public bool Has(string key) 
		{
			return this.ramCache.ContainsKey(key);
		}

		public void GetAsync(string key, Action<byte[]> onDone)
		{
			// The dictionary indexer throws KeyNotFoundException for a missing key, so callers
			// should check Has first.
			onDone(this.ramCache[key]);
		}

		public void SetAsync(string key, byte[] data, Action<string, byte[]> onDone = null)
		{
			// Setting an existing key replaces the stored array.
			this.ramCache[key] = data;
			Helpers.Dispatch(onDone, key, data);
		}

		public void RemoveAsync(string key, Action<string> onDone = null)
		{
			// Removing a missing key does nothing, and the callback still runs.
			this.ramCache.Remove(key);
			Helpers.Dispatch(onDone, key);
		}

		public void ClearAsync(System.Action onDone = null)
		{
			this.ramCache.Clear();
			Helpers.Dispatch(onDone);
		}
	}
}
