/*
 * Extends User with the local player's own state: flags, accumulated change flags, products,
 * trophies, a session ID and the room and lobby managers in use. Most operations hand the work to
 * services fetched from ServiceProvider or to managers fetched from InstanceProvider, and deliver
 * results through completion handlers. LobbyJoin and RoomConnect record which manager is current,
 * so that RoomDisconnect, RoomSend and Reset can act on it later. Update stores a session ID and
 * merges a server copy of the user. Save writes the whole object into the "SDK_Cache" section of
 * local settings.
 */
using System;
using System.Xml.Serialization;
using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Multiplayer.Channels.Services;
using Drarorel.Multiplayer.Rooms;
using Drarorel.Rooms;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Runtime.Tasks;
using Drarorel.Serialization;
using Drarorel.Collections;
using Drarorel.Utilities;
using Drarorel.Diagnostics;
using Drarorel.Results;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Bonus.Services;
using Drarorel.Multiplayer.Bonus.Results;
using Drarorel.Multiplayer.Lobbies;
using Drarorel.Multiplayer.Lobbies.Events;
using Drarorel.Data.Lobby;
using Drarorel.Multiplayer.Lobbies.Services;
using Drarorel.Data.Persisted;
using Drarorel.Multiplayer.Friends;
using Drarorel.Multiplayer.Friends.Services;
using Drarorel.Multiplayer.Bonus;
using Drarorel.Multiplayer.Products.Services;
using Drarorel.Multiplayer.Products.Results;
using Drarorel.Multiplayer.Channels.Results;
using Drarorel.Multiplayer.Runtime.Tasks;
using Drarorel.Multiplayer.Users;


namespace Drarorel.Multiplayer.Users
{
	public class UserModel : User, IUserModel
	{
		#region Variables


		protected UserFlags flags;


		/// <summary>
		/// Bits are added by OR through SetChanges. They are replaced only by the setter or by
		/// Merge.
		/// </summary>
		protected UserFlags changes;


		protected Collection<UserProduct> products;


		protected Collection<UserTrophy> trophies;


		private string sessionID;


		/// <summary>
		/// Set by RoomConnect and set to null by Reset. RoomDisconnect and RoomSend do nothing
		/// while it is null.
		/// </summary>
		internal IRoomManager currentRoomManager;


		/// <summary>
		/// LobbyJoin and LobbyLeave set this to whatever TryGet returned, which may be null. Reset
		/// calls its Reset but leaves the reference in place.
		/// </summary>
		internal ILobbyManager currentLobbyManager;
		#endregion


		#region Constructors


		/// <summary>
		/// Only the network is set. The other fields keep their defaults until they are assigned or
		/// merged.
		/// </summary>
		public UserModel() {
			this.network = NetworkType.Unknown;
		}


		public UserModel(long userID) : this() {
			this.userID = userID;
		}
		#endregion


		#region Properties


		public UserFlags Flags {
			get { return this.flags; }
			set { this.flags = value; }
		}


		public UserFlags Changes {
			get { return this.changes; }
			set { this.changes = value; }
		}


		public Collection<UserProduct> Products {
			get {
                // The collection held now is what the caller gets back. The refresh started on the
                // next line replaces the field only when the service callback runs, so the new
                // list shows up on a later read, not on this one.
                Collection<UserProduct> p = this.products;
				this.UpdateProducts(CustomTable.Empty); 
                return p;
			}
			set { this.products = value; }
		}


		public Collection<UserTrophy> Trophies {
			get { return this.trophies; }
			set { this.trophies = value; }
		}


		#endregion


		#region Trophies


		public bool Trophies_Contains(int trophyID) {
			if (CollectionUtil.IsNullOrEmpty(this.trophies))
				return false;

			// The lock is taken on the collection itself. FindTrophy below reads without a lock.
			lock (this.trophies)
				foreach (UserTrophy trophy in this.trophies)
					if (trophy.ID == trophyID)
						return true;

			return false;
		}


		public UserTrophy FindTrophy(int trophyID) {
			// Copies the reference first so a setter call can't swap the list during the scan. The
			// scan runs from the end, so if an ID appears twice the later entry is returned.
			Collection<UserTrophy> trophies = this.trophies;
			if (trophies == null)
				return null;

			for (int i = trophies.Count - 1; i >= 0; i--)
				if (trophies[i].ID == trophyID)
					return trophies[i];

			return null;
		}
		#endregion


		#region Platforms


		public UserPlatform GetPlatform(PlatformType platform) {
			if (this.platforms == null)
				return null;

			foreach (UserPlatform userPlatform in this.platforms)
				if (userPlatform.Type == platform)
					return userPlatform;

			// With no match, a user holding exactly one platform still gets that one. For example,
			// a single platform of type A asked for type B returns the A entry, while two
			// platforms, neither of type B, return null.
			return this.platforms.Count == 1 ? this.platforms[0] : null;
		}
        #endregion


		#region Friends


		public bool InsertFriend(long userID) {
			// The friend list is created on first use. Under the profile lock the ID is added only
			// if it is absent, and then the Friends change bit is set. A duplicate returns false
			// and leaves the change flags alone.
			this.profilePrivate.Friends ??= new Collection<long>(1);

			lock (this.profilePrivate)
				if (!this.ContainsFriend(userID)) {
					this.profilePrivate.Friends.Add(userID);
					this.SetChanges(UserFlags.Friends);
					return true;
				}

			return false;
		}


		public void SetChanges(UserFlags value) {
			// Earlier bits stay set: marking Friends and then another flag leaves both marked.
			changes |= value;
		}


		public bool RemoveFriend(long userID) {
			if (this.profilePrivate.Friends == null)
				return false;

			// Scans from the end and removes the first match found there, then marks Friends as
			// changed. Returns false for a null list or an absent ID.
			lock (this.profilePrivate)
				for (int i = this.profilePrivate.Friends.Count - 1; i >= 0; i--)
					if (this.profilePrivate.Friends[i] == userID) {
						this.profilePrivate.Friends.RemoveAt(i);
						this.SetChanges(UserFlags.Friends);
						return true;
					}

			return false;
		}


		public bool ContainsFriend(long userID) {
			return !CollectionUtil.IsNullOrEmpty(this.profilePrivate.Friends) && this.profilePrivate.Friends.Contains(userID);
		}
		#endregion


        public string SessionID {
            get { return sessionID; }
            set { sessionID = value; }
        }


        public bool IsConnected {
            // Both a held session ID and a global Connected status are required; either one alone
            // yields false.
            get { return StringUtil.IsNotNullOrEmpty(this.sessionID) && Drarorel.Context.ContextContainer.CommunicatorSettings.ConnectionStatus == Drarorel.Net.ConnectionStatus.Connected; }
        }

        public long Index {
            get { return UserID; }
        }


        public bool Update(UserModel gameUser, string sessionID) {
            // The session ID is stored even when gameUser is null. In that case the method returns
            // false and nothing is merged.
            this.sessionID = sessionID;

            if (gameUser == null)
                return false;

            this.Merge(gameUser);
            return true;
        }


        internal void Reset() {
            // Resets both managers when present, but sets only the room manager reference to null.
            if (this.currentRoomManager != null)
                this.currentRoomManager.Reset();

            this.currentRoomManager = null;

            if (this.currentLobbyManager != null)
                this.currentLobbyManager.Reset();
        }


        public void Save() {
            Drarorel.Context.ContextContainer.LocalSettings.Add("SDK_Cache", "user", this);
        }


        #region GetFriends


        public virtual void GetFriends<TUserFriend>(CompletionHandler<Collection<TUserFriend>> handler) where TUserFriend : UserFriend, new() {
            // The service is disposed once GetFriends returns. A null handler drops the result.
            using (IFriendsService service = ServiceProvider.Get<IFriendsService>())
                service.GetFriends<TUserFriend>(args => {
                    handler?.Invoke(args);
                });
        }
        #endregion //GetFriends


        #region SetState


        public override bool SetState(UserStatus status, string section, CustomTable custom) {
            // A null or empty custom table goes out as Unknown.Empty. The state is sent to the
            // server with no handler before the base class applies it locally.
            State state = new State(status, section, null, null, CustomTable.IsNullOrEmpty(custom) ? Unknown.Empty : custom.ToUnknown());
            using (IChannelService service = ServiceProvider.Get<IChannelService>())
                service.SetState(state, null);

            return base.SetState(status, section, custom);
        }
        #endregion


        #region Notification


        public void SetNotificationToken(string token) {
            // Queues a task on the game context rather than calling a service directly.
            // InvalidateNotificationToken below queues the same task with a null token.
            Drarorel.Context.ContextContainer.GameContext.AddTask(new SetNotificationTokenTask(SetNotificationTokenTask.NotificationTokenAction.Set, token));
        }


        public void InvalidateNotificationToken() {
            Drarorel.Context.ContextContainer.GameContext.AddTask(new SetNotificationTokenTask(SetNotificationTokenTask.NotificationTokenAction.Invalidate, null));
        }
        #endregion //Notification


        #region Lobby


        public LobbyError LobbyJoin<TLobbyState, TLobbyEventData>(string key, LobbyFlags mode, CustomTable props, CompletionHandler<LobbyJoinResultWrap<TLobbyState, TLobbyEventData>> onFinished, CompletionHandler<LobbyJoinResultWrap<TLobbyState, TLobbyEventData>> serviceCallHandler = null) where TLobbyState : LobbyStateModel, new() where TLobbyEventData : LobbyEventData, new() {
            // Whatever TryGet returns, even null, becomes the current lobby manager. A null result
            // gives ManagerNotFound. Otherwise the manager is fetched again with Get and a new
            // join is started.
            ILobbyManagerX<TLobbyState, TLobbyEventData> currentLobbyManagerX = InstanceProvider.TryGet<ILobbyManagerX<TLobbyState, TLobbyEventData>>();
            this.currentLobbyManager = currentLobbyManagerX;
            if (currentLobbyManagerX == null)
                return LobbyError.ManagerNotFound;

            return InstanceProvider.Get<ILobbyManagerX<TLobbyState, TLobbyEventData>>().JoinNew(key, mode, props, onFinished, serviceCallHandler);
        }


        public LobbyJoinResultWrap<TLobbyState, TLobbyEventData> LobbyLeave<TLobbyState, TLobbyEventData>() where TLobbyState : LobbyStateModel, new() where TLobbyEventData : LobbyEventData, new() {
            ILobbyManagerX<TLobbyState, TLobbyEventData> currentLobbyManagerX = InstanceProvider.TryGet<ILobbyManagerX<TLobbyState, TLobbyEventData>>();
            this.currentLobbyManager = currentLobbyManagerX;
            // With no manager registered, the result is a wrap with undefined flags and a fresh
            // default lobby state instead of null.
            if (currentLobbyManagerX == null)
                return new LobbyJoinResultWrap<TLobbyState, TLobbyEventData>(null, null, LobbyFlags.Undefined, null, new TLobbyState(), null, null);

            return currentLobbyManagerX.Leave();
        }
        #endregion


        #region Room


        public void RoomConnect<TRoom, TRoomUser, TLobbyEventData>(TLobbyEventData lobbyEventData, CustomTable properties, RoomUserRole requiredRole, CompletionHandler<TRoom> handler) where TRoom : RoomModelT<TRoomUser>, new() where TRoomUser : User, new() where TLobbyEventData : LobbyEventData, new() {
            // With no room manager registered for these types, the method returns and the handler
            // is never called. Otherwise data events are re-registered before the manager becomes
            // current and connects to the room ID and server carried by the lobby event data.
            RoomManagerBase<TRoom, TRoomUser> roomManager = InstanceProvider.TryGet<RoomManagerBase<TRoom, TRoomUser>>();
            if (roomManager == null)
                return;

            roomManager.ReRegisterDataEvents();
            this.currentRoomManager = roomManager;

            roomManager.Connect(lobbyEventData.RoomID, lobbyEventData.RoomServer, properties, requiredRole, handler);
        }


        public void RoomDisconnect(CustomTable properties, CompletionHandler<NullObject> handler) {
            // The handler is never called when no room is current.
            if (this.currentRoomManager == null)
                return;

            this.currentRoomManager.Disconnect(properties, handler);
        }


        public void RoomMatchStart(CustomTable matchProps, CustomTable parameters, CustomTable bet, CompletionHandler<StringResult> handler) {
        }


        public void RoomMatchEnd(string matchID, CustomTable matchProps, CompletionHandler<NullObject> handler) {
        }


        public void RoomSend(RoomMessage message, Collection<UserProductChange> changes, CompletionHandler<NullObject> handler) {
            // The message, the product changes and the handler are all dropped when no room is
            // current.
            if (this.currentRoomManager == null)
                return;

            this.currentRoomManager.Send(message, changes, handler);
        }
        #endregion


        #region Products


        public void BuyProduct(short productID, string deal, CustomTable properties, CompletionHandler<ProductBuy<UserProduct>> completionHandler) {
            using (IProductService service = ServiceProvider.Get<IProductService>())
                service.Buy<UserProduct>(productID, deal, properties, args => {
                    completionHandler?.Invoke(args);
                });
        }


        #region UpdateProducts


        private void UpdateProducts(CustomTable props) {
            // On success, products becomes a fresh copy of the result, or an empty collection when
            // the result is null or empty. On error the old collection stays.
            using (IProductService service = ServiceProvider.Get<IProductService>())
                service.GetProducts<UserProduct>(props, args => {
                    if (!args.HasError) {
                        if (CollectionUtil.IsNotNullOrEmpty(args.Result))
                            this.products = new Collection<UserProduct>(args.Result);
                        else
                            this.products = new Collection<UserProduct>();
                    }
                });
        }
		#endregion //UpdateProducts
		#endregion


		#region Bonus


		public void BonusPerform<T>(string bonusActionKey, CustomTable props, CompletionHandler<T> handler) where T : BonusPerform, new() {
			using (IBonusService service = ServiceProvider.Get<IBonusService>())
				service.Perform<T>(bonusActionKey, props, args => {
					handler?.Invoke(args);
				});
		}


		/// <summary>
		/// Claims a bonus with no props and no handler. An exception thrown while the request is
		/// issued is logged rather than passed on.
		/// </summary>
		private void DoClaimBonus(string bonusActionKey) {
			try {
				BonusPerform<BonusPerform>(bonusActionKey, null, null);
			}
			catch (Exception ex) {
				Logger.WriteError(ex, "UserModel.DoClaimBonus", "Error handling claim bonus '" + bonusActionKey + "'!");
			}
		}
		#endregion


		#region Merge


		/// <summary>
		/// A null source leaves this user unchanged. Otherwise the base merge runs first, then
		/// flags, changes and the product and trophy collection references are taken from the
		/// source.
		/// </summary>
		protected virtual void Merge(UserModel from) {
			if (from == null)
				return;

			base.Merge(from);

			this.flags = from.flags;
			this.changes = from.changes;
			this.products = from.products;
			this.trophies = from.trophies;
		}
        #endregion


        #region ISerializable


        public override void Serialize(Builder builder) {
            base.Serialize(builder);

            // Products are written only for builder versions at or above V040100. Deserialize
            // reads them under the same test, so writer and reader must agree on the version.
            if (builder.Version >= VersionInfo.V040100)
				builder.Write("products", this.products);
        }


        public override void Deserialize(Parser parser) {
            base.Deserialize(parser);

            if (parser.Version >= VersionInfo.V040100)
				this.products = parser.ReadCollection<UserProduct>("products");
        }
        #endregion
    }
}
