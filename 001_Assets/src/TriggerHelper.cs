/*
 * Builds a TriggerManager from prefabs. It loads the manager prefab from Resources, instantiates
 * one prefab per requested trigger type under the manager, and passes the resulting Trigger
 * components to the manager's Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class TriggerHelper
{
    private const string TriggerManagerPrefabPath = "Prefabs/Triggers/TriggerManager";
    /// <summary>
    /// Maps each supported trigger type to its Resources path. A type missing from this map makes
    /// the dictionary indexer throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<Type, string> triggerPrebabPaths;

    static TriggerHelper()
    {
        triggerPrebabPaths = new Dictionary<Type, string>
        {
            {typeof (TableTrigger), "Prefabs/Triggers/TableTrigger"},
            {typeof (PlayerTrigger), "Prefabs/Triggers/PlayerTrigger"},
            {typeof (SafeTrigger), "Prefabs/Triggers/SafeTrigger"},
            {typeof (ClickTrigger), "Prefabs/Triggers/ClickTrigger"}
        };
    }

    public static TriggerManager CreateManager(Type[] triggers)
    {
        var manager = InstantiateManager().GetComponent<TriggerManager>();
        manager.Init(InstantiateTriggers(manager.transform, triggers));
        return manager;
    }

    private static GameObject InstantiateManager()
    {
        var result = UnityEngine.Object.Instantiate(Resources.Load(TriggerManagerPrefabPath)) as GameObject;
        result.name = "TriggerManager";
        return result;
    }

    private static Trigger[] InstantiateTriggers(Transform parent, IEnumerable<Type> triggers)
    {
        // Triggers keep the order of the request, and a type listed twice is instantiated twice.
        return triggers.Select(trigger => InstantiateTrigger(parent, triggerPrebabPaths[trigger])).ToArray();
    }

    private static Trigger InstantiateTrigger(Transform parent, string path)
    {
        var trigger = UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
        // Passing false keeps the prefab's local transform under the manager instead of preserving
        // its world position.
        trigger.transform.SetParent(parent, false);
        return trigger.GetComponent<Trigger>();
    }
}
