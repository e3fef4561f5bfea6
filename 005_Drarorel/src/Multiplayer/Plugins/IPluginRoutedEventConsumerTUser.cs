/*
 * Companion to IPluginRoutedEventConsumer for handlers typed by the user model TUser, which must
 * derive from UserModel and have a parameterless constructor; the connected handler also learns
 * whether the session is new.
 */
namespace Drarorel.Multiplayer.Plugins {
	using System;
	using Drarorel.Data;
	using Drarorel.Multiplayer.Channels.Events;
	using Drarorel.Multiplayer.Channels.Results;
	using Drarorel.Multiplayer.Users;
	using Drarorel.Multiplayer.Users.Events;
	using Drarorel.Net;
	using Drarorel.Runtime.Services;
	
	public interface IPluginRoutedEventConsumerTUser<TUser> where TUser : UserModel, new() {
		void UserChangeInternal (DateTime dt, UserChangeEventData<TUser> eventData);
		void UserConnectedInternal (ConnectionStatus connectionStatus, CompletionArgs<ConnectResult<TUser>> args, ConnectionSetup connectionSetup, bool newSession);
	}
}
