/*
 * Keeps the avatar part catalogue set on a Unity component: body bases, shape prefabs and
 * materials. UpdateView groups those lists by part type into the public Shapes and Materials
 * dictionaries and builds name indexes, so ShapeBy and MaterialById find a part by its object name
 * and GetShapeTypeById finds the type a shape belongs to. The constructor runs UpdateView once.
 * The dictionaries keep the list objects present at that call, so UpdateView must run again if a
 * list field is replaced.
 */
using System;
using System.Collections.Generic;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Users;
using Drarorel.SDK.Utilities;
using UnityEngine;

namespace Assets.Scripts.Pool.View.Avatar
{
    public class AvatarViewDef : MonoBehaviour
    {
        [Header("BodyTypes")]
        public List<GameObject> BodyTypes = new List<GameObject>();

        [Header("Shapes")]
        public List<GameObject> UpperBody = new List<GameObject>();

        public List<GameObject> BottomBody = new List<GameObject>();
        public List<GameObject> Shoes = new List<GameObject>();
        public List<GameObject> Head = new List<GameObject>();
        public List<GameObject> Hair = new List<GameObject>();
        public List<GameObject> Mustache = new List<GameObject>();
        public List<GameObject> Nose = new List<GameObject>();
        public List<GameObject> Ear = new List<GameObject>();

        [Header("Materials")]
        public List<Material> Skins = new List<Material>();

        public List<Material> UpperBodyMat = new List<Material>();
        public List<Material> BottomBodyMat = new List<Material>();
        public List<Material> ShoesMat = new List<Material>();
        public List<Material> HairMat = new List<Material>();
        public List<Material> EyeBrows = new List<Material>();
        public List<Material> Eyes = new List<Material>();
        public List<Material> Mouth = new List<Material>();

        /// <summary>
        /// Maps material types to the child object names that AvatarView looks up under the
        /// instantiated head to give those face parts their materials.
        /// </summary>
        public static Dictionary<PoolAvatar.MaterialTypes, string> NonChangableShapesNames = new Dictionary<PoolAvatar.MaterialTypes, string>(){
            { PoolAvatar.MaterialTypes.EYEBROW, "TextureEyebrows"},
            { PoolAvatar.MaterialTypes.EYE, "TextureEyes"},
            { PoolAvatar.MaterialTypes.MOUTH, "TextureMouth"},
        };

        public Dictionary<PoolAvatar.MaterialTypes, List<Material>> Materials;
        public Dictionary<PoolAvatar.ShapeTypes, List<GameObject>> Shapes;

        /// <summary>
        /// Name-keyed indexes filled by UpdateView and never cleared, so names from an earlier call
        /// stay even if the lists have since dropped them.
        /// </summary>
        private Dictionary<string, GameObject> shapesById = new Dictionary<string, GameObject>();
        private Dictionary<string, Material> materialsById = new Dictionary<string, Material>();

        public AvatarViewDef(){
            UpdateView();
        }

        public GameObject ShapeBy(string shapeId){
            // Unlike MaterialById there is no empty check here: a null shapeId reaches
            // ContainsKey, which throws ArgumentNullException, and an unknown name gives null.
            if(shapesById.ContainsKey(shapeId)){
                return shapesById[shapeId];
            }
            return null;
        }

        public Material MaterialById(string id){

            if(String.IsNullOrEmpty(id)) return null;

            if(materialsById.ContainsKey(id)){
                return materialsById[id];
            }
            return null;
        }

        /// <summary>
        /// Searches every list in Shapes by object name. The same Ear list sits under EARLEFT and
        /// EARRIGHT, so an ear name returns whichever of those keys the enumeration reaches first.
        /// No match gives NONE.
        /// </summary>
        public PoolAvatar.ShapeTypes GetShapeTypeById(string id){
            
            foreach(var item in Shapes){
                foreach(var shape in item.Value){
                    if(shape.name == id){
                        return item.Key;
                    }
                }
            }

            return PoolAvatar.ShapeTypes.NONE;
        }

        public GameObject GetAvatarBaseById(string id){

            foreach(var baseType in BodyTypes){
                if(baseType.name == id){
                    return baseType;
                }
            }

            return null;
        }

        public void UpdateView(){

            this.Shapes = new Dictionary<PoolAvatar.ShapeTypes, List<GameObject>>();
            this.Shapes.Add(PoolAvatar.ShapeTypes.UPPERBODY, UpperBody);
            this.Shapes.Add(PoolAvatar.ShapeTypes.BOTTOMBODY, BottomBody);
            this.Shapes.Add(PoolAvatar.ShapeTypes.SHOES, Shoes);
            this.Shapes.Add(PoolAvatar.ShapeTypes.HEAD, Head);
            this.Shapes.Add(PoolAvatar.ShapeTypes.HAIR, Hair);
            this.Shapes.Add(PoolAvatar.ShapeTypes.MUSTACHE, Mustache);
            this.Shapes.Add(PoolAvatar.ShapeTypes.NOSE, Nose);
            this.Shapes.Add(PoolAvatar.ShapeTypes.EARLEFT, Ear);
            this.Shapes.Add(PoolAvatar.ShapeTypes.EARRIGHT, Ear);

            foreach(var nameValuePair in this.Shapes) {
                foreach(var shape in nameValuePair.Value) {
                    // Indexer assignment lets a later shape with the same name replace an earlier
                    // one; the shared Ear list is walked twice but maps each name to the same
                    // object.
                    this.shapesById[shape.name] = shape;
                }
            }

            this.Materials = new Dictionary<PoolAvatar.MaterialTypes, List<Material>>();
            this.Materials.Add(PoolAvatar.MaterialTypes.Skin, Skins);

            // UpperBodyMat and BottomBodyMat go through CollectionHelpers.UniqueConcat with Skins
            // before they are registered, so anything that call adds is indexed too.
            CollectionHelpers.UniqueConcat(UpperBodyMat, Skins);
            CollectionHelpers.UniqueConcat(BottomBodyMat, Skins);

            this.Materials.Add(PoolAvatar.MaterialTypes.Upperbody, UpperBodyMat);
            this.Materials.Add(PoolAvatar.MaterialTypes.Bottombody, BottomBodyMat);
            // Nose and both ears reuse Skins, and mustache reuses HairMat, so those parts draw on
            // the same material choices.
            this.Materials.Add(PoolAvatar.MaterialTypes.Nose, Skins);
            this.Materials.Add(PoolAvatar.MaterialTypes.Earleft, Skins);
            this.Materials.Add(PoolAvatar.MaterialTypes.Earright, Skins);
            this.Materials.Add(PoolAvatar.MaterialTypes.Shoes, ShoesMat);
            this.Materials.Add(PoolAvatar.MaterialTypes.Hair, HairMat);
            this.Materials.Add(PoolAvatar.MaterialTypes.Mustache, HairMat);
            this.Materials.Add(PoolAvatar.MaterialTypes.EYEBROW, this.EyeBrows);
            this.Materials.Add(PoolAvatar.MaterialTypes.EYE, this.Eyes);
            this.Materials.Add(PoolAvatar.MaterialTypes.MOUTH, this.Mouth);

            foreach(var nameValuePair in this.Materials){
                foreach(var material in nameValuePair.Value){
                    // Keeps the first material met under each name, since Skins and HairMat appear
                    // under several types and a plain Add would throw on repeated names.
                    if(!this.materialsById.ContainsKey(material.name)){
                        this.materialsById.Add(material.name, material);
                    }
                }
            }   
        }
    }
}
