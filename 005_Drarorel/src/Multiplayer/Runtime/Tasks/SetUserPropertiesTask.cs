/*
 * Pushes a table of user properties to the server through the user service as a retryable,
 * serializable task. OnPerform proceeds only when the session has started and the user is
 * connected; otherwise it picks a retry delay from the application status. The finally block
 * always calls Resolve with DateTime.MinValue for a zero delay, or with UTC now plus the delay.
 * The properties travel with the task through Serialize and Deserialize.
 */
using System;
using Drarorel;
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Core;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Users;
using Drarorel.Multiplayer.Users.Services;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Runtime.Tasks;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Multiplayer.Runtime.Tasks
{
	public class SetUserPropertiesTask : AsyncServiceTask
	{
		private CustomTable props;

		public SetUserPropertiesTask(CustomTable props)
			: base(DateTime.MinValue)
		{
			this.props = props;
		}

		/// <summary>
		/// Returns 2 as the execution limit given to the base task.
		/// </summary>
		protected  override int MaxExecutions
		{
			get
			{
				return 2;
			}
		}

		protected override void OnPerform()
		{
			TimeSpan retryIn = TimeSpan.Zero;

			try
			{
				// A null or empty table ends the run with a zero retry and no service call.
				if (CustomTable.IsNullOrEmpty(this.props))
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
						using (var userService = ServiceProvider.Get<IUserService>(null))
						{
							// No need to encrypt
							userService.SetExecutionMode(true);
							// An error asks for a retry in twenty seconds; success leaves the
							// delay at zero.
							userService.SetProperties(this.props, delegate(CompletionArgs<NullObject> args){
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
				Logger.WriteError(ex, "SetUserPropertiesTask.OnPerform");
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

			builder.Write("type", "setUserProperties");
			builder.Write("props", this.props);
		}

		public override void Deserialize(Parser parser)
		{
			base.Deserialize(parser);

			parser.ReadString("type");
			// Reads the table back under the same "props" key that Serialize writes.
			this.props = parser.ReadTable("props");
		}
		#endregion
	}
}
