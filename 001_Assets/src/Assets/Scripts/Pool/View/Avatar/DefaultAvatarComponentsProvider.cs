using System;
using System.Linq;
using UnityEngine;
using Drarorel.Multiplayer.Users;

namespace Assets.Scripts.Pool.View.Avatar
{
	/// <summary>
	/// Default avatar components provider implementation.
    /// This implementation load components from Unity resources. 
    /// In production mode will be used @see AvatarComponentsProvider implementation.
	/// </summary>
    class DefaultAvatarComponentsProvider : IAvatarComponentsProvider
	{
		private PoolAvatar model;
        private AvatarViewDef avatarDefs;

		/// <summary>
		/// Creates new default components provider instance.
		/// </summary>
		public DefaultAvatarComponentsProvider()
		{
            avatarDefs = Pool.Defs.AvatarViewDef;
        }

        /// <summary>
        /// Nothing is loaded here; the callback runs synchronously before this method returns, and
        /// lookups go to the definitions at call time.
        /// </summary>
        public void LoadComponents(AsyncCallback callback, PoolAvatar model)
		{
			this.model = model;
            callback(null);
		}

		/// <summary>
		/// True when the definitions hold the model's base and every shape it names, so it can be
		/// shown at once.
		/// </summary>
		public bool IsSyncLoadAvailable(PoolAvatar model)
		{
			if (model == null || avatarDefs.GetAvatarBaseById(model.BodyType) == null)
			{
				return false;
			}

			foreach (PoolAvatar.ShapeTypes type in Enum.GetValues(typeof(PoolAvatar.ShapeTypes)))
			{
				string shapeId = model.ShapeByType(type);
				if (!string.IsNullOrEmpty(shapeId) && avatarDefs.ShapeBy(shapeId) == null)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns main avatar model when all components will be loaded.
		/// </summary>
		/// <returns>Avatar GameObject.</returns>
		public GameObject GetAvatarBase()
		{
            // Reads model, so LoadComponents must run first or this throws on a null model.
            return avatarDefs.GetAvatarBaseById(model.BodyType);
		}

		/// <summary>
		/// Returns child avatar model by his type when all components will be loaded.
		/// </summary>
		/// <returns>Avatar child GameObject.</returns>
		public GameObject ShapeByType(PoolAvatar.ShapeTypes type)
		{
            // The model maps the shape type to an id, and the definitions resolve that id to a
            // prefab.
            return avatarDefs.ShapeBy(model.ShapeByType(type));
		}

		/// <summary>
		/// Returns Material for child avatar model by his type when all components will be loaded.
		/// </summary>
		/// <returns>Material.</returns>
		public Material MaterialByType(PoolAvatar.MaterialTypes type)
		{
            // Materials are resolved the same way, from the model's id for the type.
            return avatarDefs.MaterialById(model.MaterialByType(type));
		}
	}
}
