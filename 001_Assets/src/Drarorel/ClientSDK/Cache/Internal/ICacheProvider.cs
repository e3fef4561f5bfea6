using System;

namespace Drarorel.ClientSDK.Cache.Internal
{
	/// <summary>
	/// Провайдер используемый для абстрагирования кэша и загрузки данных.
	/// </summary>
	internal interface ICacheProvider
	{
		/// <summary>
		/// Загружает данные из указанного источника либо из кэша, если они уже были загружены ранее.
		/// </summary>
		/// <param name="url">Путь к источнику данных.</param>
		/// <param name="onDone">Обработчик вызываемый после загрузки.</param>
		void Load(string url, Action<byte[]> onDone);

		/// <summary>
		/// Удаляет данные связанные с указанным источником из кэша, если они были там помещены ранее.
		/// </summary>
		/// <param name="url">Путь к источнику данных.</param>
		void Remove(string url);

		/// <summary>
		/// Признак того, что данные из указанного источника были закэшированы.
		/// </summary>
		/// <param name="url">Путь к источнику данных.</param>
		bool IsCached(string url);

		/// <summary>
		/// Останавливает загрузку данных из указанного источника.
		/// </summary>
		/// <param name="url">Путь к источнику данных.</param>
		void Stop(string url);
	}
}
