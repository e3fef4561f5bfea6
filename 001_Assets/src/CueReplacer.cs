/*
 * Swaps a cue object for a prefab that matches the cue's damage, keeping the old object's name,
 * parent and local transform. It then applies the cue's texture once it loads and puts the whole
 * hierarchy on the layer for the requested render type.
 */
using Drarorel.Multiplayer.Games;
using System;
using UnityEngine;
using Drarorel.Multiplayer.Products;
using Assets.Scripts.Utils;
using Application = UnityEngine.Application;
using Object = UnityEngine.Object;
using Path = System.IO.Path;
using Logger = Drarorel.Diagnostics.Logger;
using Drarorel;
using Drarorel.Diagnostics;
using Drarorel.Net;

public class CueReplacer {

    private const int MAX_DAMAGE_LEVEL = 5;

    public enum CueRenderType {
        Ui,
        Match,
        Default
    }

    public static GameObject Replace(GameObject gameObject, Cue cue, CueRenderType renderType = CueRenderType.Default) {
        if (gameObject == null) {
            Logger.WriteError("CueReplacer.Replace", "Trying to replace null object.");
            return null;
        }
        // Damage is scaled to 0..5 and truncated, so 0.45 gives 2 and loads
        // Prefabs/Cues/PrefabCueBroken2.
        int damageLevel = (((int) (cue.GetDamageAmount() * MAX_DAMAGE_LEVEL)).Clamp(0, MAX_DAMAGE_LEVEL));
        GameObject cueGO = null;
        try {
            cueGO =
                (GameObject)
                Object.Instantiate(
                    Resources.Load("Prefabs/Cues/PrefabCueBroken" + damageLevel));
            ReplaceTransform(gameObject, cueGO);
            // The old object is destroyed only after the copy has taken its place.
            Object.Destroy(gameObject);

        } catch (Exception) {
            // If loading, instantiating or copying throws, the original object is kept and
            // returned.
            cueGO = gameObject;
        }

        if (cueGO != null) {
            // The texture arrives in a callback, possibly later, so the callback checks that the
            // object and the texture still exist before setting the material.
            Assets.Scripts.Pool.Pool.Assets.GetCueTexture(cue.Key, (texture) => {
                if (cueGO == null || texture == null) return;
                var rend = cueGO.GetComponent<MeshRenderer>();
                if (rend.material != null)
                    rend.material.mainTexture = texture;
            });
            switch (renderType) {
                case CueRenderType.Default:
                    SetLayerRecursively(cueGO, LayerMask.NameToLayer("Default"));
                    break;
                case CueRenderType.Ui:
                    SetLayerRecursively(cueGO, LayerMask.NameToLayer("UI"));
                    break;
                case CueRenderType.Match:
                    SetLayerRecursively(cueGO, LayerMask.NameToLayer("MatchCue"));
                    break;
            }
        }

        return cueGO;

    }

    private static void SetLayerRecursively(GameObject go, int layerNumber) {
        // Passing true to GetComponentsInChildren includes the root and any inactive children.
        foreach (var child in go.GetComponentsInChildren<Transform>(true)) {
            child.gameObject.layer = layerNumber;
        }
    }

    private static void ReplaceTransform(GameObject source, GameObject target) {
        target.name = source.name;
        target.transform.SetParent(source.transform.parent.transform);
        target.transform.localPosition = source.transform.localPosition;
        target.transform.localRotation = source.transform.localRotation;
        target.transform.localScale = source.transform.localScale;
    }


}
