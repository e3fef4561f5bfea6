/*
 * Describes a resume from suspension: the suspend and resume times, the connection status
 * afterwards, and whether the user session changed or was restored. Readers get public getters,
 * but the status and the session flags have internal setters, so only this assembly can fill them
 * in after construction.
 */
using Drarorel.Net;
using System;
using System.Runtime.CompilerServices;

namespace Drarorel.Context
{
	public class ApplicationResumeArgs
	{
		private ConnectionStatus newConnectionStatus;

		private DateTime suspendTime;

		private DateTime resumeTime;

		private bool userSessionChanged;

		private bool userSessionRestored;

		public ApplicationResumeArgs(ConnectionStatus newConnectionStatus)
		{
			this.newConnectionStatus = newConnectionStatus;
		}

		public ApplicationResumeArgs(DateTime suspendTime, DateTime resumeTime)
		{
			this.suspendTime = suspendTime;
			this.resumeTime = resumeTime;
		}

		public ApplicationResumeArgs(ConnectionStatus newConnectionStatus, DateTime suspendTime, DateTime resumeTime, bool userSessionChanged)
		{
			this.newConnectionStatus = newConnectionStatus;
			this.suspendTime = suspendTime;
			this.resumeTime = resumeTime;
			this.userSessionChanged = userSessionChanged;
		}

		public ConnectionStatus NewConnectionStatus
		{
			get
			{
				return this.newConnectionStatus;
			}
			internal set
			{
				this.newConnectionStatus = value;
			}
		}

		public DateTime SuspendTime
		{
			get
			{
				return this.suspendTime;
			}
		}

		public DateTime ResumeTime
		{
			get
			{
				return this.resumeTime;
			}
		}

		/// <summary>
		/// Resume time minus suspend time, so a suspend at 10:00:00 and a resume at 10:00:05 give
		/// five seconds. With the constructor that takes only a status, both times keep their
		/// default value and the span is zero.
		/// </summary>
		public TimeSpan SuspendDuration
		{
			get
			{
				return this.resumeTime - this.suspendTime;
			}
		}

		public bool UserSessionChanged
		{
			get
			{
				return this.userSessionChanged;
			}
			internal set
			{
				this.userSessionChanged = value;
			}
		}

		public bool UserSessionRestored
		{
			get
			{
				return this.userSessionRestored;
			}
			internal set
			{
				this.userSessionRestored = value;
			}
		}
	}
}
