using Drarorel.Diagnostics;

namespace Assets.Scripts.Common.View.Mediators
{
	/// <summary>
	/// Empty subclass that adds no members to MonoBehaviorDrarorel.
	/// </summary>
	public class View : MonoBehaviorDrarorel
	{
	
	}

}
