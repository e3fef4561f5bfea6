/*
 * Storage service that loads and saves binary values by section and key.
 */
namespace Drarorel.Multiplayer.Storages.Services {
	using Drarorel.Collections;
	using Drarorel.Runtime.Services;
	
	public interface IStorageService : IService	{
		Binary Load(string section, string key);
		void Save(string section, string key, Binary value);
	}
}
