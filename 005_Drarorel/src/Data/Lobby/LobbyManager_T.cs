/*
 * Tracks lobby join requests from sending to their final outcome. JoinNew registers a request
 * under a generated token and calls the lobby service. Lobby events and a 500 ms timer then finish
 * the request: Joined completes it, Moved drops it, and an Expired event or a passed expiry time
 * either rejoins under a new token or reports expiry. Final callbacks run on the main thread
 * dispatcher, and timeout handling runs on worker tasks serialized by syncRoot.
 */
namespace Drarorel.Data.Lobby {
	using Drarorel.Collections;
	using Drarorel.Multiplayer.Games;
	using Drarorel.Multiplayer.Lobbies;
	using Drarorel.Multiplayer.Lobbies.Events;
	using Drarorel.Multiplayer.Lobbies.Services;
	using Drarorel.Principal;
	using Drarorel.Runtime;
	using Drarorel.Runtime.Services;
	using Drarorel.Serialization;
	using Drarorel.Utilities;
	using System;
	using Diagnostics = Drarorel.Diagnostics;

	/// <summary>
	/// State for one join request: identity (key, token, mode, props), the lobby state returned by
	/// the service, expiry timing, retry settings and two callbacks. serviceCallHandler reports
	/// each service response, and finishedHandler reports the final outcome.
	/// </summary>
	public class LobbyJoinResultWrap<TLobbyState, TLobbyEventData> : Serializable
		where TLobbyState : LobbyStateModel, new()
		where TLobbyEventData : LobbyEventData {

		private string key;
		private string token;
		private LobbyFlags mode;
		private CustomTable props;

		internal DateTime joinTime;
		internal TimeSpan timeout;
		internal DateTime expireTime;
		internal bool handled;
		internal bool retryOnTimeout;
		internal TLobbyState lobbyState;
		internal TLobbyEventData lobbyEventData;

		internal readonly CompletionHandler<LobbyJoinResultWrap<TLobbyState, TLobbyEventData>> finishedHandler;
		internal readonly CompletionHandler<LobbyJoinResultWrap<TLobbyState, TLobbyEventData>> serviceCallHandler;

		/// <summary>
		/// Counts join attempts, starting at 1 for the first. Each ReJoin response adds one.
		/// </summary>
		internal int retriesCount = 1;

		public LobbyJoinResultWrap(string key, string token, LobbyFlags mode, CustomTable props, TLobbyState lobbyState
				, CompletionHandler<LobbyJoinResultWrap<TLobbyState, TLobbyEventData>> serviceCallHandler
				, CompletionHandler<LobbyJoinResultWrap<TLobbyState, TLobbyEventData>> finishedHandler) {
			this.key = key;
			this.token = token;
			this.mode = mode;
			this.props = props;
			this.UpdateState(lobbyState);
			this.serviceCallHandler = serviceCallHandler;
			this.finishedHandler = finishedHandler;
		}

		public string Key {
			get { return key; }
		}

		public string Token {
			get { return token; }
			internal set { token = value; }
		}

		public LobbyFlags Mode {
			get { return mode; }
		}

		public CustomTable Props {
			get { return props; }
		}

		public DateTime JoinTime {
			get { return joinTime; }
		}

		public TimeSpan Timeout {
			get { return timeout; }
		}

		internal DateTime ExpireTime {
			get { return expireTime; }
		}

		public bool IsExpired {
			get { return DateTime.UtcNow > expireTime; }
		}

		public TLobbyState LobbyState {
			get { return this.lobbyState; }
		}

		public TLobbyEventData LobbyEventData {
			get { return this.lobbyEventData; }
		}

		internal bool Handled {
			get { return handled; }
			set { handled = value; }
		}

		public bool RetryOnTimeout {
			get { return retryOnTimeout; }
			set { retryOnTimeout = value; }
		}

		public int RetriesCount {
			get { return retriesCount; }
		}

		/// <summary>
		/// Restarts the clock on every call. With no state the request never expires (MaxValue).
		/// Otherwise it expires after the state's timeout plus the TS_MINUTES_02 margin from now.
		/// Handled is cleared so the timer and events can act again.
		/// </summary>
		public void UpdateState(TLobbyState stateNew) {
			this.joinTime = DateTime.UtcNow;
			this.lobbyState = stateNew;

			if (lobbyState == null) {
				this.timeout = TimeSpan.Zero;
				this.expireTime = DateTime.MaxValue;
			}
			else {
				this.timeout = lobbyState.Timeout;
				this.expireTime = joinTime + timeout + DateTimeUtil.TS_MINUTES_02;
			}

			this.handled = false;
		}
	}

	/// <summary>
	/// JoinNew refuses a new request while any request is pending, so requests normally holds a
	/// single entry keyed by its current token.
	/// </summary>
	internal class LobbyManager<TLobbyState, TLobbyEventData> : ILobbyManagerX<TLobbyState, TLobbyEventData>
		where TLobbyState : LobbyStateModel, new()
		where TLobbyEventData : LobbyEventData, new() {

		private object syncRoot;
		private SyncTable<string, LobbyJoinResultWrap<TLobbyState, TLobbyEventData>> requests;

		public LobbyManager() {
			syncRoot = new object();
			this.requests = new SyncTable<string, LobbyJoinResultWrap<TLobbyState, TLobbyEventData>>();
		}

		#region Context

		public string Name {
			get { return "LobbyManager"; }
		}

		public bool TimerEnabled {
			get { return true; }
		}

		public int TimerIntervalMilis {
			get { return 500; }
		}
		#endregion
		#region Public methods

		public void Reset() {
			requests.Clear();
		}

		public LobbyError JoinNew(string key, LobbyFlags mode, CustomTable props, CompletionHandler<LobbyJoinResultWrap<TLobbyState, TLobbyEventData>> handler, CompletionHandler<LobbyJoinResultWrap<TLobbyState, TLobbyEventData>> serviceCallHandler) {
			// Check new request
			if (requests.IsNotNullOrEmpty())
				return LobbyError.RequestInProgress;

			// Generate token
			string token = this.GenerateToken();

			// Send request
			using (var services = ServiceProvider.Get<ILobbyService>()) {
				// The request starts with no state, so it cannot expire before the service
				// replies. It is registered under its token before the call, so lobby events that
				// arrive first can be matched.
				LobbyJoinResultWrap<TLobbyState, TLobbyEventData> wrap =
					new LobbyJoinResultWrap<TLobbyState, TLobbyEventData>(key, token, mode, props, default(TLobbyState),
					serviceCallHandler, handler);
				//Add new request
				requests.Add(wrap.Token, wrap);

				services.Join<TLobbyState>(key, token, mode, props, delegate(CompletionArgs<TLobbyState> args) {
					// On error the request is dropped and both callbacks get the error. On success
					// only the state is set, which starts the expiry clock, and the final outcome
					// waits for a lobby event or a timeout.
					if (args.HasError) {
						//Remove new request
						requests.Remove(wrap.Token);

						//Service callback
						if (wrap.serviceCallHandler != null) {
							wrap.serviceCallHandler(new CompletionArgs<LobbyJoinResultWrap<TLobbyState, TLobbyEventData>>(args.Error, wrap));
						}

						//Finished callback
						if (wrap.finishedHandler != null) {
							wrap.finishedHandler(new CompletionArgs<LobbyJoinResultWrap<TLobbyState, TLobbyEventData>>(args.Error, wrap));
						}
					}
					else {
						//Update state
						wrap.UpdateState(args.Result);

						//Service callback
						if (wrap.serviceCallHandler != null) {
							wrap.serviceCallHandler(new CompletionArgs<LobbyJoinResultWrap<TLobbyState, TLobbyEventData>>(args.Error, wrap));
						}
					}
				});
			}

			// None means only that the request was sent, not that the join succeeded.
			return LobbyError.None;
		}

		public void ReJoin(LobbyJoinResultWrap<TLobbyState, TLobbyEventData> wrap) {
			// Generate new token
			wrap.Token = GenerateToken();

			// Send request
			using (var services = ServiceProvider.Get<ILobbyService>()) {
				services.SetExecutionMode(true);
				// The old token was already removed by the timeout handling. The request is
				// registered again under the new token only on success; on error the finished
				// callback ends it.
				services.Join<TLobbyState>(wrap.Key, wrap.Token, wrap.Mode, wrap.Props, delegate(CompletionArgs<TLobbyState> args) {
					wrap.retriesCount++;
					//Service callback
					if (wrap.serviceCallHandler != null) {
						wrap.serviceCallHandler(new CompletionArgs<LobbyJoinResultWrap<TLobbyState, TLobbyEventData>>(args.Error, wrap));
					}

					if (args.HasError) {
						//Finished callback
						if (wrap.finishedHandler != null) {
							wrap.finishedHandler(new CompletionArgs<LobbyJoinResultWrap<TLobbyState, TLobbyEventData>>(args.Error, wrap));
						}
					}
					else {
						//Update state
						wrap.UpdateState(args.Result);

						//Update request
						requests.Add(wrap.Token, wrap);
					}
				});
			}
		}

		public LobbyJoinResultWrap<TLobbyState, TLobbyEventData> Leave() {
			if (requests.IsNullOrEmpty())
				return null;

			// Leave acts on the first pending request only.
			LobbyJoinResultWrap<TLobbyState, TLobbyEventData> wrap = requests.Values[0];
			if (wrap == null)
				return null;

			// Marking the request handled and disabling retry makes any pending timeout task for
			// it do nothing.
			wrap.Handled = true;
			wrap.RetryOnTimeout = false;
			// Remove
			requests.Remove(wrap.Token);

			// Send request
			using (var services = ServiceProvider.Get<ILobbyService>()) {
				// Leave errors are only logged, since the caller already has the removed request.
				services.Leave(wrap.Key, wrap.Token, delegate(CompletionArgs<NullObject> args) {
					if (args.HasError && args.Error != null) {
						Diagnostics.Logger.WriteWarning("Lobby.Leave", args.Error.ToString());
					}
				});
			}

			return wrap;
		}
		#endregion
		#region EventDispatcher methods

		public void OnEvent(IEventData eventData) {
			// Events of other types become null and are ignored.
			OnEvent(eventData as TLobbyEventData);
		}
		#endregion
		#region Event methods

		private void OnEvent(TLobbyEventData eventData) {
			// Check event data
			if (eventData == null)
				return;

			// Check event data
			if (eventData.TokenID.IsNullOrEmpty()) {
				Diagnostics.Logger.WriteWarning("EventConsumer.OnEvent", "Token in eventData is null!");
				return;
			}

			// Get wrap
			LobbyJoinResultWrap<TLobbyState, TLobbyEventData> wrap;
			// Events for unknown tokens, such as for a request already left or timed out, are
			// ignored.
			if (requests.TryGetValue(eventData.TokenID, out wrap) == false) {
				Diagnostics.Logger.WriteDebug("LobbyManager.OnEvent", "Received lobby event with token " + eventData.TokenID + " not found in LobbyManager! ");
				return;
			}

			// Statuses other than these three leave the request untouched.
			switch (eventData.Status) {
				case LobbyStatus.Expired: {
					// An Expired event goes through timeout handling on a worker task, with
					// fromEvent skipping the local expiry check.
					Action expireTask = new Action(() => {
						OnLobbyRequestTimeout(wrap, true);
					});
					System.Threading.Tasks.Task.Run(expireTask);
				}
				break;

				case LobbyStatus.Joined:
					// Joined completes the request, and its finished callback is queued on the
					// main thread dispatcher.
					requests.Remove(wrap.Token);
					wrap.lobbyEventData = eventData;
					wrap.Handled = true;
					//Finished callback
					if (wrap.finishedHandler != null) {
						((ApplicationMain)ApplicationManager.Get<Core.ApplicationFrameworkCore>()).Dispatcher.MainThreadEnqueue(delegate() {
							wrap.finishedHandler(new CompletionArgs<LobbyJoinResultWrap<TLobbyState, TLobbyEventData>>(null, wrap));
						});
					}
					break;

				case LobbyStatus.Moved: {
					// Moved ends tracking without calling either handler.
					requests.Remove(wrap.Token);

					wrap.Handled = true;
				}
				break;
			}
		}
		#endregion
		#region Timer methods

		public void OnTimer() {
			if (requests.IsNullOrEmpty())
				return;

			// Only the first request is checked. Until a timeout task removes it, later ticks may
			// queue more tasks, and the Handled check makes only the first of them act.
			LobbyJoinResultWrap<TLobbyState, TLobbyEventData> wrap = requests.Values[0];
			if (wrap != null) {
				if (wrap.IsExpired) {
					Action expireTask = new Action(() => {
						OnLobbyRequestTimeout(wrap);
					});
					System.Threading.Tasks.Task.Run(expireTask);
				}
			}
		}
		#endregion

		private string GenerateToken() {
			// The token is the current tick count followed by five random characters.
			return DateTime.UtcNow.Ticks + RandomUtil.NextString(5);
		}

		private void OnLobbyRequestTimeout(LobbyJoinResultWrap<TLobbyState, TLobbyEventData> wrap, bool fromEvent = false) {
			lock (syncRoot) {
				// The lock serializes concurrent timeout tasks. A handled request, or a timer call
				// for a request not yet expired (for example one refreshed by ReJoin), is skipped.
				if (wrap == null || wrap.Handled || (fromEvent == false && wrap.IsExpired == false))
					return;

				wrap.Handled = true;
				requests.Remove(wrap.Token);

				// With retry set, the request is rejoined under a new token. Otherwise the
				// finished callback is queued on the main thread with Expired event data carrying
				// the token.
				if (wrap.retryOnTimeout) {
					ReJoin(wrap);
				}
				else {
					//Finished callback
					if (wrap.finishedHandler != null) {
						((ApplicationMain)ApplicationManager.Get<Core.ApplicationFrameworkCore>()).Dispatcher.MainThreadEnqueue(delegate() {
							if (wrap.finishedHandler != null) {
								wrap.lobbyEventData = new TLobbyEventData() {
									TokenID = wrap.Token,
									Status = LobbyStatus.Expired
								};
								wrap.finishedHandler(new CompletionArgs<LobbyJoinResultWrap<TLobbyState, TLobbyEventData>>(null,
									wrap));
							}
						});
					}
				}
			}
		}
	}
}
