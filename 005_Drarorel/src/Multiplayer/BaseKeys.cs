/*
 * Collects several hundred string constants, each naming a key, so code can refer to a key by a
 * compile-time name instead of repeating the literal. There is no state, no method and no call
 * order: every member is a const, which is implicitly static and is read as BaseKeys.Name. Most
 * values are the member name with its first letter lowercased. The exceptions, such as
 * abbreviated, all-lowercase or underscored values, are noted where they occur. The serialization
 * classes that follow write several of the same strings as inline literals, for example "gameKey",
 * "stageID" and "grantAfter", not through these constants, so editing a value here does not change
 * what they write.
 */
using System;
using System.Runtime.CompilerServices;

namespace Drarorel.Multiplayer
{
    /// <summary>
    /// An ordinary non-static class, although it has no instance members. Because const members are
    /// static, a derived class can name any key unqualified, while outside code writes
    /// BaseKeys.Key. Each value is a compile-time constant and is copied into every assembly that
    /// references it, so a changed string reaches other assemblies only after they are rebuilt. The
    /// constants can also serve as switch case labels and as attribute arguments.
    /// </summary>
    public class BaseKeys
    {
        /// <summary>
        /// The naming rule, traced on the first entries: Delivered gives "delivered" and
        /// DebugEnabled gives "debugEnabled", that is, the name with only its first character
        /// lowercased. The rule holds for most entries but not all, so check the literal before
        /// relying on a value guessed from a name.
        /// </summary>
        public const string Delivered = "delivered";
        public const string DebugEnabled = "debugEnabled";
        public const string Rules = "rules";
        public const string Types = "types";
        public const string NotModified = "notModified";
        public const string Children = "children";
        public const string Default = "default";
        public const string ErrorMessage = "errorMessage";
        /// <summary>
        /// Header keeps an uppercase first letter in its value, unlike its neighbours. Plain .NET
        /// string equality and default dictionary comparers are ordinal, so "Header" and "header"
        /// are different keys unless the consuming code compares without regard to case.
        /// </summary>
        public const string Header = "Header";
        /// <summary>
        /// IP lowercases both letters, giving "ip" rather than "iP". RPS ("rps") and ID ("id") are
        /// handled the same way, so for all-capital names the first-letter rule does not predict
        /// the value.
        /// </summary>
        public const string IP = "ip";
        public const string IndexValueTable = "indexValueTable";
        public const string KeyValuesName = "keyValuesName";
        public const string KeyValuesTableCount = "keyValuesTableCount";
        public const string Payload = "payload";
        public const string Request = "request";

        public const string Rid = "rid";

        public const string RootTable = "rootTable";
        public const string StringTree = "stringTree";
        /// <summary>
        /// Anywhere inside this class, a constant named System hides the System namespace by simple
        /// name, because member lookup finds the constant first. Code added here that needs the
        /// namespace must write global::System. Nothing in the class body uses System types by
        /// simple name, so no member is affected.
        /// </summary>
        public const string System = "system";
        public const string Trie = "trie";

        /// <summary>
        /// EventClient is one of the few entries whose value cannot be derived from its name: the
        /// value is the two-character "ec". A text search for "eventClient" therefore finds no key;
        /// search for the constant name or the literal instead.
        /// </summary>
        public const string EventClient = "ec";
        public const string Interval = "interval";
        public const string Translates = "translates";
        public const string SettingKey = "settingKey";

        public const string PaidTime = "paidTime";
        public const string Amount = "amount";
        public const string Money = "money";

        public const string Setting = "setting";
        public const string TraceSettings = "traceSettings";
        public const string CdnSettings = "cdnSettings";
        public const string PaymentProducts = "paymentProducts";
        public const string PaymentSelector = "paymentSelector";
        public const string Sections = "sections";
        /// <summary>
        /// removeTime is one of only two constants whose names start with a lowercase letter, and
        /// it holds exactly the same string as RemoveTime further down. Because both are constants,
        /// they compare equal wherever they are used. Editing one without the other would make the
        /// two names give different keys.
        /// </summary>
        public const string removeTime = "removeTime";
        /// <summary>
        /// sectionID duplicates SectionID further down, and both give "sectionID". Keep the pair
        /// identical, or code that uses one spelling will stop matching code that uses the other.
        /// </summary>
        public const string sectionID = "sectionID";
        public const string Platforms = "platforms";

        public const string Origin = "origin";
        public const string Creator = "creator";
        public const string StageID = "stageID";
        public const string DefaultStageID = "defaultStageID";

        public const string SubCode = "subCode";

        public const string Ban = "ban";
        public const string ForceAccount = "forceAccount";

        /// <summary>
        /// Names ending in ID keep the uppercase ID in their value: PgID gives "pgID" and GuestID
        /// gives "guestID". Only the bare ID constant is fully lowercased, to "id".
        /// </summary>
        public const string PgID = "pgID";

        public const string GuestID = "guestID";

        /// <summary>
        /// Nid has the value "nid", the same literal that ConnectSettingsContext writes and reads
        /// for its NetworkIdentifier field.
        /// </summary>
        public const string Nid = "nid";
        public const string Indexer = "indexer";
        public const string DatabaseSize = "databaseSize";

        /// <summary>
        /// ClientVersion, Props, GameKey and several nearby keys equal the inline literals in
        /// ConnectSettingsContext's Serialize and Deserialize ("clientVersion", "props",
        /// "gameKey"). Those methods do not reference these constants, so the two sides match only
        /// as long as both keep the same text.
        /// </summary>
        public const string ClientVersion = "clientVersion";

        public const string ActionToken = "actionToken";

        public const string Props = "props";
        public const string GameKey = "gameKey";

        public const string Period = "period";
        public const string PeriodOffset = "periodOffset";

        public const string Descriptor = "descriptor";
        public const string DescriptorID = "descriptorID";
        public const string FilterDomains = "filterDomains";
        public const string FilterUserIDs = "filterUserIDs";
        public const string FilterCountries = "filterCountries";
        public const string Descriptors = "descriptors";
        public const string DefaultDescriptorID = "defaultDescriptorID";
        public const string ExcludedKeys = "excludedKeys";

        public const string TicketID = "ticketID";
        public const string ReportID = "reportID";
        public const string Report = "report";
        public const string LastMessageID = "lastMessageID";

        public const string Frozen = "frozen";

        public const string Includes = "includes";
        public const string IncludeToWinnings = "includeToWinnings";

        public const string Entity = "entity";
        public const string Date = "date";
        public const string RPS = "rps";
        public const string Latency = "latency";
        public const string AccessTime = "accessTime";

        public const string ActivityAction = "activityAction";
        public const string Account = "account";
        /// <summary>
        /// Action has the same value as the "action" field that ClaimBonusEventData serializes.
        /// Inside this class the simple name Action denotes this string and hides the System.Action
        /// delegate type brought in by the using directive. Type, Version, Uri and TimeZone below
        /// likewise hide System.Type, System.Version, System.Uri and System.TimeZone within the
        /// class body.
        /// </summary>
        public const string Action = "action";
        public const string Type = "type";
        public const string ActionClientData = "actionClientData";
        public const string ActionData = "actionData";
        public const string ActionID = "actionID";
        public const string ActionIDs = "actionIDs";
        public const string Actions = "actions";
        public const string ActiveChallenges = "activeChallenges";
        public const string ActiveDays = "activeDays";
        public const string ActiveTime = "activeTime";
        public const string ChannelTransID = "channelTransID";
        public const string ChannelDetail = "channelDetail";
        public const string ProductDeal = "productDeal";
        public const string ProductValue = "productValue";
        public const string ProductGroup = "productGroup";
        public const string ProductPriceID = "productPriceID";
        public const string LastChangeID = "lastChangeID";
        public const string PriceID = "priceID";
        public const string ChangeID = "changeID";
        public const string ChannelTime = "channelTime";
        public const string Sale = "sale";
        public const string UniqueID = "uniqueID";
        public const string Revenue = "revenue";
        public const string RevenueRatio = "revenueRatio";
        public const string Activities = "activities";
        public const string Activity = "activity";
        public const string ActivityCommentCounts = "activityCommentCounts";
        public const string ActivityID = "activityID";
        public const string ActivityLevelID = "activityLevelID";
        public const string ActivityLevelModeID = "activityLevelModeID";
        public const string ActivityLevelMode = "activityLevelMode";
        public const string ActivityLevelModeRef = "activityLevelModeRef";
        public const string ActivityProfile = "activityProfile";
        public const string ActivityUserStats = "activityUserStats";
        public const string Address = "address";
        public const string AdminUser = "adminUser";
        public const string Advertisement = "advertisement";
        public const string Allowed = "allowed";
        public const string AllowedForTypes = "allowedForTypes";
        /// <summary>
        /// Alpha2 and Alpha3 keep their digits, giving "alpha2" and "alpha3". The digit is part of
        /// each key, so the two are distinct.
        /// </summary>
        public const string Alpha2 = "alpha2";
        public const string Alpha3 = "alpha3";
        public const string App = "app";
        public const string Apps = "apps";
        public const string AppID = "appID";
        public const string AreaCode = "areaCode";
        public const string Async = "async";
        public const string Attachments = "attachments";
        public const string Avatar = "avatar";
        public const string AvatarProfile = "avatarProfile";
        public const string AvatarInvalidProducts = "avatarInvalidProducts";
        public const string AvgScore = "avgScore";

        public const string LastPaidTime = "lastPaidTime";

        public const string AdFreeTime = "adFreeTime";

        public const string Bank = "bank";

        public const string BaseOnly = "baseOnly";
        public const string BeatenFriends = "beatenFriends";
        public const string BestScore = "bestScore";
        public const string BestScoreTime = "bestScoreTime";
        public const string Bet = "bet";
        public const string LeagueIDs = "leagueIDs";
        public const string BetRank = "betRank";
        public const string Birthdate = "birthdate";
        public const string Blocked = "blocked";
        public const string BlockedID = "blockedID";
        public const string BlockedIDs = "blockedIDs";
        public const string BlockedUntil = "blockedUntil";
        public const string BlockedUserIDs = "blockedUserIDs";
        public const string BlockedUsers = "blockedUsers";
        public const string Blocks = "blocks";
        public const string Bonus = "bonus";
        public const string BonusFree = "bonusFree";
        public const string BonusRandom = "bonusRandom";
        public const string BuddyUserIDs = "buddyUserIDs";
        public const string Capacity = "capacity";
        public const string CapitalCity = "capitalCity";
        public const string Categories = "categories";
        public const string Category = "category";
        public const string CategoryFilters = "categoryFilters";
        public const string CategoryID = "categoryID";
        public const string ChallengeRoom = "challengeRoom";
        public const string Changes = "changes";
        public const string ChannelID = "channelID";
        public const string Channel = "channel";
        public const string Response = "response";
        public const string ChatID = "chatID";
        public const string ChatListeners = "chatListeners";
        public const string ChatRoom = "chatRoom";
        public const string ChallengeID = "challengeID";
        public const string ChallengeListeners = "challengeListeners";
        public const string Chips = "chips";
        public const string City = "city";
        public const string Code = "code";
        public const string CometID = "cometID";
        public const string Comment = "comment";
        public const string CommentCount = "commentCount";
        public const string CommentID = "commentID";
        public const string Comments = "comments";
        public const string Competition = "competition";
        public const string Competitions = "competitions";
        public const string Connect = "connect";
        public const string Continent = "continent";
        public const string Context = "context";
        public const string Copy = "copy";
        public const string Count = "count";
        public const string Countries = "countries";
        public const string Country = "country";
        public const string CountryID = "countryID";
        public const string CreateTime = "createTime";
        public const string Lifetime = "lifetime";
        public const string CurrentLifetime = "currentLifetime";
        public const string CurrentLifetimeDecrease = "currentLifetimeDecrease";
        public const string Created = "created";
        public const string Credits = "credits";
        public const string Currency = "currency";
        public const string Current = "current";
        public const string CurrentID = "currentID";
        public const string CurrentRound = "currentRound";
        public const string Preset = "preset";
        public const string Custom = "custom";
        public const string CustomSource = "customSource";
        public const string Detail = "detail";
        public const string Prize = "prize";
        public const string PrizeUsers = "prizeUsers";
        public const string PrizeGPoints = "prizeGPoints";
        public const string Registration = "registration";
        public const string RegisteredUsers = "registeredUsers";
        public const string Registered = "registered";
        public const string Daily = "daily";
        public const string DailyBonus = "dailyBonus";
        public const string Data = "data";
        public const string DataID = "dataID";
        public const string UserTransIDs = "userTransIDs";
        public const string Days = "days";
        public const string Duration = "duration";
        public const string DefaultModeID = "defaultModeID";
        public const string DefaultPermissions = "defaultPermissions";
        public const string DefaultType = "defaultType";
        public const string Description = "description";
        public const string DescriptionControls = "descriptionControls";
        public const string DescriptionPoints = "descriptionPoints";
        public const string DescriptionShort = "descriptionShort";
        public const string Developer = "developer";
        public const string DeveloperID = "developerID";
        public const string Developers = "developers";
        public const string DeveloperPayload = "developerPayload";
        public const string Device = "device";
        public const string DeviceID = "deviceID";
        public const string Devices = "devices";
        public const string Disabled = "disabled";
        public const string Distance = "distance";
        public const string Domain = "domain";
        public const string DomainID = "domainID";
        public const string DomainUrl = "domainUrl";
        public const string Domains = "domains";
        public const string Draws = "draws";
        public const string DuelDraws = "duelDraws";
        public const string DuelID = "duelID";
        public const string DuelIDs = "duelIDs";
        public const string DuelLeft = "duelLeft";
        public const string DuelLosts = "duelLosts";
        public const string DuelWins = "duelWins";
        public const string DuelLost = "duelLost";
        public const string DuelWon = "duelWon";
        public const string DuelDraw = "duelDraw";
        public const string Duels = "duels";
        public const string DuelsStarted = "duelsStarted";
        public const string DuelsPerDay = "duelsPerDay";
        public const string Editor = "editor";
        public const string Elo = "elo";
        public const string Email = "email";
        public const string Emotion = "emotion";
        public const string Enabled = "enabled";
        public const string EndTime = "endTime";
        public const string Entries = "entries";
        public const string Error = "error";
        public const string ErrorDetail = "errorDetail";
        public const string Evaluated = "evaluated";
        public const string EventID = "eventID";
        public const string Events = "events";
        public const string EventServer = "eventServer";
        public const string UserServer = "userServer";
        public const string EventServerID = "eventServerID";
        public const string EventServerTimeout = "eventServerTimeout";
        public const string EventServerUrl = "eventServerUrl";
        public const string ExResult = "exResult";
        public const string Exists = "exists";
        public const string Expired = "expired";
        public const string Expiration = "expiration";
        public const string ExpireTime = "expireTime";
        public const string ExplicitBegin = "explicitBegin";
        public const string ExplicitEnd = "explicitEnd";
        public const string Fee = "fee";
        public const string Filters = "filters";
        public const string Filter = "filter";
        public const string FirstLogin = "firstLogin";
        public const string Flags = "flags";
        public const string Free = "free";
        public const string FreeForTypes = "freeForTypes";
        public const string FreeProductIDs = "freeProductIDs";
        public const string ProductIDs = "productIDs";
        public const string Frequency = "frequency";
        public const string Friend = "friend";
        public const string FriendID = "friendID";
        public const string FriendIDs = "friendIDs";
        public const string FriendUserIDs = "friendUserIDs";
        public const string Friends = "friends";
        public const string FriendsAdded = "friendsAdded";
        public const string From = "from";
        public const string FromGPoints = "fromGPoints";
        public const string FromCoins = "fromCoins";
        public const string FromRank = "fromRank";
        public const string FromUserID = "fromUserID";
        public const string FromWinnings = "fromWinnings";
        /// <summary>
        /// GCash and GPoints lowercase the whole leading capital pair, giving "gcash" and
        /// "gpoints". The keys built on them follow the same pattern ("gpointsChange",
        /// "gpointsTotal"), so a value guessed from the name, such as "gCash", would not match.
        /// </summary>
        public const string GCash = "gcash";
        public const string GPoints = "gpoints";
        public const string GPointsChange = "gpointsChange";
        public const string GPointsLosts = "gpointsLosts";
        public const string GPointsTotal = "gpointsTotal";
        public const string CoinsWon = "coinsWon";
        public const string GPointsStats = "gpointsStats";
        public const string CoinsStats = "coinsStats";
        public const string Game = "game";
        public const string GameID = "gameID";
        public const string GameIDs = "gameIDs";
        public const string GamePackageKey = "gamePackageKey";
        public const string Gameplay = "gameplay";
        public const string Games = "games";
        public const string DrarorelRating = "drarorelRating";
        public const string Gender = "gender";
        public const string GiftID = "giftID";
        public const string AvatarID = "avatarID";
        public const string SourceUrl = "sourceUrl";
        public const string Group = "group";
        public const string GroupID = "groupID";
        public const string Groups = "groups";
        public const string HighScore = "highScore";
        /// <summary>
        /// ID is the plain "id" and does not follow the suffix pattern: as a suffix, ID stays
        /// uppercase, so UserID gives "userID".
        /// </summary>
        public const string ID = "id";
        public const string Identity = "identity";
        public const string Image = "image";
        public const string ImageUrl = "imageUrl";
        public const string Images = "images";
        public const string Index = "index";
        public const string Indexing = "indexing";
        public const string Info = "info";
        public const string InsertUserID = "insertUserID";
        public const string InvalidProperies = "invalidProperies";
        public const string IpAddress = "ipAddress";
        public const string IsFriends = "isFriends";
        public const string IsManager = "isManager";
        public const string IsWinner = "isWinner";
        public const string Items = "items";
        public const string ItemCount = "itemCount";
        public const string Item = "item";
        public const string Owner = "owner";
        public const string ItemsByUserIDs = "itemsByUserIDs";
        public const string Join = "join";
        public const string JoinRoomID = "joinRoomID";
        public const string JoinUserID = "joinUserID";
        public const string JoinUserRoomID = "joinUserRoomID";
        public const string Key = "key";
        public const string KeyPrev = "keyPrev";
        public const string Keys = "keys";
        public const string Language = "language";
        public const string LanguageResources = "languageResources";
        public const string Languages = "languages";
        public const string Latitude = "latitude";
        public const string League = "league";
        public const string LeaveMode = "leaveMode";
        public const string LeagueID = "leagueID";
        public const string LeagueRound = "leagueRound";
        /// <summary>
        /// League_previous keeps the underscore and lowercases the first letter after it, giving
        /// "league_previous". Location_Home below does the same and gives "location_home".
        /// </summary>
        public const string League_previous = "league_previous";
        public const string UseCDN = "useCDN";
        public const string Left = "left";
        public const string LevelID = "levelID";
        public const string Level = "level";
        public const string LevelIDs = "levelIDs";
        public const string SectionModeID = "sectionModeID";
        public const string LevelRank = "levelRank";
        public const string Levels = "levels";
        public const string LinkedGames = "linkedGames";
        public const string Listeners = "listeners";
        public const string Lobby = "lobby";
        public const string LobbyID = "lobbyID";
        public const string LobbyRequest = "lobbyRequest";
        public const string Location = "location";
        public const string LocationID = "locationID";
        public const string Location_Home = "location_home";
        public const string Locked = "locked";
        public const string Longitude = "longitude";
        public const string Losts = "losts";
        public const string ManagerUserID = "managerUserID";
        public const string Match = "match";
        public const string MatchID = "matchID";
        public const string MatchCount = "matchCount";
        public const string MatchCounts = "matchCounts";
        public const string MatchResultType = "matchResultType";
        public const string MatchTimeLimit = "matchTimeLimit";
        public const string Matches = "matches";
        public const string MatureRating = "matureRating";
        public const string MatureRatingID = "matureRatingID";
        public const string Max = "max";
        public const string MerchantID = "merchantID";
        public const string Message = "message";
        public const string MessageID = "messageID";
        public const string Messages = "messages";
        public const string Meta = "meta";
        public const string Method = "method";
        public const string Min = "min";
        public const string Mobile = "mobile";
        public const string ModeID = "modeID";
        public const string Modes = "modes";
        public const string Modified = "modified";
        public const string ModifyTime = "modifyTime";
        public const string Monthly = "monthly";
        public const string Msisdn = "msisdn";
        public const string Name = "name";
        public const string Network = "network";
        public const string NetworkFriends = "networkFriends";
        public const string NetworkID = "networkID";
        public const string NetworkType = "networkType";
        public const string Next = "next";
        public const string NextDailyBonus = "nextDailyBonus";
        public const string HappyHour = "happyHour";
        public const string PracticeRemainingTime = "practiceRemainingTime";
        public const string Nick = "nick";
        public const string Nodes = "nodes";
        public const string Note = "note";
        public const string NotifyError = "notifyError";
        public const string OnlineCount = "onlineCount";
        public const string OnlineUsers = "onlineUsers";
        public const string OppUser = "oppUser";
        /// <summary>
        /// The Opp_ entries lowercase the prefix, keep the underscore and keep any ID suffix in
        /// capitals: Opp_UserID gives "opp_userID" and Opp_Score gives "opp_score". They are
        /// separate keys from their unprefixed counterparts, such as UserID and Score.
        /// </summary>
        public const string Opp_DuelID = "opp_duelID";
        public const string Opp_Score = "opp_score";
        public const string Opp_Status = "opp_status";
        public const string Opp_User = "opp_user";
        public const string Opp_UserID = "opp_userID";
        public const string Order = "order";
        public const string OrderID = "orderID";
        public const string Overall = "overall";
        public const string Paid = "paid";
        public const string Partner = "partner";
        public const string Parameters = "parameters";
        public const string Password = "password";
        /// <summary>
        /// Payed and Paid are separate keys, "payed" and "paid". Reading under one will not find
        /// data stored under the other.
        /// </summary>
        public const string Payed = "payed";
        public const string Payments = "payments";
        public const string PermissionAllowed = "permissionAllowed";
        public const string Permissions = "permissions";
        public const string PlayerLikes = "playerLikes";
        public const string Players = "players";
        public const string PlayersOnline = "playersOnline";
        public const string PlayersPerDay = "playersPerDay";
        public const string Plugins = "plugins";
        public const string Points = "points";
        public const string PollIDs = "pollIDs";
        public const string Polls = "polls";
        public const string Position = "position";
        public const string PremiumDays = "premiumDays";
        public const string PremiumUntil = "premiumUntil";
        public const string PrepaidTime = "prepaidTime";
        public const string Previous = "previous";
        public const string Price = "price";
        /// <summary>
        /// PriceGCash and PriceGPoints put into their values an underscore that the member names
        /// lack ("price_gcash", "price_gpoints"). They therefore differ from a camelCase form such
        /// as "priceGCash".
        /// </summary>
        public const string PriceGCash = "price_gcash";
        public const string PriceGPoints = "price_gpoints";
        public const string Cash = "cash";
        public const string DealID = "dealID";
        public const string Deal = "deal";
        public const string ParentDealID = "parentDealID";
        public const string Deals = "deals";
        public const string Coins = "coins";
        public const string CoinsChange = "coinsChange";
        public const string CashChange = "cashChange";
        public const string Closed = "closed";
        public const string Client = "client";
        public const string Connection = "connection";
        public const string Connected = "connected";
        public const string StartingPlayer = "startingPlayer";
        public const string Prices = "prices";
        public const string Priority = "priority";
        public const string ProDays = "proDays";
        public const string ProOnly = "proOnly";
        public const string ProcessInfo = "processInfo";
        public const string Product = "product";
        public const string ProductID = "productID";
        public const string Products = "products";
        public const string Profile = "profile";
        public const string ProfilePrivate = "profilePrivate";
        public const string Properties = "properties";
        public const string PropertiesEx = "propertiesEx";
        public const string Provider = "provider";
        public const string ProviderID = "providerID";
        public const string Query = "query";
        public const string MaxRank = "maxRank";
        public const string Rank = "rank";
        public const string Rating = "rating";
        public const string RatingCount = "ratingCount";
        public const string Reason = "reason";
        public const string Recipient = "recipient";
        public const string Refunded = "refunded";
        public const string Region = "region";
        public const string RelatedGames = "relatedGames";
        public const string Remote = "remote";
        public const string RemoveAdminUser = "removeAdminUser";
        public const string RemoveFlags = "removeFlags";
        public const string Removed = "removed";
        public const string Removes = "removes";
        public const string Reputation = "reputation";
        public const string RequiredVerify = "requiredVerify";
        public const string ResourceID = "resourceID";
        public const string Resources = "resources";
        public const string Result = "result";
        public const string Results = "results";
        public const string Reused = "reused";
        public const string Role = "role";
        public const string Room = "room";
        public const string RoomServerUrl = "roomServerUrl";
        public const string RoomServer = "roomServer";
        public const string RoomHeader = "roomHeader";
        public const string RoomID = "roomID";
        public const string RoomProfile = "roomProfile";
        public const string RoomRole = "roomRole";
        public const string RoomStatus = "roomStatus";
        public const string Rooms = "rooms";
        public const string Root = "root";
        public const string RootUrl = "rootUrl";
        public const string Round = "round";
        public const string RoundMaxDuels = "roundMaxDuels";
        public const string Rounds = "rounds";
        public const string Sanction = "sanction";
        public const string Score = "score";
        public const string Scores = "scores";

        /// <summary>
        /// SDK and SDK_Cache keep their uppercase letters and their underscore unchanged in the
        /// value. SDK_ProviderSettings drops the prefix entirely and gives "providerSettings", so
        /// code that filters keys by an "SDK" prefix would match the first two but not the third.
        /// </summary>
        public const string SDK = "SDK";
        public const string SDK_Cache = "SDK_Cache";
        public const string SDK_ProviderSettings = "providerSettings";

        public const string Secret = "secret";
        public const string Seed = "seed";

        public const string SentTime = "sentTime";

        public const string Server = "server";
        public const string DefaultServer = "defaultServer";
        public const string StorageID = "storageID";
        public const string ServerUrls = "serverUrls";
        public const string Servers = "servers";

        public const string Service = "service";
        public const string Session = "session";
        public const string SessionID = "sessionID";
        public const string SessionItems = "sessionItems";


        /// <summary>
        /// Settings ("settings") and Setting ("setting") are distinct keys that differ only by the
        /// final s. The same singular and plural pairing recurs throughout, as in Product/Products
        /// and Room/Rooms, so pick the exact constant rather than editing a string.
        /// </summary>
        public const string Settings = "settings";
        public const string Signature = "signature";
        public const string Standing = "standing";
        public const string StartTime = "startTime";
        public const string State = "state";
        public const string StateVersion = "stateVersion";
        public const string StatsOverall = "statsOverall";
        public const string StatsDaily = "statsDaily";
        public const string StatsMonthly = "statsMonthly";
        public const string StatsWeekly = "statsWeekly";
        public const string Status = "status";
        public const string Stored = "stored";
        public const string Success = "success";
        public const string Surname = "surname";
        public const string Table = "table";
        public const string TagGroup = "tagGroup";
        public const string TagGroupID = "tagGroupID";
        public const string TagGroups = "tagGroups";
        public const string TagID = "tagID";
        public const string Tags = "tags";
        public const string Text = "text";
        public const string Time = "time";
        public const string Local = "local";
        public const string LocalTime = "localTime";
        public const string LocalDate = "localDate";
        public const string TimeZone = "timeZone";
        public const string Timeout = "timeout";
        public const string Title = "title";
        public const string To = "to";
        public const string Token = "token";
        public const string Tokens = "tokens";
        public const string TokenID = "tokenID";
        public const string Top = "top";
        public const string Total = "total";
        public const string TotalCount = "totalCount";
        public const string Tournament = "tournament";
        public const string Trans = "trans";
        public const string TransID = "transID";
        public const string Transaction = "transaction";
        public const string TransactionID = "transactionID";
        public const string Transactions = "transactions";
        public const string Trophies = "trophies";
        public const string Trophy = "trophy";
        public const string TrophyCount = "trophyCount";
        public const string TrophyID = "trophyID";
        public const string TrophyIDs = "trophyIDs";
        public const string TurnID = "turnID";
        /// <summary>
        /// Uri and Url are two distinct keys, "uri" and "url".
        /// </summary>
        public const string Uri = "uri";
        public const string Url = "url";
        public const string Ping = "ping";
        public const string User = "user";
        public const string LoginID = "loginID";
        public const string Mode = "mode";
        public const string Trace = "trace";
        public const string Cdn = "cdn";

        public const string AdminID = "adminID";

        public const string UserAction = "userAction";
        public const string UserActivity = "userActivity";
        public const string UserActionToken = "userActionToken";
        public const string UserBlocked = "userBlocked";
        public const string UserBonus = "userBonus";
        public const string UserCount = "userCount";
        public const string UserDefined = "userDefined";
        public const string UserID = "userID";
        public const string UserIDs = "userIDs";
        public const string UserIsManager = "userIsManager";
        public const string UserPermissions = "userPermissions";
        public const string UserPermissionsChanged = "userPermissionsChanged";
        public const string UserPoints = "userPoints";
        public const string UserPrivateProfile = "userPrivateProfile";
        public const string UserProduct = "userProduct";
        public const string UserRating = "userRating";
        public const string UserRatingCount = "userRatingCount";
        public const string UserServerUrl = "userServerUrl";

        public const string Users = "users";
        public const string UsersByIpAddress = "usersByIpAddress";
        public const string UsersCount = "usersCount";

        public const string ValidFrom = "validFrom";
        public const string ValidTo = "validTo";
        public const string Value = "value";
        public const string ValueMax = "valueMax";
        public const string Values = "values";
        public const string Verified = "verified";
        public const string Version = "version";
        public const string Viewer = "viewer";
        public const string VoteID = "voteID";
        public const string Warning = "warning";
        public const string Weekly = "weekly";
        public const string Width = "width";
        public const string Winnings = "winnings";
        public const string Wins = "wins";
        public const string Won = "won";
        /// <summary>
        /// Lost ("lost") is distinct from Losts ("losts"), just as DuelLost is distinct from
        /// DuelLosts; each pair names two different keys.
        /// </summary>
        public const string Lost = "lost";
        /// <summary>
        /// GrantAfter is "grantAfter", the same text that ClaimBonusEventData uses for its delay
        /// field. There it is written as a separate literal, not through this constant.
        /// </summary>
        public const string GrantAfter = "grantAfter";
        public const string Critical = "critical";
        public const string Platform = "platform";
        public const string Replay = "replay";
        /// <summary>
        /// RemoveTime and SectionID repeat the values of removeTime and sectionID declared earlier.
        /// Callers may use either spelling, and both must hold the same string for them to agree.
        /// </summary>
        public const string RemoveTime = "removeTime";
        public const string SectionID = "sectionID";
        public const string GameProfile = "gameProfile";
        public const string GameProfileID = "gameProfileID";
        public const string ScoreProfile = "scoreProfile";
        public const string ScoreProfileID = "scoreProfileID";
        public const string MatchProfile = "matchProfile";
        public const string MatchProfileID = "matchProfileID";

        public const string Purchase = "purchase";
        public const string Strings = "strings";

        public const string DeviceInfo = "deviceInfo";
        public const string Consume = "consume";

        public const string AnalyticsIdentifier = "analyticsIdentifier";
        public const string ForceRollback = "forceRollback";

        /// <summary>
        /// Clear is the last key. New constants can go anywhere in the class, since member order
        /// does not affect const values. A new value equal to an existing one creates another pair
        /// of names for one key, like RemoveTime and removeTime.
        /// </summary>
        public const string Clear = "clear";
    }
}
