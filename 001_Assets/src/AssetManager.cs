/*
 * Loads prefabs, materials, sprites, textures and audio clips from resource paths built from fixed
 * folder constants and a caller's name. Most loads are synchronous. LoadByPath uses the resources
 * provider once the application has reached the Preloaded status, and Unity's Resources.Load
 * before that. Textures requested through MakeTextureLoadRequest go into a first-in-first-out
 * queue of LoadRequest entries, which one coroutine chain drains one per frame. Textures already
 * in the memory cache are handed back at once. CancelTextureLoadRequest and LoadTexture share that
 * queue and the id of the request being loaded.
 */
using Drarorel.ClientSDK.Core;
using Drarorel.Core;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Runtime;
using Drarorel.SDK;
using Drarorel.SDK.Providers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Logger = Drarorel.Diagnostics.Logger;

/// <summary>
/// Class with methods to instantiate prefabs
/// </summary>
public class AssetManager : IAssetManager
{
	private const string MEDIATOR_SUFFIX = "Mediator";
    private const string VIEW_BASE_PATH = "Prefabs/";
	private const string GUI_MEDIATOR_PATH = "Prefabs/UI/GUIs/";
    private const string AVATARS_MEDIATOR_PATH = "Prefabs/Avatars/";
    private const string POPUP_MEDIATOR_PATH = "Prefabs/UI/PopUps/";
    private const string CANVAS_MEDIATOR_PATH = "Prefabs/UI/Canvases/";
    private const string NOTIFICATION_MEDIATOR_PATH = "Prefabs/UI/Notifications/";
    private const string ICONS_PATH = "Items/Generic/";
	private const string TEXTURES = "GuiTextures/Textures/";
    private const string TABLE_CLOTH_PATH = "Prefabs/Table/Art/Cloth/";
    private const string TABLE_FRAME_PATH = "Prefabs/Table/Art/Frame/";
    private const string COLLECTIBLE_ITEMS_PATH = "Prefabs/ItemsCollectible/";
    private const string CUE_TEXTURES_PATH = "Prefabs/Cues/Textures/";

    /// <summary>
    /// Source of request ids, shared by every AssetManager. It starts at 0, and each new
    /// LoadRequest takes the current value and then increments it.
    /// </summary>
    private static long LastRequestId = 0;

    /// <summary>
    /// One queued texture load: the resource key, and the callback that receives the texture, or
    /// null when cancelled.
    /// </summary>
    private struct LoadRequest
    {
        public LoadRequest(string key, Action<Texture> onComplete)
        {
            Id = LastRequestId++;
            Key = key;
            OnComplete = onComplete;
        }

        public long Id { get; private set; }
        public string Key { get; private set; }
        public System.Action<Texture> OnComplete { get; private set; }
    }

    /// <summary>
    /// Fetched from ProviderContainer on every access rather than stored.
    /// </summary>
    private IResourcesProvider res { get { return ProviderContainer.GetResources(); } }

    /// <summary>
    /// Pending texture loads in arrival order. The head stays in the list while it is loading and
    /// is removed only after LoadTexture yields, so a non-empty list means a coroutine chain is
    /// running.
    /// </summary>
    private LinkedList<LoadRequest> texturesToLoad;

    /// <summary>
    /// Id of the request LoadTexture picked up last; -1 before any load has started.
    /// </summary>
    private long loadingRequestId = -1;

    public AssetManager()
    {
        texturesToLoad = new LinkedList<LoadRequest>();
    }

    /// <summary>
    /// Tries to load the prefab from the Resources folder
    /// </summary>
    /// <param name="path">prefab path</param>
    /// <returns>Instance of the prefab</returns>
    private T LoadByPath<T>(string path) where T : UnityEngine.Object
    {
	    T instance = default(T);

        // Before Preloaded the provider is bypassed and the asset is read straight from Unity's
        // Resources folders. The provider's Result is read immediately, so this path completes
        // synchronously.
        if (ApplicationFrameworkCore.applicationStatus >= ApplicationStatus.Preloaded)
        {
            instance = res.LoadResource<T>(path, ResourceLoadCacheType.Full).Result;
        }
        else
        {
            instance = (T)Resources.Load(path, typeof(T));
        }

	    // A missing asset is logged and returned as null, so callers must check the result.
	    if(instance == null)
	    {
		    Logger.WriteError("AssetManager.LoadByPath", "There is no " + typeof(T) + " in path " + path);
	    }

	    return instance;
    }

	public void GetIconTexture(string name, Action<Texture> OnComplete)
	{
		GetTexture(name, ICONS_PATH, OnComplete);
	}

    public void GetTexture(string name, string path, Action<Texture> OnComplete)
    {
        // The name is lower-cased before it is appended, so "Coin" under the icons path becomes
        // "Items/Generic/coin". The callback runs before this method returns.
        RuntimeCompletion<Texture, ResourceProviderErrorTypes> args = res.LoadResource<Texture>(path + name.ToLower(), ResourceLoadCacheType.Full);

		if (OnComplete != null)
		{
			OnComplete(args.Result);
		}
    }

    public Material GetMaterial(string id)
    {
        return LoadByPath<Material>(id);
    }

    public GameObject GetGUIMediatorPrefabByID(string prefabName, string subFolder = "")
    {
        return GetMediatorByType(prefabName, GUI_MEDIATOR_PATH, subFolder);
    }

    public Sprite GetSprite(string spritePath)
    {
        RuntimeCompletion<Sprite, ResourceProviderErrorTypes> args = res.LoadResource<Sprite>(spritePath, ResourceLoadCacheType.Full);
        return args.Result;
    }

    public GameObject GetCustomMediator(string name, string subFolder = "")
    {
        string path = VIEW_BASE_PATH;

        // With subFolder "UI" and name "Shop" the path is "Prefabs/UI/ShopMediator"; with the
        // default empty subFolder it is "Prefabs/ShopMediator".
        if (subFolder != string.Empty)
        {
            path += subFolder + "/";
        }

        return GetPrefabByPath<GameObject>(path + name + MEDIATOR_SUFFIX);
    }

    public GameObject GetAvatarMediatorPrefabByID(string prefabName, string subFolder = "")
    {
        return GetMediatorByType(prefabName, AVATARS_MEDIATOR_PATH, subFolder);
    }

    public GameObject GetPopUpMediatorPrefabByID(string prefabName, string subFolder = "")
    {
        return GetMediatorByType(prefabName, POPUP_MEDIATOR_PATH, subFolder);
    }

    public GameObject GetNotificationMediatorPrefabByID(string prefabName, string subFolder = "")
    {
        return GetMediatorByType(prefabName, NOTIFICATION_MEDIATOR_PATH, subFolder);
    }

    public GameObject GetCanvasMediatorPrefabByID(string prefabName)
    {
        return GetMediatorByType(prefabName, CANVAS_MEDIATOR_PATH, string.Empty);
    }

    public T GetPrefabByPath<T>(string prefabPath) where T : UnityEngine.Object
    {
        return LoadByPath<T>(prefabPath);
    }

    public Sprite GetSpriteFromCollection(string collectionPath, string spriteName)
    {
        // Loads every sprite under the path on each call and returns the first one whose name
        // matches exactly, or null if none matches or the collection is empty.
        Sprite[] spriteArray = Resources.LoadAll<Sprite>(collectionPath);

        foreach (Sprite sprite in spriteArray)
        {
            if (sprite.name == spriteName)
            {
                return sprite;
            }
        }

        return null;
    }

    public GameObject GetTableFrame(string frameName)
    {
        return GetPrefabByPath<GameObject>(TABLE_FRAME_PATH + frameName);
    }

    public GameObject GetTableCloth(string clothName)
    {
        return GetPrefabByPath<GameObject>(TABLE_CLOTH_PATH + clothName);
    }

    public GameObject GetCollectibleItem(string name)
    {
        return this.GetPrefabByPath<GameObject>(COLLECTIBLE_ITEMS_PATH + name);
    }

    public Sprite GetFlagSprite(string alpha3Code)
    {
        return GetSpriteFromCollection("GuiTextures/Textures/gui_allflagsatlas", "gui_allflagsatlas_" + alpha3Code);
    }

    public Sprite GetRankBadgeSprite(short rankID)
    {
        // Badge sprites are numbered from zero, so rank 1 maps to "GuiBadges0" and rank 5 to
        // "GuiBadges4".
        rankID--;

        Sprite sprite = GetSpriteFromCollection("GuiTextures/Textures/GuiBadges", "GuiBadges" + rankID);
        if (sprite)
        {
            return sprite;
        }

        // Falls back to the first badge when the computed name has no sprite, for example rank 0,
        // which becomes "GuiBadges-1".
        return GetSpriteFromCollection("GuiTextures/Textures/GuiBadges", "GuiBadges0");
    }

	public void GetSpriteFromUrl(string url, Action<Sprite> OnComplete)
	{
        // A null or empty url completes at once with a null sprite instead of starting a request.
        if (string.IsNullOrEmpty(url))
        {
            Logger.WriteWarning("AssetManager.GetSpriteFromUrl", "Null or empty url");
            if (OnComplete != null)
            {
                OnComplete((Sprite)null);
            }

            return;
        }

        res.LoadUrlResourceAsync<Sprite>(url, ResourceLoadCacheType.Cached, false, delegate(RuntimeCompletion<Sprite, ResourceProviderErrorTypes> args)
        {
            // Stays null on every error branch, so the callback receives either the loaded sprite
            // or null.
            Sprite result = null;

            if (args.HasRuntimeError == true)
            {
                Logger.WriteError("AssetManager.GetSpriteFromUrl", "Runtime error: " + args.RuntimeError);
            }
            else if (args.HasServiceError == true)
            {
                Logger.WriteError("AssetManager.GetSpriteFromUrl", "Service error: " + args.RuntimeError);
            }
            else if (args.HasResult == true)
            {
                if (args.Result == null)
                {
                    Logger.WriteWarning("AssetManager.GetSpriteFromUrl", "Null result.");
                }

                result = args.Result;
            }
            else
            {
                Logger.WriteError("AssetManager.GetSpriteFromUrl", "No error, but no result either.");
            }

            if (OnComplete != null)
            {
                OnComplete(result);
            }
        });
	}

	#region SFX

	public AudioClip GetSfxByName(string name)
	{
		// Loads from the "Sfx/" folder through Unity Resources directly, without the provider and
		// without the missing-asset log of LoadByPath.
		return (AudioClip)Resources.Load("Sfx/" + name);
	}

	#endregion

	#region Protected

    private GameObject GetMediatorByType(string prefabName, string path, string subFolder = "")
    {
        if (subFolder != string.Empty)
        {
            path += subFolder + "/";
        }

        // Mediator prefabs sit in a folder named after themselves: "Lobby" under the GUI path with
        // no subFolder resolves to "Prefabs/UI/GUIs/Lobby/LobbyMediator".
        string pathWithMediatorPrefix = prefabName + MEDIATOR_SUFFIX;

        return GetPrefabByPath<GameObject>(path + prefabName + "/" + pathWithMediatorPrefix);
    }
    #endregion

    #region Cue Texture Caching

    public void GetCueTexture(string cueKey, Action<Texture> OnComplete)
    {
        // Any exception thrown while queuing is logged and reported to the caller as a null
        // texture.
        try
        {
            string path = CUE_TEXTURES_PATH + cueKey;

            MakeTextureLoadRequest(path, OnComplete);
        }
        catch (Exception e)
        {
            Logger.WriteError(e, "AssetManager.GetCueTexture", "Error trying to load texture.");

            if (OnComplete != null)
            {
                OnComplete(null);
            }
        }
    }

    public long MakeTextureLoadRequest(string key, Action<Texture> OnComplete)
    {
        // An id is taken even when the texture is served from memory. Such ids are never queued,
        // so cancelling them has no effect.
        LoadRequest req = new LoadRequest(key, OnComplete);

        IResourceDetails res = ProviderContainer.GetResources().GetDetails(key);

        // A texture already in the memory cache is returned synchronously and skips the queue.
        if (res != null && res.FoundInCache == ResourcesCacheType.Memory)
        {
            if (OnComplete != null)
            {
                OnComplete(ProviderContainer.GetResources().LoadResource<Texture>(key, ResourceLoadCacheType.Full).Result);
            }
        }
        else
        {
            texturesToLoad.AddLast(req);

            // A count of 1 means the queue was empty, so no LoadTexture chain is running and one
            // must be started. Otherwise the running chain will reach this request.
            if (texturesToLoad.Count == 1)
            {
                SingletonMono<CoroutineManager>.Instance.RunCoroutine(LoadTexture());
            }
        }

        return req.Id;
    }

    public void CancelTextureLoadRequest(long requestId)
    {
        LinkedListNode<LoadRequest> node = texturesToLoad.First;

        while (node != null)
        {
            LinkedListNode<LoadRequest> current = node;
            node = node.Next;

            // Removes every node with this id and calls its callback with null. The request being
            // loaded has already had its callback and is left for LoadTexture to remove.
            if (current.Value.Id == requestId && current.Value.Id != loadingRequestId)
            {
                texturesToLoad.Remove(current);

                if (current.Value.OnComplete != null)
                {
                    current.Value.OnComplete(null);
                }
            }
        }
    }

    private IEnumerator LoadTexture()
    {
        // The head is read but not removed, so requests made during this frame see a non-empty
        // queue and do not start a second chain.
        LoadRequest top = texturesToLoad.First.Value;
        // Marks the head so CancelTextureLoadRequest leaves it in place until RemoveFirst below.
        loadingRequestId = top.Id;
        Texture tex = LoadByPath<Texture>(top.Key);
        if (top.OnComplete != null)
        {
            top.OnComplete(tex);
        }

        // Waits one frame after each load, spreading queued textures over frames.
        yield return null;

        // Removes the request just served, which is still the head because cancellation skips it.
        texturesToLoad.RemoveFirst();

        // Chains the next load as a new coroutine rather than looping inside this one.
        if (texturesToLoad.Count > 0)
        {
            SingletonMono<CoroutineManager>.Instance.RunCoroutine(LoadTexture());
        }
    }

    public void PreloadCriticalAssets()
    {
        // Queued with no callback, so the loaded textures are not handed to any caller here.
        MakeTextureLoadRequest("GuiTextures/Textures/GuiDefaultElements", null);
        MakeTextureLoadRequest("GuiTextures/Textures/GuiMessages", null);
    }

    #endregion
}
