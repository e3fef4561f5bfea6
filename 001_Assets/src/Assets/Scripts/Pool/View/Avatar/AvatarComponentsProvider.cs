using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Users;
using Drarorel.SDK;
using Drarorel.SDK.Providers;
using Drarorel.Multiplayer.Providers.Models;

namespace Assets.Scripts.Pool.View.Avatar
{
    /// <summary>
    /// Implementation of components loader and provider. This class load components from asssets.
    /// Most part of this class are ported from old legacy code, presented at MultiplayerPool.Unity500.
    /// </summary>
    class AvatarComponentsProvider : IAvatarComponentsProvider
    {
        private const string DIR_ROOT = "Prefabs/Avatars/";
        private const string DIR_MATERIALS = "Prefabs/Avatars/Materials/";
        private static Dictionary<PoolAvatar.MaterialTypes, string> materialFolders;

		private GameObject AvatarBase;

        public Dictionary<PoolAvatar.ShapeTypes, GameObject> Shapes;

        public Dictionary<PoolAvatar.MaterialTypes, Material> Materials;

        private bool allComponentsLoaded;

		private PoolAvatar model;
		private AsyncCallback callback;

		/// <summary>
		/// This provider always loads asynchronously.
		/// </summary>
		public bool IsSyncLoadAvailable(PoolAvatar model)
		{
			return false;
		}

		/// <summary>
		/// Starts loading the model's base, shapes and materials from the assets; the callback
		/// runs once the last of them has arrived.
		/// </summary>
		public void LoadComponents(AsyncCallback callback, PoolAvatar model)
		{
			this.callback = callback;
			this.model = model;
			this.allComponentsLoaded = false;
			this.AvatarBase = null;
			this.Shapes = new Dictionary<PoolAvatar.ShapeTypes, GameObject>();
			this.Materials = new Dictionary<PoolAvatar.MaterialTypes, Material>();

			PoolAvatar.ShapeTypes[] shapeTypes = (PoolAvatar.ShapeTypes[])Enum.GetValues(typeof(PoolAvatar.ShapeTypes));
			PoolAvatar.MaterialTypes[] materialTypes = (PoolAvatar.MaterialTypes[])Enum.GetValues(typeof(PoolAvatar.MaterialTypes));

			// Every entry is added empty before any load starts, so the check waits for all of them.
			foreach (PoolAvatar.ShapeTypes shapeType in shapeTypes)
			{
				Shapes[shapeType] = null;
			}
			foreach (PoolAvatar.MaterialTypes materialType in materialTypes)
			{
				Materials[materialType] = null;
			}

			PreloadAvatarBase();
			foreach (PoolAvatar.ShapeTypes shapeType in shapeTypes)
			{
				PreloadShape(shapeType);
			}
			foreach (PoolAvatar.MaterialTypes materialType in materialTypes)
			{
				// The ear material comes with the head material.
				if (materialType != PoolAvatar.MaterialTypes.texear)
				{
					PreloadMaterial(materialType);
				}
			}
		}

		/// <summary>
		/// Returns main avatar model when all components will be loaded.
		/// </summary>
		/// <returns>Avatar GameObject.</returns>
		public GameObject GetAvatarBase()
		{
			return AvatarBase;
		}

		/// <summary>
		/// Returns child avatar model by his type when all components will be loaded.
		/// </summary>
		/// <returns>Avatar child GameObject.</returns>
		public GameObject ShapeByType(PoolAvatar.ShapeTypes type)
		{
			// Returns null until the shape has loaded or when its load failed.
			if (Shapes.ContainsKey(type))
			{
				return Shapes[type];
			}
			
			return null;
		}

		/// <summary>
		/// Returns Material for child avatar model by his type when all components will be loaded.
		/// </summary>
		/// <returns>Material.</returns>
		public Material MaterialByType(PoolAvatar.MaterialTypes type)
		{
			if (Materials.ContainsKey(type))
			{
				return Materials[type];
			}
			
			return null;
		}

		/// <summary>
		/// Load avatar main model from asssets.
		/// </summary>
        private void PreloadAvatarBase()
        {
			// The body prefab path is built from the model's body type alone, without DIR_ROOT.
			string filename = "Prefabs/Avatars/AvatarBase/" + model.BodyType;

            ProviderContainer.GetResources().LoadResourceAsync<GameObject>(
                filename, 
                ResourceLoadCacheType.Temporary, 
                delegate (Drarorel.Runtime.RuntimeCompletion<GameObject, ResourceProviderErrorTypes> args)
                {
					// Every branch, success or failure, ends with CheckAllComponentsLoaded, so a
					// failed load never fires the callback but does not stop the check either.
					if (args != null && args.HasResult)
                    {
                        AvatarBase = args.Result;
                    }
					else if (args.HasRuntimeError)
					{
						Logger.WriteError("AvatarComponentsProvider.PreloadAvatarBase", "AvatarBase not found, RuntimeError: " + args.RuntimeError + " filename: " + filename);
					}
					else if (args.HasServiceError)
					{
						Logger.WriteError("AvatarComponentsProvider.PreloadAvatarBase", "AvatarBase not found, ServiceError" + args.ServiceError + " filename: " + filename);
					}
					else
					{
						Logger.WriteError("AvatarComponentsProvider.PreloadAvatarBase", "AvatarBase not found, filename: " + filename);
					}

                    CheckAllComponentsLoaded();
                }
            );
        }

		/// <summary>
		/// Load avatar child shape model from asssets.
		/// </summary>
        private void PreloadShape(PoolAvatar.ShapeTypes shapeType)
        {
            string shapeFolder = shapeType.ToString();
            // Left and right ears share one "ear" folder.
            if (shapeType == PoolAvatar.ShapeTypes.lear || shapeType == PoolAvatar.ShapeTypes.rear)
            {
                shapeFolder = "ear";
            }

            string filename = DIR_ROOT + shapeFolder + "/" + model.ShapeByType(shapeType);

            ProviderContainer.GetResources().LoadResourceAsync<GameObject>(
                filename, 
                ResourceLoadCacheType.Temporary,
                delegate (Drarorel.Runtime.RuntimeCompletion<GameObject, ResourceProviderErrorTypes> args)
                {
                    if (args != null && args.HasResult)
                    {
                        Shapes[shapeType] = args.Result;
                        // A loaded left ear is also stored as the right ear; a right ear load
                        // fills only its own entry.
                        if (shapeType == PoolAvatar.ShapeTypes.lear)
                        {
                            Shapes[PoolAvatar.ShapeTypes.rear] = args.Result;
                        }
                    }
					else if (args.HasRuntimeError)
					{
						Logger.WriteError("AvatarComponentsProvider.PreloadShape", "Shape not found, RuntimeError: " + args.RuntimeError + " filename: " + filename);
					}
					else if (args.HasServiceError)
					{
						Logger.WriteError("AvatarComponentsProvider.PreloadShape", "Shape not found, ServiceError" + args.ServiceError + " filename: " + filename);
					}
					else
					{
						Logger.WriteError("AvatarComponentsProvider.PreloadShape", "Shape not found, filename: " + filename);
					}

                    CheckAllComponentsLoaded();
                }
            );
        }

		/// <summary>
		/// Load avatar child shape model material from asssets.
		/// </summary>
		private void PreloadMaterial(PoolAvatar.MaterialTypes materialType)
		{
			// For texborder the folder is null, so the path concatenates to
			// "Prefabs/Avatars/Materials//" plus the material name.
			string materialName = MaterialFolderByType(materialType);
			string materialFolder = materialName + "/" + model.MaterialByType(materialType);
			string filename = DIR_MATERIALS + materialFolder;

			ProviderContainer.GetResources().LoadResourceAsync<Material>(
				filename,
				ResourceLoadCacheType.Temporary,
				delegate (Drarorel.Runtime.RuntimeCompletion<Material, ResourceProviderErrorTypes> args)
				{
					if (args != null && args.HasResult)
					{
						Materials[materialType] = args.Result;

						// ear materials equal as head materials we should load them to the one material pack
						if(materialType == PoolAvatar.MaterialTypes.texhead)
						{
							Materials[PoolAvatar.MaterialTypes.texear] = args.Result;
						}
					}
					else if (args.HasRuntimeError)
					{
						Logger.WriteError("AvatarComponentsProvider.PreloadMaterial", "Material not found RuntimeError: " + args.RuntimeError + " filename: " + filename);
					}
					else if (args.HasServiceError)
					{
						Logger.WriteError("AvatarComponentsProvider.PreloadMaterial", "Material not found ServiceError" + args.ServiceError + " filename: " + filename);
					}
					else
					{
						Logger.WriteError("AvatarComponentsProvider.PreloadMaterial", "Material not found filename: " + filename);
					}
					
					CheckAllComponentsLoaded();
				}
			);
		}

		/// <summary>
		/// Check if all components was loaded and call loading callback.
		/// </summary>
        private void CheckAllComponentsLoaded()
        {
            // Once set, the flag makes later completions return early, so the callback runs at
            // most once per instance.
            if (allComponentsLoaded)
                return;

            // Completion means no shape or material entry is still null and the base is loaded;
            // only keys already present in Shapes and Materials are counted, so entries must be
            // added as null before loading starts.
            allComponentsLoaded = Shapes.Where(s => s.Value == null).Count() + Materials.Where(s => s.Value == null).Count() == 0 && AvatarBase != null;

            if (allComponentsLoaded)
                callback(null);
        }

		/// <summary>
		/// Returns folder path for material if type.
		/// this code was ported from legacy MPoolAvatar class
		///	styleToMaterial in folder function.
		///	</summary> 
		/// <param name="type">Shape material type.</param>
		/// <returns>Folder.</returns> 
		private static string MaterialFolderByType(PoolAvatar.MaterialTypes type)
		{
			if (type == PoolAvatar.MaterialTypes.texborder) return null;

			// The shared map is filled lazily on first use; it is static, so all instances see the
			// same table.
			if (materialFolders == null)
			{
				materialFolders = new Dictionary<PoolAvatar.MaterialTypes, string>();
				materialFolders.Add(PoolAvatar.MaterialTypes.texbody, "TopBody");
				materialFolders.Add(PoolAvatar.MaterialTypes.texleftbody, "TopBody");
				materialFolders.Add(PoolAvatar.MaterialTypes.texrightbody, "TopBody");

				materialFolders.Add(PoolAvatar.MaterialTypes.texhead, "Skins");
				materialFolders.Add(PoolAvatar.MaterialTypes.texlefthand, "Skins");
				materialFolders.Add(PoolAvatar.MaterialTypes.texrighthand, "Skins");

				materialFolders.Add(PoolAvatar.MaterialTypes.texeyes, "Eyes");
				materialFolders.Add(PoolAvatar.MaterialTypes.texhair, "Hair");
				materialFolders.Add(PoolAvatar.MaterialTypes.texsign, "Skins");
			}

			if (materialFolders.ContainsKey(type))
			{
				return materialFolders[type];
			}

			// Types not in the map use their own enum name as the folder.
			return type.ToString();
		}
    }
}
