/*
 * Sends a push notification token to the server through the channel service as a retryable,
 * serializable task. OnPerform gates on application status and sets retryIn from the outcome. The
 * finally block always passes Resolve either DateTime.MinValue or UTC now plus retryIn. Serialize
 * and Deserialize carry the action and token alongside the base state.
 */
using System;
using Drarorel;
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Core;
using Drarorel.Data.Persisted;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Channels.Services;
using Drarorel.Multiplayer.Users;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Runtime.Tasks;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Multiplayer.Runtime.Tasks
{
	class SetNotificationTokenTask : AsyncServiceTask
	{
		internal enum NotificationTokenAction
		{
			Set,		// Token received, set it on the server
			Invalidate,	// Token invalidated, remove it from the server
		}

		NotificationTokenAction action;
		string token;

		public SetNotificationTokenTask(NotificationTokenAction action, string token)
			: base(DateTime.MinValue)
		{
			this.action = action;
			this.token = token;
		}

		/// <summary>
		/// Returns 5 as the execution limit given to the base task, compared with 2 for the
		/// user-properties task.
		/// </summary>
		protected  override int MaxExecutions
		{
			get
			{
				return 5;
			}
		}

		protected override void OnPerform()
		{
			TimeSpan retryIn = TimeSpan.Zero;

			try
			{
				// Invalidate returns before any service call, so only Set ever reaches the server.
				// An empty token likewise ends the run with a zero retry.
				if (token.IsNullOrEmpty() || action == NotificationTokenAction.Invalidate)
				{
					return;
				}

				if (ApplicationFrameworkCore.applicationStatus == ApplicationStatus.StartSessionCompleted)
				{
					// Session is done. 
					UserModel user = ContextContainer.GetGameContext<IGameContextMultiplayer>().GetUser<UserModel>();

					if (user != null && user.IsConnected)
					{
						// Session made, and the user is connected
						using (var channelService = ServiceProvider.Get<IChannelService>(null))
						{
							// No need to encrypt
							channelService.SetExecutionMode(true);
							// The token is registered under PreferencesBase.GuestID and the user's
							// current platform type. A failed call asks for a retry in twenty
							// seconds.
							channelService.SetNotificationToken(PreferencesBase.GuestID, user.CurrentPlatform.Type, this.token,
								args => {
								if (args.HasError)
								{
									retryIn = DateTimeUtil.TS_SECONDS_20;
								}
								else
								{
									retryIn = TimeSpan.Zero;
								}
							});
						}
					}
				}
				else if (ApplicationFrameworkCore.applicationStatus == ApplicationStatus.Terminating)
				{
					retryIn = TimeSpan.Zero;
				}
				else if (ApplicationFrameworkCore.applicationStatus == ApplicationStatus.Launching || ApplicationFrameworkCore.applicationStatus == ApplicationStatus.Background)
				{
					retryIn = DateTimeUtil.TS_MINUTES_01;
				}
				else
				{
					// This might be a temporary status or something unexpected
					retryIn = DateTimeUtil.TS_SECONDS_10;
				}
			}
			catch (Exception ex)
			{
				// This method should never crash
				Logger.WriteError(ex, "SetNotificationTokenTask.OnPerform");
			}
			finally
			{
				// This will execute always, no matter if an exception was thrown
				Resolve((retryIn.Equals(TimeSpan.Zero)) ? DateTime.MinValue : DateTime.UtcNow.Add(retryIn));
			}
		}

		#region ISerializable Implementation

		public override void Serialize(Builder builder)
		{
			base.Serialize(builder);

			// The type tag is written before the fields, and Deserialize reads the same keys in
			// the same order.
			builder.Write("type", "setNotificationToken");
			builder.Write("action", action);
			builder.Write("token", this.token);
		}

		public override void Deserialize(Parser parser)
		{
			base.Deserialize(parser);

			// The type tag is read and discarded.
			parser.ReadString("type");
			this.action = (NotificationTokenAction)parser.ReadEnum(typeof(NotificationTokenAction), "action");
			this.token = parser.ReadString("token", false);
		}
		#endregion
	}
}
