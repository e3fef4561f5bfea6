/*
 * Declares the asset lookups the game uses. These cover mediator prefabs by ID for GUI, avatar,
 * popup, notification and canvas layers, plus table frames, cloths and collectibles. They also
 * cover sprites by path, collection, country code or rank, sound effects, and typed prefabs by
 * path. Icon, texture, cue texture and URL sprite lookups return nothing and hand their result to
 * a callback instead.
 */
using System;
using UnityEngine;

/// <summary>
/// Loads the game's prefabs, sprites, textures and sounds.
/// </summary>
public interface IAssetManager
{
    void GetIconTexture(string name, Action<Texture> OnComplete);
    void GetTexture(string name, string path, Action<Texture> OnComplete);
    GameObject GetGUIMediatorPrefabByID(string prefabName, string subFolder = "");
    Sprite GetSprite(string spritePath);
    GameObject GetCustomMediator(string name, string subFolder = "");
    GameObject GetAvatarMediatorPrefabByID(string prefabName, string subFolder = "");
    GameObject GetPopUpMediatorPrefabByID(string prefabName, string subFolder = "");
    GameObject GetNotificationMediatorPrefabByID(string prefabName, string subFolder = "");
    GameObject GetCanvasMediatorPrefabByID(string prefabName);
    T GetPrefabByPath<T>(string prefabPath) where T : UnityEngine.Object;
    Sprite GetSpriteFromCollection(string collectionPath, string spriteName);
    GameObject GetTableFrame(string frameName);
    GameObject GetTableCloth(string clothName);
    GameObject GetCollectibleItem(string name);
    Sprite GetFlagSprite(string alpha3Code);
    Sprite GetRankBadgeSprite(short rankID);
    /// <summary>
    /// The callback is optional here, unlike the texture lookups, where it has no default.
    /// </summary>
    void GetSpriteFromUrl(string url, Action<Sprite> OnComplete = null);
    AudioClip GetSfxByName(string name);
    void GetCueTexture(string cueKey, Action<Texture> OnComplete);
    void PreloadCriticalAssets();
}
