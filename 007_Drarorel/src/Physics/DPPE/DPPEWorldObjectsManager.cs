using System.Collections.Generic;
using Drarorel.DPPE.scene;
using Drarorel.Physics.Framework;
using GPhysics.Abs.Scene;

namespace Drarorel.Physics.DPPE
{
	/// <summary>
	/// Holds the scenes of a DPPE world by ID. IDs start at 1; a scene's simulation clone is kept
	/// under the negated ID.
	/// </summary>
	public class DPPEWorldObjectsManager : WorldObjectsManager
	{
		public DPPEWorldObjectsManager(IWorldSettings settings)
		{
			Initialize(settings);
		}

		protected override void Initialize(IWorldSettings settings)
		{
			this.capacity = settings.SceneCapacity;
			this.scenes = new Dictionary<int, IScene>();
			this.nextID = 1;
		}

		internal override IScene CreateScene(int actors, int triggers, int statics)
		{
			return new DPPEScene(actors, triggers, statics);
		}

		/// <summary>
		/// Returns the new scene's ID, or -1 when the world holds SceneCapacity scenes already.
		/// </summary>
		internal override int AddScene(IScene scene)
		{
			DPPEScene dppeScene = (DPPEScene)scene;
			lock (this.scenes)
			{
				if (this.scenes.Count >= this.capacity)
				{
					return -1;
				}
				int id = this.nextID++;
				dppeScene.ID = id;
				this.scenes[id] = dppeScene;
				if (dppeScene.SimulationClone != null)
				{
					dppeScene.SimulationClone.ID = -id;
					this.scenes[-id] = dppeScene.SimulationClone;
				}
				return id;
			}
		}

		internal override IScene GetScene(int sceneID)
		{
			lock (this.scenes)
			{
				IScene scene;
				return this.scenes.TryGetValue(sceneID, out scene) ? scene : null;
			}
		}

		internal override void RemoveScene(int sceneID)
		{
			lock (this.scenes)
			{
				this.scenes.Remove(sceneID);
				this.scenes.Remove(-sceneID);
			}
		}

		private Dictionary<int, IScene> scenes;

		private int capacity;

		private int nextID;
	}
}
