/*
 * Abstract scene store that World calls into. Subclasses decide how scenes are created, numbered,
 * kept and removed, and they are initialised from IWorldSettings.
 */
using GPhysics.Abs.Scene;

namespace Drarorel.Physics.Framework
{
	public abstract class WorldObjectsManager
	{
		protected abstract void Initialize(IWorldSettings settings);

		internal abstract IScene CreateScene(int actors, int triggers, int statics);

		internal abstract int AddScene(IScene scene);

		internal abstract IScene GetScene(int sceneID);

		internal abstract void RemoveScene(int sceneID);
	}
}
