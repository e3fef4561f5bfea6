using Drarorel.DPPE.scene;
using Drarorel.Physics.Framework;

namespace Drarorel.DPPE
{
	/// <summary>
	/// Holds the physics settings the engine's scenes and solvers read. Creating a world sets them.
	/// </summary>
	public class DPPE
	{
		public static IPhysicsSettings PHYSICS = new DPPEPhysicsSettings();
	}
}
