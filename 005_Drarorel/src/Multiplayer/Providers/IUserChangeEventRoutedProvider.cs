/*
 * Lets a provider receive friend-list and user change events with their event time.
 */
namespace Drarorel.Multiplayer.Providers {
	using System;
	using Drarorel.Multiplayer.Users.Events;

	public interface IUserChangeEventRoutedProvider {
		void OnFriendsChanged(DateTime dt, FriendsChangedEventData eventData);
		void OnUserChanges (DateTime dt, UserChangesEventData eventData);
	}
}
