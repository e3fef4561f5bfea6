/*
 * Schedules timed bonus claims and fires each when due. RegisterClaim adds, updates or cancels
 * claims in a table keyed by bonus action key and caches the earliest one. OnTimer, polled every
 * 200 ms, hands the due claim to the event consumer and then rescans for the next. All table and
 * cache changes happen under syncRoot.
 */
namespace Drarorel.Data.Bonus {
	using System;
	using System.Collections.Generic;
	using Drarorel.Collections;
	using Drarorel.Multiplayer.Bonus.Events;
	using Drarorel.Multiplayer.Users;

	internal class BonusManager<TUser> : IBonusManager where TUser : UserModel, new() {
		private class ClaimBonusData {
			internal System.DateTime receiveTime;
			internal string bonusActionKey;
			internal TimeSpan grantAfter;
			internal DateTime claimTime;

			public ClaimBonusData() { }

			public void Update(ClaimBonusEventData eventData) {
				if (eventData == null)
					return;

				bonusActionKey = eventData.BonusActionKey;
				grantAfter = eventData.GrantAfter;
				// The due time is computed here, not taken from the event. A GrantAfter of 30
				// seconds makes claimTime 30 seconds after this call, and granting the same key
				// again restarts that delay.
				claimTime = DateTime.UtcNow.Add(eventData.GrantAfter);
			}
		}

		private object syncRoot;
		private SyncTable<string, ClaimBonusData> table;
		/// <summary>
		/// The earliest claimTime and its record. MaxValue with null means nothing is scheduled,
		/// which makes OnTimer return early.
		/// </summary>
		private DateTime nextBonusTime;
		private ClaimBonusData nextBonusData;
		private bool stopped;

		public BonusManager() {
			this.syncRoot = new object();
			this.table = new SyncTable<string, ClaimBonusData>();
			this.nextBonusTime = DateTime.MaxValue;
		}

		public string Name {
			get { return "bonusManager"; }
		}

		public bool TimerEnabled {
			get { return true; }
		}

		public int TimerIntervalMilis {
			get { return 200; }
		}

		public void RegisterClaim(ClaimBonusEventData eventData) {
			if (eventData == null || Drarorel.Utilities.StringUtil.IsNullOrEmpty(eventData.BonusActionKey))
				return;

			if (eventData.Action == ClaimBonusAction.Grant) {
#region Grant
				lock (syncRoot) {
					ClaimBonusData claimBonusData;

					if (!table.TryGetValue(eventData.BonusActionKey, out claimBonusData))
						table.Add(eventData.BonusActionKey, claimBonusData = new ClaimBonusData());

					claimBonusData.Update(eventData);

					DateTime max = DateTime.MaxValue;
					// If the updated record was the cached earliest, its time may have moved
					// later, so only a full rescan is correct. Otherwise the new time only needs
					// comparing with the cached one: cached 10:05 and new 10:03 makes the new
					// record next.
					if (nextBonusData == claimBonusData)
						FindNextClaim();
					else if (max.Equals(nextBonusTime) || nextBonusTime > claimBonusData.claimTime) {
						nextBonusTime = claimBonusData.claimTime;
						nextBonusData = claimBonusData;
					}
				}

				Drarorel.Context.ContextContainer.LocalSettings.Add("bonus", eventData.BonusActionKey, eventData);
#endregion
			}
			else if (eventData.Action == ClaimBonusAction.Cancel) {
#region Cancel
				lock (syncRoot) {
					// Cancelling clears the next pointer and picks the earliest remaining claim.
					table.Remove(eventData.BonusActionKey);
					FindNextClaim();
				}
#endregion
			}
		}

		/// <summary>
		/// Linear scan for the smallest claimTime. On an empty table it leaves MaxValue and null.
		/// </summary>
		private void FindNextClaim() {
			nextBonusTime = DateTime.MaxValue;
			nextBonusData = null;
			foreach (var kvp in table) {
				if (kvp.Value.claimTime < nextBonusTime) {
					nextBonusTime = kvp.Value.claimTime;
					nextBonusData = kvp.Value;
				}
			}
		}

		public void OnTimer() {
			ClaimBonusData claimBonusData;
			lock (syncRoot) {
				if (nextBonusTime > DateTime.UtcNow)
					return;

				claimBonusData = nextBonusData;

				// The cache is cleared while still locked, so a later tick cannot fire the same
				// claim while the consumer call below runs outside the lock.
				nextBonusTime = DateTime.MaxValue;
				nextBonusData = null;
			}

			((Drarorel.Runtime.Events.EventConsumer<TUser>)Drarorel.Runtime.InstanceProvider.Get<Drarorel.Framework.Core.Runtime.Events.IEventConsumer>()).PerformClaimBonusInternal(claimBonusData.claimTime, claimBonusData.bonusActionKey);

			// Drops the fired claim and rescans starting from MaxValue, so claims registered
			// during the consumer call are also considered.
			lock (syncRoot) {
				table.Remove(claimBonusData.bonusActionKey);

				foreach (var kvp in table) {
					if (kvp.Value.claimTime < nextBonusTime) {
						nextBonusTime = kvp.Value.claimTime;
						nextBonusData = kvp.Value;
					}
				}
			}
		}
	}
}
