namespace Drarorel.Physics.Framework
{
	/// <summary>
	/// How many scenes a world holds and how many actors, pocket triggers and cushion walls each
	/// scene has.
	/// </summary>
	public interface IWorldSettings
	{
		int SceneCapacity { get; }

		int Actors { get; }

		int Triggers { get; }

		int Statics { get; }
	}
}
