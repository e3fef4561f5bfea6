/*
 * Receives application and game modification events with their event time, in the same shape as
 * the plugin consumer's matching handlers.
 */
namespace Drarorel.Multiplayer.Providers {
	using System;
	using Drarorel.Multiplayer.Channels.Events;
	using Drarorel.Multiplayer.Games.Events;

	public interface IApplicationChangeEventRoutedProvider {
		void OnApplicationModified(DateTime dt, ApplicationModifiedEventData eventData);
		void OnGameModified(DateTime dt, GameModifiedEventData eventData);
	}
}
