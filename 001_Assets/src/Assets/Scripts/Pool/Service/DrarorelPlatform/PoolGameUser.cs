/*
 * Extends the platform's GameUser with pool-specific state for the owner: the friend list, the
 * active cue, the wheel's model and the leaderboard place. Profile-backed flags such as the
 * rate-app settings read and write keys in Pool.Model.Owner's UserProfile, and each write pushes
 * the whole profile through Owner.SetProfile. Coins, cash and experience changes update the local
 * values and fire observer events unless silenced. Tutorial completion and the last selected stage
 * are kept in device-local settings instead of the profile. Cue and avatar changes take effect
 * locally at once, and the service is told without waiting for a reply.
 */
using System;
using System.Collections.Generic;
using Drarorel;
using Drarorel.Collections;
using Drarorel.Data;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Client;
using Drarorel.Multiplayer.Friends;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Users;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Serialization;
using Assets.Scripts.Pool.Defs;
using Assets.Scripts.Pool.Events.Friends;
using Assets.DrarorelPlugins;

namespace Assets.Scripts.Pool.Service.DrarorelPlatform {
    public class PoolGameUser : GameUser {
        Cue                 activeCue;
        List<GameFriend>    friends;
        
        /// <summary>
        /// The owner's place on the global leaderboard, as last fetched by GetPlayersRankPosition.
        /// </summary>
        public int GlobalPosition { get; set; }

        /// <summary>
        /// Sends the owner's room messages for the running match: a PvP or a PvE sender, set at
        /// match start.
        /// </summary>
        public Room.BaseUserMsgSender MsgSender { get; set; }

        /// <summary>
        /// The wheel of fortune's prize and rolls, set and raised by the wheel's commands.
        /// </summary>
        public GatchaModel Gatcha { get; private set; }

        /// <summary>
        /// Friends starts as an empty list, so it is never null when no social plugin exists,
        /// because UpdateFriends then returns without replacing it.
        /// </summary>
        public PoolGameUser() {
            this.friends = new List<GameFriend>();
            this.Gatcha = new GatchaModel();
            this.UpdateFriends();
        }

        public AvatarCategory GameAvatarCategory {
            get {
                return Pool.Defs.Avatars.GetCategoryByProfile(base.GameAvatar);
            }
        }

        UserProfile UserProfile {
            // Reads the owner's profile rather than this instance's, and creates an empty one the
            // first time it is needed, so the getters below never see null.
            get { return Pool.Model.Owner.Profile ?? (Pool.Model.Owner.Profile = new UserProfile()); }
        }

        /// <summary>
        /// With a non-zero ActiveCueID the cue is looked up again on every read; otherwise the
        /// cached cue is used and, failing that, the first inventory cue, so ID 0 with nothing
        /// cached gives GetCues()[0].
        /// </summary>
        public Cue ActiveCue {
            get {
                if (base.ActiveCueID != 0) {
                    this.activeCue = Pool.Model.Inv.GetCue(base.ActiveCueID);
                }

                return this.activeCue ?? Pool.Model.Inv.GetCues()[0];
            }
        }

        public List<GameFriend> Friends {
            get { return this.friends; }
        }

        /// <summary>
        /// Returns true while the key has never been written.
        /// </summary>
        public bool WantsToRateApp {
            get {
                return this.UserProfile.GetBoolean("WantsToRateApp", true);
            }
            set {
                this.UserProfile.Add("WantsToRateApp", value);
                Pool.Model.Owner.SetProfile();
            }
        }

        public bool AlreadySeenRateAppPopUp {
            get {
                return this.UserProfile.GetBoolean("AlreadySeenRateAppPopUp", false);
            }
            set {
                this.UserProfile.Add("AlreadySeenRateAppPopUp", value);
                Pool.Model.Owner.SetProfile();
            }
        }

        /// <summary>
        /// Reads 0 until a value is stored; the setter, like the others, writes the key and then
        /// sends the full profile.
        /// </summary>
        public int SkipFeedback {
            get {
                return this.UserProfile.GetInt32("SkipFeedback", 0);
            }
            set {
                this.UserProfile.Add("SkipFeedback", value);
                Pool.Model.Owner.SetProfile();
            }
        }

        public int RateAppShownAtMatchCount {
            get {
                return this.UserProfile.GetInt32("RateAppShownAtMatchCount", 0);
            }
            set {
                this.UserProfile.Add("RateAppShownAtMatchCount", value);
                Pool.Model.Owner.SetProfile();
            }
        }

        /// <summary>
        /// The new total is the private coin count plus value, so a negative value subtracts with
        /// no floor; with 100 coins, AddCoins(50, false) fires CoinsChangedEvent(100, 150) and then
        /// stores 150, so listeners still read the old amount during the event.
        /// </summary>
        public void AddCoins(long value, bool silently) {
            long currentAmount = this.profilePrivate.Coins;
            long newAmount = currentAmount + value;
            if (newAmount != this.Coins) {
                if (!silently) {
                    Pool.Observer.FireEvent<CoinsChangedEvent>(new CoinsChangedEvent(this.Coins, newAmount));
                }

                this.profilePrivate.Coins = newAmount;
            }
        }

        /// <summary>
        /// Follows the same order as AddCoins: the event fires first and the cash value is stored
        /// after it.
        /// </summary>
        public void AddCash(long value, bool silently) {
            long currentAmount = this.profilePrivate.Cash;
            long newAmount = currentAmount + value;
            if (newAmount != this.Cash) {
                if (!silently) {
                    Pool.Observer.FireEvent<CashChangedEvent>(new CashChangedEvent(this.Cash, newAmount));
                }

                this.profilePrivate.Cash = newAmount;
            }
        }

        /// <summary>
        /// Unlike coins and cash, Experience is updated before XpChangedEvent fires, so listeners
        /// already see the new value.
        /// </summary>
        public void AddExperience(long value, bool silently) {
            long currentExperience = this.Experience;
            long newAmount = currentExperience + value;
            if (newAmount != this.Experience) {
                long prevXp = this.Experience;
                this.Experience = newAmount;
                if (!silently) {
                    Pool.Observer.FireEvent<XpChangedEvent>(new XpChangedEvent(prevXp, this.Experience));
                }
            }
        }

        /// <summary>
        /// An ID missing from the inventory falls back to the first cue, yet the event still
        /// carries the requested cueID, and the service receives the chosen cue's UserProductID
        /// rather than cueID.
        /// </summary>
        public void SetActiveCue(long cueID) {
            long prevCueID = this.ActiveCueID;
            this.ActiveCueID = cueID;
            this.activeCue = Pool.Model.Inv.GetCue(cueID);
            if (this.activeCue == null) {
                this.activeCue = Pool.Model.Inv.GetCues()[0];
            }

            IGameUserService service = ServiceProvider.Get<IGameUserService>();
            service.SetActiveCueID(this.activeCue.UserProductID, null);

            Pool.Observer.FireEvent<ActiveCueChangedEvent>(new ActiveCueChangedEvent(cueID, prevCueID));
        }

        /// <summary>
        /// The avatar changes locally and AvatarChangedEvent fires at once, whatever the server
        /// replies later.
        /// </summary>
        public void SetGameAvatar(Avatar avatar) {
            PoolAvatar prevAvatar = base.GameAvatar;
            base.GameAvatar = avatar.AvatarProfile;

            IGameUserService service = ServiceProvider.Get<IGameUserService>();

            // On Facebook the service returns a picture URL; only a reply without error replaces
            // base.Avatar and raises PortraitPictureChangedEvent.
            if (network == NetworkType.Facebook) {
                service.SetAvatarWithPicture(avatar.AvatarProfile, avatar.Key, (args) => {
                    if (!args.HasError) {
                        base.Avatar = args.Result.Value;
                        Pool.Observer.FireEvent<PortraitPictureChangedEvent>(new PortraitPictureChangedEvent { Url = base.Avatar });
                    }
                });
            } else {
                service.SetAvatar(avatar.AvatarProfile, null);
            }

            Pool.Observer.FireEvent<AvatarChangedEvent>(new AvatarChangedEvent() { NewAvatar = avatar.AvatarProfile, OldAvatar = prevAvatar });
        }

        public void SetProfile() {
            // The request is written on the service's thread: it gets a copy, which the next setter can't change meanwhile.
            ServiceProvider.Get<IGameUserService>().SetProfile(new UserProfile(base.profile), null);
        }

        /// <summary>
        /// Exceptions are logged and not rethrown, so the constructor, which calls this, does not
        /// fail when the plugin lookup throws.
        /// </summary>
        public void UpdateFriends() {
            try {
                ISocialPlugin<GameFriend> socialPlugin = Drarorel.Plugins.PluginsContainer.GetPlugin<ISocialPlugin<GameFriend>>("plugins.social");
                if (socialPlugin == null) {
                    return;
                }

                // The plugin's list replaces the old one, and FriendsUpdatedEvent fires only after
                // a plugin was found.
                this.friends = socialPlugin.GetFriends("plt2.lobby.v1");

                Pool.Observer.FireEvent<FriendsUpdatedEvent>(new FriendsUpdatedEvent(this.friends));
            } catch (Exception ex) {
                Logger.WriteError(ex, "PoolGameUser.UpdateFriends");
            }
        }

        /// <summary>
        /// Checks for null because the list comes from the plugin and may be null.
        /// </summary>
        public bool IsFriendWith(long friendId) {
            if (this.friends != null) {
                foreach (GameFriend friend in this.friends) {
                    if (friend.UserID == friendId) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Without a session the state is not sent and false is returned, without calling the base
        /// implementation.
        /// </summary>
        public override bool SetState(UserStatus status, string section, CustomTable custom) {
            if (this.SessionID == null) {
                return false;
            }

            return base.SetState(status, section, custom);
        }

        public int UnseenCuesCount() {
            // Gives 0 when there is no profile or no "UnseenCues" key.
            return Pool.Model.Owner.Profile?.GetInt32("UnseenCues", 0) ?? 0;
        }
        
        public void MarkAllCuesSeen() {
            if (Pool.Model.Owner.Profile == null) {
                Pool.Model.Owner.Profile = new UserProfile();
            }
            Pool.Model.Owner.Profile.Add("UnseenCues", 0);
            Pool.Model.Owner.SetProfile();
        }

        public void AddUnseenCue() {
            if (Pool.Model.Owner.Profile == null) {
                Pool.Model.Owner.Profile = new UserProfile();
            }

            // Increments by one, so a count of 2 becomes 3, and the whole profile is sent again.
            Pool.Model.Owner.Profile.Add("UnseenCues", UnseenCuesCount() + 1);
            Pool.Model.Owner.SetProfile();
        }

        public bool HasCompletedTutorial() {
            // The tutorial counts as done when the local flag is set or the owner has played at
            // least one match, so a player with earlier matches on a new device skips it.
            return Drarorel.Context.ContextContainer.LocalSettings.GetBoolean("game", "wonTutorial", false) || Pool.Model.Owner.Stats.MatchesPlayed > 0;
        }

        public void SetTutorialComplete() {
            Drarorel.Context.ContextContainer.LocalSettings.Add("game", "wonTutorial", true);
        }
        
        public void SetLastSelectedStageID(short stageID) {
            Drarorel.Context.ContextContainer.LocalSettings.Add("game", "lastPlayedStageID", stageID);
        }
        
        /// <summary>
        /// Returns 0 until SetLastSelectedStageID has stored a stage on this device.
        /// </summary>
        public short GetLastSelectedStageID() {
            return Drarorel.Context.ContextContainer.LocalSettings.GetInt16("game", "lastPlayedStageID", 0);
        }

        /// <summary>
        /// For a price of 500 coins, an owner with 320 coins is missing 180, and one with 600 coins
        /// is missing 0 because the negative result is raised to zero; any currency other than
        /// coins or cash returns the full price.
        /// </summary>
        public Money CalculateMissingMoney(Money price) {
            long amount = price.Amount;
            if (price.Currency == CurrencyType.Coins) {
                amount -= Pool.Model.Owner.Coins;
            } else if (price.Currency == CurrencyType.Cash) {
                amount -= Pool.Model.Owner.Cash;
            }

            return new Money((int)Math.Max(amount, 0), price.Currency);
        }
    }
}
