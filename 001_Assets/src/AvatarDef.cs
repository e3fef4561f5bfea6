/*
 * Groups the avatar shape objects and materials assigned in the Inspector lists by PoolAvatar
 * shape and material type, and indexes each one by its object name. UpdateView builds the Shapes
 * and Materials maps and fills the name indexes. ShapeBy, MaterialById and GetShapeTypeBy read
 * from those maps and indexes.
 */
using System.Collections.Generic;
using Drarorel.ClientSDK.Core;
using Drarorel.Collections;
using Drarorel.SDK.Utilities;
using Drarorel.Multiplayer.Users;
using UnityEngine;

public class AvatarDef : MonoBehaviour
{
    public int ReservedAvatars = 6;

    /// <summary>
    /// Keyed by GameObject.name and filled with Dictionary.Add, which is never preceded by a clear.
    /// A shape name that repeats across the lists, or is already present from an earlier
    /// UpdateView, throws ArgumentException.
    /// </summary>
    private Dictionary<string, GameObject> _shapesById = new Dictionary<string, GameObject>();
    /// <summary>
    /// Keyed by Material.name, with repeated names skipped, so the first material met while walking
    /// Materials is kept.
    /// </summary>
    private Dictionary<string, Material> _materialsById = new Dictionary<string, Material>();

    public Dictionary<PoolAvatar.MaterialTypes, List<Material>> Materials;
    public Dictionary<PoolAvatar.ShapeTypes, List<GameObject>> Shapes;

    [Header("BodyTypes")]
    public List<GameObject> BodyTypes = new List<GameObject>();

    #region Shapes
    [Header("Shapes")]
    public List<GameObject> UpperBody = new List<GameObject>();
    public List<GameObject> BottomBody = new List<GameObject>();
    public List<GameObject> Shoes = new List<GameObject>();
    public List<GameObject> Head = new List<GameObject>();
    public List<GameObject> Hair = new List<GameObject>();
    public List<GameObject> Mustache = new List<GameObject>();
    public List<GameObject> Nose = new List<GameObject>();
    public List<GameObject> Ear = new List<GameObject>();
    #endregion

    #region Materials
    [Header("Materials")]
    public List<Material> Skins = new List<Material>();
    public List<Material> UpperBodyMat = new List<Material>();
    public List<Material> BottomBodyMat = new List<Material>();
    public List<Material> ShoesMat = new List<Material>();
    public List<Material> HairMat = new List<Material>();
    public List<Material> EyeBrows = new List<Material>();
    public List<Material> Eyes = new List<Material>();
    public List<Material> Mouth = new List<Material>();
    #endregion


    public Collection<PoolAvatar> Presets { get; set; }

    /// <summary>
    /// Static and shared by every AvatarDef: maps the eyebrow, eye and mouth material types to
    /// fixed names.
    /// </summary>
    public static Dictionary<PoolAvatar.MaterialTypes, string> NonChangableShapesNames = new Dictionary<PoolAvatar.MaterialTypes, string>()
    {
        {PoolAvatar.MaterialTypes.EyeBrows, "TextureEyebrows"},
        {PoolAvatar.MaterialTypes.Eye, "TextureEyes"},
        {PoolAvatar.MaterialTypes.Mouth, "TextureMouth"}
    };


    public AvatarDef()
    {
        UpdateView();
    }
    public GameObject ShapeBy(string shapeId)
    {
        // Returns null for an unknown id; a null id makes ContainsKey throw ArgumentNullException.
        if (_shapesById.ContainsKey(shapeId))
            return _shapesById[shapeId];

        return null;
    }

    public Material MaterialById(string id)
    {
        if (_materialsById.ContainsKey(id))
            return _materialsById[id];

        return null;
    }

    /// <summary>
    /// Scans each shape list for an object whose name equals id and returns that list's type key.
    /// On no match it returns ShapeTypes.TextureEyebrows, so a caller cannot tell a miss from that
    /// type.
    /// </summary>
    public PoolAvatar.ShapeTypes GetShapeTypeBy(string id)
    {
        foreach (var shape in Shapes)
        {
            foreach (var s in shape.Value)
            {
                if (s.name == id)
                {
                    return shape.Key;
                }
            }
        }

        return PoolAvatar.ShapeTypes.TextureEyebrows;
    }

    public void UpdateView()
    {
        Shapes = new Dictionary<PoolAvatar.ShapeTypes, List<GameObject>>();
        Shapes.Add(PoolAvatar.ShapeTypes.UpperClothes, UpperBody);
        Shapes.Add(PoolAvatar.ShapeTypes.BottomClothes, BottomBody);
        Shapes.Add(PoolAvatar.ShapeTypes.UsualShoes, Shoes);
        Shapes.Add(PoolAvatar.ShapeTypes.Head, Head);
        Shapes.Add(PoolAvatar.ShapeTypes.Haricut, Hair);
        Shapes.Add(PoolAvatar.ShapeTypes.Mustache, Mustache);
        Shapes.Add(PoolAvatar.ShapeTypes.Nose, Nose);
        Shapes.Add(PoolAvatar.ShapeTypes.Ear, Ear);

        foreach (var s in Shapes)
        {
            foreach (var shape in s.Value)
            {
                _shapesById.Add(shape.name, shape);
            }
        }



        Materials = new Dictionary<PoolAvatar.MaterialTypes, List<Material>>();
        // Skins is registered under Face, Ear and Neck, and HairMat under Haricut and Mustache, so
        // each of these types shares one list object.
        Materials.Add(PoolAvatar.MaterialTypes.Face, Skins);
        // UniqueConcat runs on the body lists before they are registered and indexed, so its
        // effect on them is in place when the name index is built.
        UpperBodyMat.UniqueConcat(Skins);
        BottomBodyMat.UniqueConcat(Skins);
        Materials.Add(PoolAvatar.MaterialTypes.UpperBody, UpperBodyMat);
        Materials.Add(PoolAvatar.MaterialTypes.BottomBody, BottomBodyMat);
        Materials.Add(PoolAvatar.MaterialTypes.Ear, Skins);
        Materials.Add(PoolAvatar.MaterialTypes.Neck, Skins);
        Materials.Add(PoolAvatar.MaterialTypes.Shoes, ShoesMat);
        Materials.Add(PoolAvatar.MaterialTypes.Haricut, HairMat);
        Materials.Add(PoolAvatar.MaterialTypes.Mustache, HairMat);
        Materials.Add(PoolAvatar.MaterialTypes.EyeBrows, EyeBrows);
        Materials.Add(PoolAvatar.MaterialTypes.Eye, Eyes);
        Materials.Add(PoolAvatar.MaterialTypes.Mouth, Mouth);

        foreach (var m in Materials)
        {
            foreach (var mat in m.Value)
            {
                // The check is needed because Skins and HairMat are walked more than once in this
                // loop, and Add alone would throw on the second pass.
                if (!_materialsById.ContainsKey(mat.name))
                    _materialsById.Add(mat.name, mat);
            }
        }
    }
}
