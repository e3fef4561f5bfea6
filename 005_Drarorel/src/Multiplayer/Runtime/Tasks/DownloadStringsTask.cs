/*
 * Downloads the localized string table for one language code as a retryable background task.
 * OnPerform checks the application status. Only once the session has started and the user is
 * connected does it request the strings through the application service, passing a ContentVersion
 * built from the language code and the cached version. Every run ends in the finally block, which
 * hands Resolve DateTime.MinValue when retryIn is zero, or otherwise UTC now plus retryIn. Failed
 * downloads are counted across runs, and the completion handler is called only on success or on a
 * language-change cancellation.
 */
using System;
using Drarorel;
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Core;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Channels.Services;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Multiplayer.Users;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Runtime.Tasks;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Multiplayer.Runtime.Tasks
{
	public class DownloadStringsTask : AsyncServiceTask
	{
		/// <summary>
		/// With 3, the first two failed downloads each schedule a retry in ten seconds, and the
		/// third logs a warning and stops retrying.
		/// </summary>
		const int getStringsAttemptsMax = 3;


		private int                     currentCachedVersion;
		private string                  languageCode;
		private int                     getStringsFailedCounter;
		/// <summary>
		/// Set only through the delayed constructor; when false the language check below is skipped.
		/// </summary>
		private bool                    onlyIfLanguageCodeIsCurrent;
		private ContentVersion          cv;
		private Action<string, CompletionArgs<VersionedContent<CustomTable>>> completionHandler;

		public DownloadStringsTask(string languageCode, int currentCachedVersion, Action<string, CompletionArgs<VersionedContent<CustomTable>>> completionHandler)
			: base(DateTime.MinValue)
		{
			this.languageCode = languageCode;
			this.currentCachedVersion = currentCachedVersion;
			this.completionHandler = completionHandler;
		}

		/// <summary>
		/// Runs first after downloadDelay; with onlyIfLanguageCodeIsCurrent the download is dropped
		/// when the text provider's language has changed by then.
		/// </summary>
		public DownloadStringsTask(string languageCode, int currentCachedVersion, TimeSpan downloadDelay, bool onlyIfLanguageCodeIsCurrent, Action<string, CompletionArgs<VersionedContent<CustomTable>>> completionHandler)
			: base(DateTime.UtcNow.Add(downloadDelay))
		{
			this.languageCode = languageCode;
			this.currentCachedVersion = currentCachedVersion;
			this.onlyIfLanguageCodeIsCurrent = onlyIfLanguageCodeIsCurrent;
			this.completionHandler = completionHandler;
		}

		protected override void OnPerform()
		{
			TimeSpan retryIn = TimeSpan.Zero;

			try
			{
				// An empty language code ends the run with retryIn still zero, so Resolve gets
				// MinValue and no download is made.
				if (languageCode.IsNullOrEmpty())
				{
					return;
				}

				if (ApplicationFrameworkCore.applicationStatus == ApplicationStatus.StartSessionCompleted)
				{
					// Session is done. 
					UserModel user = ContextContainer.GetGameContext<IGameContextMultiplayer>().GetUser<UserModel>();

					// If the session is complete but the user is missing or disconnected, retryIn
					// stays zero and no retry time is scheduled.
					if (user != null && user.IsConnected)
					{
						// Session made, and the user is connected; Check if language code is not changed 
						try
						{
							// Any exception from looking up the provider or comparing the codes is
							// swallowed by the empty catch below, and the download then goes
							// ahead.
							ITextProvider tp = ContainerProvider.Providers.Get<ITextProvider>();

							if (onlyIfLanguageCodeIsCurrent && tp != null)
							{
								if (!tp.CurrentLanguageCode.IsEquals(this.languageCode))
								{
									retryIn = TimeSpan.Zero;

									// Return an error so no more attents are done. The caller will have to take care of the rest
									this.completionHandler(this.languageCode, new CompletionArgs<VersionedContent<CustomTable>>(new ServiceError(ServiceErrorType.Cancelled, "LanguageCode changed. Will not download langages..."), null));
									return;
								}
							}
						}
						catch (Exception)
						{ }

						// cv is kept in a field so later retries reuse the same ContentVersion,
						// named "strings-" plus the code, for example "strings-en" with the cached
						// version number.
						if (cv == null)
						{
							// Create first time
							cv = new ContentVersion("strings-" + languageCode, currentCachedVersion);
						}

						using (var applicationService = ServiceProvider.Get<IApplicationService>(null))
						{
							// No need to encrypt
							applicationService.SetExecutionMode(true);
							// retryIn is a captured local that the finally block reads once, so
							// only assignments the callback makes before GetStrings returns affect
							// the Resolve call.
							applicationService.GetStrings(cv,
								args =>
								{
									// On error the completion handler is not called; only the
									// failure counter and retryIn change.
									if (args.HasError)
									{
										this.getStringsFailedCounter++;

										if (this.getStringsFailedCounter < getStringsAttemptsMax)
										{
											retryIn = DateTimeUtil.TS_SECONDS_10;
										}
										else
										{
											Logger.WriteWarning("DownloadStringsTask.OnPerform", (
												"Could not download strings for language ''" + this.languageCode + "'! (" + getStringsAttemptsMax + ") attempts failed)"
											));

											retryIn = TimeSpan.Zero;
										}
									}
									else
									{
										// On success the failure counter is not reset. The handler
										// receives the service's result, and any exception it
										// throws is logged rather than escaping into the service
										// callback.
										retryIn = TimeSpan.Zero;
										Logger.WriteDebug("DownloadStringsTask.OnPerform", (
											"Downloaded strings for language '" + this.languageCode + 
											"'. Version change: " + this.currentCachedVersion + " -> " + (args.Result == null ? "none" : "" + args.Result.Version)
										));

										try
										{
											if (this.completionHandler != null)
											{
												this.completionHandler(this.languageCode, args);
											}
										}
										catch (Exception ex)
										{
											Logger.WriteError(ex, "DownloadStringsTask.OnPerform.CompletionHandler");
										}
									}
								}
							);
						}
					}
				}
				else if (ApplicationFrameworkCore.applicationStatus == ApplicationStatus.Terminating)
				{
					retryIn = TimeSpan.Zero;
				}
				else if (ApplicationFrameworkCore.applicationStatus == ApplicationStatus.Launching || ApplicationFrameworkCore.applicationStatus == ApplicationStatus.Background)
				{
					// Launching or Background waits one minute before the next attempt, while any
					// status other than these and Terminating waits ten seconds.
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
				Logger.WriteError(ex, "DownloadStringsTask.OnPerform");
			}
			finally
			{
				// This will execute always, no matter if an exception was thrown
				Resolve((retryIn.Equals(TimeSpan.Zero)) ? DateTime.MinValue : DateTime.UtcNow.Add(retryIn));
			}
		}

		#region ISerializable Implementation

		/// <summary>
		/// Only the base state is written. languageCode, currentCachedVersion, the flag and the
		/// handler are not serialized, so Deserialize leaves them at their defaults.
		/// </summary>
		public override void Serialize(Builder builder)
		{
			base.Serialize(builder);
		}

		public override void Deserialize(Parser parser)
		{
			base.Deserialize(parser);
		}
		#endregion
	}
}
