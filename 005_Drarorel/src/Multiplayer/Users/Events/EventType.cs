/*
 * Defines the payloads carried by user-related multiplayer events and the table of numeric event
 * codes. Each payload class implements Serializable and IEventData. It writes its fields under
 * fixed string keys in Serialize and reads the same keys back in Deserialize, so a key renamed on
 * one side breaks the other. Constructors with arguments fill an event on the sending side, while
 * the parameterless ones give Deserialize an empty object to fill. EventType holds short codes, a
 * second set of names that alias some of them, and a lookup that turns a code back into text.
 */
using System;
using Drarorel.Collections;
using Drarorel.Principal;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Users.Events {
    [Serializable]
    public sealed class UserChangeEventData<TUser> : Serializable, IEventData where TUser : UserModel, new() {
        #region members

        /// <summary>
        /// Integer code of the action that changed the user; the shape expected in actionData
        /// depends on which action this is.
        /// </summary>
        [Description("actionIDs: {general, registration, bonus, paymentCoins, paymentCompensation, buyProduct, leagueRegister, leaguePrize, bet, trophy")]
        private int actionID;

        /// <summary>
        /// Action-specific detail table, shaped per action as the attribute text shows; together
        /// with user it is the only field with a public setter.
        /// </summary>
        [Description(new string[] {
            "bonus                -> {}",
            "paymentCoins         -> {channelID:\"prsms|bank|supercash|paypal|mopay|zong|...\"}",
            "paymentCompensation  -> {message:\"\"},",
            "buyProduct           -> {productID:\"\",id:0}",
            "leaguePrize          -> {league:{leagueID:0,startTime:0,endTime:0},position:0}",
            "bet                  -> {status:0,bet:2,oppUser:{userID:\"\",nick:\"\"},match:{matchID:\"\",endTime:0,status:\"DNF...\"}} => status:{create|rollback|lost|win}",
            "trophy               -> {activityID:\"\",trophyID:\"\"}" })]
        private CustomTable actionData;
        /// <summary>
        /// Extra table sent alongside actionData; it is written and read but has no property, so
        /// outside code reaches it only through serialization.
        /// </summary>
        private CustomTable actionClientData;
        /// <summary>
        /// The balance deltas are stored as int but exposed as long by CashChange and CoinsChange,
        /// so the widening happens in the getters.
        /// </summary>
        private int cashChange;
        private int coinsChange;
        private TUser user;
        /// <summary>
        /// No constructor sets this table; it stays null until Deserialize reads the "trace" key.
        /// </summary>
        private CustomTable trace;

        #endregion

        #region ctor

        public UserChangeEventData() {

        }

        /// <summary>
        /// Builds an event on the sending side; trace is left null because this constructor takes
        /// no trace argument.
        /// </summary>
        public UserChangeEventData(int actionID, TUser user, CustomTable actionData, CustomTable actionClientData, int cashChange, int coinsChange) {
            this.actionID = actionID;
            this.actionData = actionData;
            this.actionClientData = actionClientData;
            this.cashChange = cashChange;
            this.coinsChange = coinsChange;
            this.user = user;
        }

        #endregion

        #region properties

        public int ActionID {
            get { return actionID; }
        }

        public CustomTable ActionData {
            get { return actionData; }
            set { actionData = value; }
        }

        public long CashChange {
            get { return cashChange; }
        }

        public long CoinsChange {
            get { return coinsChange; }
        }

        public TUser User {
            get { return user; }
            set { user = value; }
        }

        public CustomTable Trace {
            get { return trace; }
        }

        #endregion

        #region interface

        /// <summary>
        /// Writes seven keys that Deserialize reads back under the same names; the two counts go
        /// out as int and are read with ReadInt32 to match.
        /// </summary>
        public override void Serialize(Builder builder) {
            builder.Write("actionID", actionID);
            builder.Write("actionData", actionData);
            builder.Write("actionClientData", actionClientData);
            builder.Write("cashChange", cashChange);
            builder.Write("coinsChange", coinsChange);
            builder.Write("user", user);
            builder.Write("trace", trace);
        }

        public override void Deserialize(Parser parser) {
            actionID = parser.ReadInt32("actionID");
            actionData = parser.ReadTable("actionData", null);
            actionClientData = parser.ReadTable("actionClientData", null);
            cashChange = parser.ReadInt32("cashChange");
            coinsChange = parser.ReadInt32("coinsChange");
            // The user is read back as the concrete TUser chosen by the generic argument, so
            // sender and receiver must use the same user type.
            user = parser.Read<TUser>("user");
            trace = parser.ReadTable("trace", null);
        }

        #endregion

    }

    /// <summary>
    /// Carries no fields: Serialize writes nothing and Deserialize reads nothing, so an instance
    /// holds no data of its own.
    /// </summary>
    [Serializable]
    public class UserChangesEventData : Serializable, IEventData {

        #region ctor

        public UserChangesEventData() {

        }

        #endregion

        #region interface

        public override void Serialize(Builder builder) {
        }

        public override void Deserialize(Parser parser) {
        }

        #endregion

    }

    /// <summary>
    /// Notification payload with a numeric sender, a type string, a data table and display header
    /// and message text; unlike the other payloads here it has no [Serializable] attribute.
    /// </summary>
    public class UserNotificationEventData : Serializable, IEventData {

        protected long sender;
        protected string type;
        protected CustomTable data;
        protected string header;
        protected string message;

        #region ctor

        public UserNotificationEventData() {

        }

        public UserNotificationEventData(long sender, string type, CustomTable data, string header, string message) {
            this.sender = sender;
            this.type = type;
            this.data = data;
            this.header = header;
            this.message = message;
        }

        #endregion

        #region properies

        public string Type {
            get { return type; }
        }

        public string Header {
            get { return header; }
        }

        public string Message {
            get { return message; }
        }

        public CustomTable Data {
            get { return data; }
        }

        public long Sender {
            get { return sender; }
        }

        #endregion

        #region interface

        public override void Serialize(Builder builder) {
            builder.Write("sender", sender);
            builder.Write("type", type);
            builder.Write("data", data);
            builder.Write("header", header);
            builder.Write("message", message);
        }

        /// <summary>
        /// Reads the five keys written by Serialize; sender is read as Int64 to match its long
        /// field.
        /// </summary>
        public override void Deserialize(Parser parser) {
            sender = parser.ReadInt64("sender");
            type = parser.ReadString("type", false);
            data = parser.ReadTable("data", null);
            header = parser.ReadString("header", false);
            message = parser.ReadString("message", false);
        }

        #endregion

    }

    /// <summary>
    /// Both constructors are protected, so only derived classes can create this payload of a user
    /// id and a type string.
    /// </summary>
    [Serializable]
    public class UserNotifyEventData : Serializable, IEventData {

        #region members

        protected long userID;
        protected string type;

        #endregion

        #region ctor

        protected UserNotifyEventData() {

        }

        protected UserNotifyEventData(long userID, string type) {
            this.userID = userID;
            this.type = type;
        }

        #endregion

        #region properties

        public long UserID {
            get { return userID; }
        }

        public string Type {
            get { return type; }
        }

        #endregion

        #region interface

        public override void Serialize(Builder builder) {
            builder.Write("userID", userID);
            builder.Write("type", type);
        }

        public override void Deserialize(Parser parser) {
            userID = parser.ReadInt64("userID");
            type = parser.ReadString("type", false);
        }

        #endregion

    }

    /// <summary>
    /// Reports a user's new state; the state object is written as a nested value and read back with
    /// Read&lt;UserState&gt;.
    /// </summary>
    [Serializable]
    public class UserStateChangeEventData : Serializable, IEventData {

        private long userID;
        private UserState state;

        #region ctor

        public UserStateChangeEventData() {

        }

        public UserStateChangeEventData(long userID, UserState state) {
            this.userID = userID;
            this.state = state;
        }

        #endregion

        #region properties

        public long UserID {
            get { return userID; }
        }

        public UserState State {
            get { return state; }
        }

        #endregion
        #region interface

        public override void Serialize(Builder builder) {
            builder.Write("userID", userID);
            builder.Write("state", state);
        }

        public override void Deserialize(Parser parser) {
            userID = parser.ReadInt64("userID");
            state = parser.Read<UserState>("state");
        }

        #endregion

    }

    /// <summary>
    /// The code values leave gaps, so a new code must not reuse an existing number, and ToString
    /// needs a matching case to print its name.
    /// </summary>
    [Serializable]
    public class EventType {
        public EventType() {
        }

        public const short SESSION_RELEASED = 1;
		public const short MESSAGE = 2;
		public const short DATA = 3;
		public const short TRACE_DESCRIPTOR = 4;
		public const short CUSTOM = 5;
		public const short APPLICATION_MODIFIED = 6;
		public const short GAME_MODIFIED = 7;
		public const short STRINGS_MODIFIED = 8;
		public const short TRACE_MODIFIED = 9;
		public const short CDN_MODIFIED = 10;
		public const short SERVER_LOCATION_MODIFIED = 11;
		public const short USER_STATE_CHANGE = 20;
		public const short USER_CHANGE_PROPS = 21;
        public const short FRIENDS_CHANGED = 22;
        public const short ONLINE_COUNT = 25;
        public const short PAYMENT = 26;
		public const short CHAT_MESSAGES = 40;
		public const short LOBBY = 50;
		public const short ROOM_MESSAGE = 60;
		public const short USER_CHANGE = 70;
		public const short USER_BUY_PRODUCT = 71;
		public const short CLAIM_BONUS = 80;
		public const short USER_NOTIFICATION = 85;
		public const short NOTIFICATION_MESSAGE = 86;
		public const short NOTIFICATION_MESSAGE_STATUS = 87;
		public const short ECHO = 99;

		// The names the game context registers its handlers under.
		public const short SessionReleased = SESSION_RELEASED;
		/// <summary>
		/// Each alias equals the upper-case constant it names, so both spellings compare equal in a
		/// switch; only some codes have an alias.
		/// </summary>
		public const short Message = MESSAGE;
		public const short Data = DATA;
		public const short Custom = CUSTOM;
		public const short ApplicationModified = APPLICATION_MODIFIED;
		public const short GameModified = GAME_MODIFIED;
		public const short StringsModified = STRINGS_MODIFIED;
		public const short TraceModified = TRACE_MODIFIED;
		public const short CdnModified = CDN_MODIFIED;
		public const short Payment = PAYMENT;
		public const short UserStateChange = USER_STATE_CHANGE;
		public const short FriendsChanged = FRIENDS_CHANGED;
		public const short Chat = CHAT_MESSAGES;
		public const short RoomDataEvent = ROOM_MESSAGE;
		public const short UserChange = USER_CHANGE;
		public const short UserProducts = USER_BUY_PRODUCT;
		public const short BonusCollected = CLAIM_BONUS;
		public const short Notification = USER_NOTIFICATION;
		public const short NotificationData = NOTIFICATION_MESSAGE;

		/// <summary>
		/// Instance method rather than an override of object.ToString, so it needs an EventType
		/// instance; it maps each upper-case code to its name and falls back to the number's
		/// digits, e.g. an unlisted code 42 returns "42".
		/// </summary>
		public string ToString(short typeID) {
			switch (typeID) {
				case SESSION_RELEASED:
					return "SESSION_RELEASED";
				case MESSAGE:
					return "MESSAGE";
				case DATA:
					return "DATA";
				case TRACE_DESCRIPTOR:
					return "TRACE_DESCRIPTOR";
				case CUSTOM:
					return "CUSTOM";
				case APPLICATION_MODIFIED:
					return "APPLICATION_MODIFIED";
				case GAME_MODIFIED:
					return "GAME_MODIFIED";
				case STRINGS_MODIFIED:
					return "STRINGS_MODIFIED";
				case TRACE_MODIFIED:
					return "TRACE_MODIFIED";
				case CDN_MODIFIED:
					return "CDN_MODIFIED";
				case USER_STATE_CHANGE:
					return "USER_STATE_CHANGE";
				case USER_CHANGE_PROPS:
					return "USER_CHANGE_PROPS";
				case FRIENDS_CHANGED:
					return "FRIENDS_CHANGED";
				case ONLINE_COUNT:
					return "ONLINE_COUNT";
				case PAYMENT:
					return "PAYMENT";
				case CHAT_MESSAGES:
					return "CHAT_MESSAGES";
				case LOBBY:
					return "LOBBY";
				case ROOM_MESSAGE:
					return "ROOM_MESSAGE";
				case USER_CHANGE:
					return "USER_CHANGE";
				case USER_BUY_PRODUCT:
					return "USER_BUY_PRODUCT";
				case CLAIM_BONUS:
					return "CLAIM_BONUS";
				// The text for this code drops the USER_ prefix, so code 85 prints as
				// "NOTIFICATION".
				case USER_NOTIFICATION:
					return "NOTIFICATION";
				case NOTIFICATION_MESSAGE:
					return "NOTIFICATION_MESSAGE";
				case NOTIFICATION_MESSAGE_STATUS:
					return "NOTIFICATION_MESSAGE_STATUS";
				case ECHO:
					return "ECHO";
				default:
					return typeID.ToString();
			}
		}
    }
}
