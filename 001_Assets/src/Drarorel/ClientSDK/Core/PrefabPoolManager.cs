/*
 * Pools instances of prefab Transforms so that despawned objects are hidden and reused instead of
 * destroyed. Spawn reuses the most recently despawned instance of a prefab, or instantiates a new
 * one under a root object that is kept across scene loads. Despawn hides the item and moves it
 * from the spawned list to its prefab's free list. A component on the root passes each scene load
 * to a handler that resets all of this static state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Drarorel.ClientSDK.Core
{
	public static class PrefabPoolManager
	{
		/// <summary>
		/// Per-prefab counter: CurrentAmount counts instances created since the last scene reload,
		/// not the ones active now, because Despawn never lowers it.
		/// </summary>
		class PoolRecord
		{
			public int CurrentAmount;
			public int MaxAmount = int.MaxValue;
		}

		/// <summary>
		/// Free lists keyed by prefab. Spawn takes from the tail and Despawn appends to it, so the
		/// most recently despawned instance is reused first.
		/// </summary>
		private static Dictionary<Transform, LinkedList<PrefabPoolItem>> poolCollection;
		private static LinkedList<PrefabPoolItem> spawnedObjects = new LinkedList<PrefabPoolItem>();
		private static Dictionary<Transform, PoolRecord> poolableDict;

		private static GameObject gameObject = new GameObject();

		static PrefabPoolManager()
		{
			gameObject.name = "Prefab pool";

			var util = gameObject.AddComponent<PrefabPoolManagerUtil>();
			util.OnSceneReloaded += OnSceneReloaded;
			// The pool root survives scene loads; its children are destroyed and the bookkeeping
			// is reset on reload.
			GameObject.DontDestroyOnLoad (gameObject);

			poolCollection = new Dictionary<Transform, LinkedList<PrefabPoolItem>>();
			poolableDict = new Dictionary<Transform, PoolRecord>();
		}

		/// <summary>
		/// After a scene load every list is emptied and the counts go back to zero. Items still
		/// under the pool root are destroyed, so the next Spawn creates fresh
		/// instances.
		/// </summary>
		private static void OnSceneReloaded()
		{
			foreach (Transform child in gameObject.transform)
			{
				GameObject.Destroy(child.gameObject);
			}

			foreach (var pair in poolCollection)
			{
				pair.Value.Clear();
			}

			foreach (var pair in poolableDict)
			{
				pair.Value.CurrentAmount = 0;
			}

			spawnedObjects.Clear();
		}

		public static void Uninit()
		{
			// Despawn removes the item from spawnedObjects, so taking First each time walks the
			// list without a foreach, which the removal would break.
			while (spawnedObjects.Count > 0)
			{
				Despawn(spawnedObjects.First.Value);
			}
		}

		public static PrefabPoolItem Spawn(Transform prefab, Vector3 pos, Quaternion rot)
		{
			LinkedList<PrefabPoolItem> poolItem;
			if (!poolCollection.TryGetValue(prefab, out poolItem))
			{
				poolItem= new LinkedList<PrefabPoolItem>();
				poolCollection[prefab] = poolItem;
				poolableDict[prefab] = new PoolRecord();
			}

			PrefabPoolItem newObj;
			var last = poolItem.Last;
			if (last != null)
			{
				newObj = last.Value;
				poolItem.RemoveLast();
			}
			else
			{
				var info = poolableDict[prefab];
				if (info.CurrentAmount >= info.MaxAmount)
				{
					return null;
				}
				newObj = SpawnNewPoolItem(prefab, pos, rot);
				newObj.gameObject.SetActive(true);
				newObj.PrefabReference = prefab;
				
				info.CurrentAmount++;
				// Instances are numbered per prefab: the third instance of a prefab named Coin
				// becomes Coin_3.
				newObj.gameObject.name = prefab.name+"_"+info.CurrentAmount;
			}

			newObj.gameObject.transform.position = pos;
			newObj.gameObject.transform.rotation = rot;

			newObj.IsInPool = false;
			newObj.gameObject.SetActive(true);

			spawnedObjects.AddLast(newObj);

			return newObj;
		}

		private static PrefabPoolItem SpawnNewPoolItem(Transform prefab, Vector3 pos, Quaternion rot)
		{
			Transform spawned = SpawnNew(prefab, pos, rot);
			var poolItem = spawned.GetComponent<PrefabPoolItem>();
			if (poolItem == null)
			{
				poolItem = spawned.gameObject.AddComponent<PrefabPoolItem>();
			}
			return poolItem;
		}

		public static void Despawn(PrefabPoolItem item)
		{
			if (item.IsInPool == false)
			{
				item.IsInPool = true;
				item.gameObject.SetActive(false);
				// The item must have come from Spawn, because its PrefabReference is the key into
				// poolCollection. The IsInPool check makes a second Despawn do nothing.
				poolCollection[item.PrefabReference].AddLast(item);
				spawnedObjects.Remove(item);
			}
		}

		static Transform SpawnNew(Transform prefab, Vector3 pos, Quaternion rot)
		{
			Transform newObj = (Transform)GameObject.Instantiate(prefab, pos, rot);
			// Passing false keeps the local values from instantiation; Spawn sets the world
			// position and rotation again straight after.
			newObj.SetParent(gameObject.transform, false);
			return newObj;
		}
	}

	class PrefabPoolManagerUtil : MonoBehaviour
	{
		public event Action OnSceneReloaded;

		/// <summary>
		/// Unity sends this message to the component after each scene load.
		/// </summary>
		void OnLevelWasLoaded()
		{
			Helpers.Dispatch(OnSceneReloaded);
		}
	}
}
