/*
 * Reports which push notification the user opened to launch or resume the app, as a retrying
 * background task. Each run checks the application status. While the app is opening, open,
 * resuming or resumed, it takes the notification provider's last opened message, clears it, turns
 * it into a custom log event and writes it. Otherwise it picks a wait that depends on the status.
 * The chosen wait is passed to the base class's Resolve, and a zero wait means the task is not
 * scheduled again.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Providers.Models;
using Drarorel.Runtime;
using Drarorel.Runtime.Providers;
using Drarorel.Runtime.Tasks;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Utilities;
using Drarorel.Context;

namespace Drarorel.Core.Runtime.Tasks
{
	internal class ReportOpenedPushNotificationTask : AsyncServiceTask
	{
		/// <summary>
		/// Counts runs that found no notification provider; after three such runs the wait becomes
		/// zero and the task stops rescheduling itself.
		/// </summary>
		private int noProviderCtr;
		/// <summary>
		/// Counts runs where the provider had no opened message, with the same limit of three as
		/// the provider counter.
		/// </summary>
		private int noMsgCtr;
		
		public ReportOpenedPushNotificationTask(DateTime nextExecutionTime) : base(nextExecutionTime) {}
		
		protected override int MaxExecutions {
			// Raises the base limit of three runs, so this task can be rescheduled until its tenth
			// run.
			get { return 10; }
		}
		
		protected override void OnPerform() {
			TimeSpan wait = TimeSpan.Zero;
			
			try {
				if (ApplicationFrameworkCore.applicationStatus == ApplicationStatus.Opened ||
				    ApplicationFrameworkCore.applicationStatus == ApplicationStatus.Opening ||
				    ApplicationFrameworkCore.applicationStatus == ApplicationStatus.Resumed ||
				    ApplicationFrameworkCore.applicationStatus == ApplicationStatus.Resuming)
				{
					var locator = ContainerProvider.Get<IProviderInstanceLocator>(false);
					INotificationProvider pushProvider;
					
					// The provider is assigned inside the condition, so the else branch only runs
					// with a non-null provider.
					if (locator == null || (pushProvider = locator.TryGet<INotificationProvider>()) == null)
					{
						// The post-increment compares the old value, so counter values 0, 1 and 2
						// give a five-second retry and the fourth miss gives zero, which ends the
						// task.
						wait = noProviderCtr++ < 3 ? DateTimeUtil.TS_SECONDS_05 : TimeSpan.Zero;
					}
					else
					{
						string lastOpenedMessage = pushProvider.LastOpenedMessage;
						
						if (StringUtil.IsNullOrEmpty(lastOpenedMessage))
						{
							wait = noMsgCtr++ < 3 ? DateTimeUtil.TS_SECONDS_02 : TimeSpan.Zero;
						}
						else
						{
							// Clearing the message before parsing means a message is reported at
							// most once, even if parsing fails.
							pushProvider.LastOpenedMessage = null;
							
							CustomLogEventData logEvent = Parse(lastOpenedMessage);
							
							// Parse returns null only for an empty message or when parsing throws,
							// so nothing is logged in those cases.
							if (logEvent != null) Logger.WriteEvent(0, "user-detail", "sdk", logEvent);
						}
					}
				}
				else if (ApplicationFrameworkCore.applicationStatus == ApplicationStatus.Quitting)
				{
					// Quitting keeps the zero wait, so the task is dropped instead of rescheduled.
					wait = TimeSpan.Zero;
				}
				else if (ApplicationFrameworkCore.applicationStatus == ApplicationStatus.Suspended ||
				         ApplicationFrameworkCore.applicationStatus == ApplicationStatus.Suspending)
				{
					wait = DateTimeUtil.TS_MINUTES_01;
				}
				else
				{
					wait = DateTimeUtil.TS_SECONDS_10;
				}
			}
			catch(Exception exception)
			{
				Logger.WriteError(exception, "SetNotificationTokenTask.OnPerform");
			}
			finally
			{
				// Runs even after an exception, keeping the wait chosen so far; a zero wait maps
				// to DateTime.MinValue, which Resolve treats as "do not reschedule".
				Resolve(wait.Equals(TimeSpan.Zero) ? DateTime.MinValue : DateTime.UtcNow.Add(wait));
			}
		}
		
		public override void Serialize(Builder builder)
		{
			base.Serialize(builder);
			
			builder.Write("type", "reportOpenedPushNotificationTask");
		}
		
		public override void Deserialize(Parser parser)
		{
			base.Deserialize(parser);
			
			// The type tag is read and discarded; it only has to match what Serialize writes.
			parser.ReadString("type", false);
		}
		
		/// <summary>
		/// Accepts a table holding either a "value" table with a "payload" entry or a top-level
		/// "payload" entry. The payload is itself parsed again as a table. When any level is
		/// missing or empty, the raw message goes into Data instead of the parsed fields.
		/// </summary>
		private CustomLogEventData Parse(string msg)
		{
			if (StringUtil.IsNullOrEmpty(msg)) return null;
			//		msg {"payload":"{\"i\":\"3\",\"p\":1}"}
			CustomLogEventData logEvent = new CustomLogEventData();
			
			try
			{
				logEvent.ST1 = "system";
				logEvent.ST2 = "app-start";
				logEvent.S1 = "pushNotificationPayload";
				// The guest ID is set before parsing, so even a fallback event with only Data
				// still identifies the guest.
				logEvent.Value1 = ContextContainer.GameContext.GuestID;
				
				CustomTable table = CustomTable.TryParse(msg);
				
				if (CustomTable.IsNotNullOrEmpty(table))
				{
					object payload = null;
					
					if (table.ContainsKey("value"))
					{
						CustomTable value = table.GetTable("value");
						
						if (CustomTable.IsNotNullOrEmpty(value))
						{
							payload = value.GetValue("payload");
						}
						else
						{
							logEvent.Data = msg;
						}
					}
					else if (table.ContainsKey("payload"))
					{
						payload = table.GetValue("payload");
					}
					else
					{
						logEvent.Data = msg;
					}
					
					if (payload != null)
					{
						// The payload arrives as a string holding another serialized table, so it
						// is converted with ToString and parsed a second time.
						CustomTable payloadTable = CustomTable.TryParse(payload.ToString());
						
						if (CustomTable.IsNotNullOrEmpty(payloadTable))
						{
							// Missing keys keep their defaults, so "a" gives 0 and "i" and "token"
							// give null.
							logEvent.Value2 = payloadTable.GetInt32("a", 0);
							logEvent.S2 = payloadTable.GetString("i", null);
							logEvent.S3 = payloadTable.GetString("token", null);
						}
						else
						{
							logEvent.Data = msg;
						}
					}
				}
				else
				{
					logEvent.Data = msg;
				}
			}
			catch(Exception exception)
			{
				Logger.WriteError(exception, "ReportOpenedPushNotificationTask.Parse");
				return null;
			}
			
			return logEvent;
		}
	}
}
