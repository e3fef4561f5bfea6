/*
 * Contract of two parameterless void methods, Specify and Generalize.
 */
namespace Drarorel.Multiplayer.Games

{
	public interface ISpecifiable

	{

		void Specify();

		void Generalize();

	}

}
