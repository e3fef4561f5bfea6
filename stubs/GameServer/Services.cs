// Stands in for the game's server: the service methods the client calls, answered from in-memory state and
// the content data file. Every body is written with its keys in the order of the client class's Deserialize.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class Player
    {
        public long ID, Coins, Cash, Experience, ActiveCueID, Attractivity;
        public int Level = 1, Stars;
        /// <summary>The UserStatus the player's client last set (Channel.SetState); Offline (1) until then.</summary>
        public int Status = 1;
        /// <summary>What the server counts of the player's ended matches (GameUserStats).</summary>
        public int MatchesPlayed, MatchesWon;
        public long BestMatchXp, WinningsCoins, WinningsCash;
        public string Nick, AvatarName, NotificationToken, Token = Guid.NewGuid().ToString("N");
        /// <summary>The Facebook account linked to this player (null for a guest's own account).</summary>
        public string FacebookID;
        public JsonObject Avatar, Profile = new JsonObject(), Properties = new JsonObject(), WheelWin, FreeCoins;
        /// <summary>When the club's coins lie again after a pick-up.</summary>
        public DateTime FreeCoinsAt;
        public int Platform;
        public long Since = Server.Now();
        /// <summary>The daily challenge: its day, each task's count, whether its reward was paid, the calendar's day.</summary>
        public DateTime ChallengeDay;
        public readonly Dictionary<string, int> ChallengeCounts = new Dictionary<string, int>();
        public bool ChallengeDone;
        public int CalendarDay;
        public readonly List<JsonObject> Products = new List<JsonObject>();
        public readonly SortedSet<long> Friends = new SortedSet<long>();
        /// <summary>The offer screens the client confirmed showing.</summary>
        public readonly HashSet<long> OffersShown = new HashSet<long>();
        public Server.Session Session;
    }

    public sealed partial class Server
    {
        private readonly Dictionary<long, Player> players = new Dictionary<long, Player>();
        private long nextUserID = 1000, nextProductID = 1;
        private const int PowerGuest = 2, Facebook = 6;
        /// <summary>ConnectSettingsFlags.AccountNetworkForceLink; ConnectStatusType.RequireForceNetworkAccountLink.</summary>
        private const int NetworkForceLink = 4, RequireLink = 22;

        private JsonNode Data(string key) { return content[key] == null ? new JsonArray() : content[key].DeepClone(); }

        private Player NewPlayer(long id)
        {
            JsonObject start = content["newUser"].AsObject();
            Player p = new Player { ID = id, Nick = "Guest" + id, Coins = (long)start["coins"], Cash = (long)start["cash"], Avatar = start["gameAvatar"].DeepClone().AsObject(),
                FreeCoins = content["freeCoins"]["positions"].DeepClone().AsObject() };
            players[id] = p;
            foreach (JsonNode f in content["friends"].AsArray()) p.Friends.Add((long)f["userID"]);
            // A new player starts owning the content's starting products, the first of them (a cue) in hand.
            foreach (JsonNode productID in start["products"].AsArray()) Own(p, (long)productID);
            p.ActiveCueID = p.Products.Count > 0 ? (long)p.Products[0]["id"] : 0;
            return p;
        }

        /// <summary>The player a guest's nid {network PowerGuest, networkID, token} names, else null.</summary>
        private Player Guest(JsonObject nid)
        {
            long id;
            return nid != null && (int?)nid["network"] == PowerGuest && long.TryParse((string)nid["networkID"], out id) && players.ContainsKey(id) && players[id].Token == (string)nid["token"]
                ? players[id] : null;
        }

        private Player Find(long id)
        {
            Player p;
            if (!players.TryGetValue(id, out p)) throw new ServiceException("no user " + id);
            return p;
        }

        /// <summary>The country of a user's location (GeoLocation), which the server takes from the user's address: this one's users all
        /// connect from this machine, which it can't place, so it is the client's own code of an unknown country (UserBase.GeoLocationAlpha3).</summary>
        private const string UnknownCountry = "UNK";

        /// <summary>UserBase, then User (full), then GameUser (game) fields: the client's key order. A player's name (what a friend
        /// list shows) is its nick; its state the status its client set, offline while it has no session.</summary>
        public JsonObject UserJson(Player p, bool full, bool game)
        {
            JsonObject u = new JsonObject { ["userID"] = p.ID, ["identity"] = p.ID.ToString(), ["type"] = p.FacebookID == null ? PowerGuest : Facebook, ["nick"] = p.Nick, ["name"] = p.Nick, ["avatar"] = p.AvatarName,
                ["location"] = new JsonObject { ["country"] = UnknownCountry }, ["state"] = new JsonObject { ["status"] = p.Session == null ? 1 : p.Status } };
            if (!full) return u;
            // The platform the player connected from, with its one UserPlatform {type, createTime, accessTime, activeTime, activeDays, profile}.
            u["platform"] = p.Platform;
            u["platforms"] = new JsonArray(new JsonObject { ["type"] = p.Platform, ["createTime"] = p.Since, ["accessTime"] = Now(), ["activeTime"] = 0, ["activeDays"] = 1 });
            u["profile"] = p.Profile.DeepClone();
            u["profilePrivate"] = new JsonObject { ["cash"] = p.Cash, ["coins"] = p.Coins, ["friends"] = new JsonArray(p.Friends.Select(f => (JsonNode)f).ToArray()) };
            if (!game) return u;
            // UserModel's products (from protocol 40100), then GameUser's fields.
            u["products"] = new JsonArray(p.Products.Select(o => o.DeepClone()).ToArray());
            u["gameAvatar"] = p.Avatar.DeepClone();
            u["experience"] = p.Experience;
            u["level"] = p.Level;
            u["rank"] = Rank(p);
            u["stars"] = p.Stars;
            u["club"] = new JsonObject();
            u["stats"] = Stats(p);
            u["activeCueID"] = p.ActiveCueID;
            u["attractivity"] = p.Attractivity;
            u["freeCoinsState"] = FreeCoinsState(p);
            return u;
        }

        /// <summary>The highest of the content's ranks (PlayerRank {id, .., l}) whose level the player has reached; 0 without ranks.</summary>
        private short Rank(Player p)
        {
            JsonNode rank = Data("ranks").AsArray().Where(r => (int)r["l"] <= p.Level).OrderBy(r => (int)r["l"]).LastOrDefault();
            return rank == null ? (short)0 : (short)rank["id"];
        }

        /// <summary>GameUserStats in its Deserialize order; what the server doesn't judge (balls, scores, stars) stays at a new player's zero.</summary>
        private static JsonObject Stats(Player p)
        {
            return new JsonObject { ["winPercentage"] = p.MatchesPlayed == 0 ? 0f : 100f * p.MatchesWon / p.MatchesPlayed, ["avgBallStreak"] = 0f, ["avgScore"] = 0f,
                ["bestScore"] = new JsonObject { ["cueID"] = 0, ["time"] = 0, ["score"] = 0 }, ["avgStars"] = 0f, ["ballsPotted"] = 0,
                ["matchesPlayed"] = p.MatchesPlayed, ["matchesWon"] = p.MatchesWon, ["bestBallStrike"] = 0, ["bestMatchXp"] = p.BestMatchXp,
                ["clubValue"] = 0, ["winningsCoins"] = p.WinningsCoins, ["winningsCash"] = p.WinningsCash };
        }

        /// <summary>FreeCoinsState {isFull, nextCoinsInSeconds, nextAmount, coinsOnPositions [{name, value}]}: the coins still lying in the club.</summary>
        private JsonObject FreeCoinsState(Player p)
        {
            RefillFreeCoins(p);
            JsonArray lying = new JsonArray(p.FreeCoins.Select(x => (JsonNode)new JsonObject { ["name"] = x.Key, ["value"] = x.Value.DeepClone() }).ToArray());
            return new JsonObject { ["isFull"] = p.FreeCoins.Count == content["freeCoins"]["positions"].AsObject().Count,
                ["nextCoinsInSeconds"] = (long)Math.Max(0, Math.Ceiling((p.FreeCoinsAt - DateTime.UtcNow).TotalSeconds)),
                ["nextAmount"] = content["freeCoins"]["positions"].AsObject().Sum(x => (long)x.Value), ["coinsOnPositions"] = lying };
        }

        /// <summary>Picks up the coins lying on one position (all of them for null).</summary>
        private long CollectFreeCoins(Player p, string position)
        {
            if (position != null && !p.FreeCoins.ContainsKey(position)) throw new ServiceException("no coins on " + position);
            long coins = 0;
            foreach (string name in p.FreeCoins.Select(x => x.Key).Where(n => position == null || n == position).ToList())
            {
                coins += (long)p.FreeCoins[name];
                p.FreeCoins.Remove(name);
            }
            p.Coins += coins;
            if (p.FreeCoinsAt <= DateTime.UtcNow) p.FreeCoinsAt = DateTime.UtcNow.AddSeconds((int)content["freeCoins"]["refillSeconds"]);
            PushUserChange(p, ActFreeCoin, 0, coins);
            return coins;
        }

        /// <summary>Event 70's actionIDs, as the client's ActionToReason reads them.</summary>
        public const int ActBet = 5, ActBuy = 30, ActSell = 41, ActRecharge = 42, ActWheel = 101, ActCards = 102, ActLevelUp = 103, ActFreeCoin = 104,
            ActMinigameEntry = 105, ActWin = 106, ActDailyChallenge = 110;

        /// <summary>Event 70 (UserChange): {actionID, actionData, cashChange, coinsChange, user}.</summary>
        public void PushUserChange(Player p, int actionID, long cashChange, long coinsChange)
        {
            Push(p.Session, Drarorel.Multiplayer.Users.Events.EventType.UserChange, new JsonObject { ["actionID"] = actionID, ["cashChange"] = cashChange, ["coinsChange"] = coinsChange, ["user"] = UserJson(p, true, true) });
        }

        /// <summary>Moves coins (currency 1) or cash (2); refuses what the player can't pay.</summary>
        private void Pay(Player p, int currency, long amount)
        {
            if (currency == 1 && p.Coins >= amount) p.Coins -= amount;
            else if (currency == 2 && p.Cash >= amount) p.Cash -= amount;
            else throw new ServiceException("not enough " + (currency == 2 ? "cash" : "coins"));
        }

        private JsonObject GameProduct(long productID)
        {
            foreach (JsonNode n in content["game"]["products"]["value"].AsArray())
            {
                if ((long)n["id"] == productID) return n.AsObject();
            }
            throw new ServiceException("no product " + productID);
        }

        /// <summary>The content's game products in GameProduct's order at the wire's version: from protocol 40100 a product's amount
        /// (what it adds to a wallet; nothing, unless the content says) stands before its profile.</summary>
        private void VersionProducts()
        {
            foreach (JsonNode n in content["game"]["products"]["value"].AsArray())
                if (!n.AsObject().ContainsKey("amount")) n.AsObject().Insert(n.AsObject().IndexOf("profile"), "amount", 0);
        }

        private JsonObject OwnedProduct(Player p, long id)
        {
            JsonObject owned = p.Products.FirstOrDefault(o => (long)o["id"] == id);
            if (owned == null) throw new ServiceException("no owned product " + id);
            return owned;
        }

        /// <summary>The price of one deal ("buy", "sell", "recharge") of a game product: {amount, currency}.</summary>
        private JsonObject Price(long productID, string deal)
        {
            JsonNode price = GameProduct(productID)["prices"].AsArray().FirstOrDefault(x => (string)x["dealID"] == deal && (bool?)x["enabled"] != false);
            if (price == null) throw new ServiceException("no deal " + deal + " for product " + productID);
            return price["value"].AsObject();
        }

        /// <summary>Credits (sign 1) or charges (sign -1, refused when it can't be paid) a price, and tells the client (event 70).</summary>
        private void Move(Player p, JsonObject price, int sign, int actionID)
        {
            long amount = (long)price["amount"];
            bool cash = (int)price["currency"] == 2;
            if (sign < 0) Pay(p, cash ? 2 : 1, amount);
            else if (cash) p.Cash += amount;
            else p.Coins += amount;
            PushUserChange(p, actionID, cash ? sign * amount : 0, cash ? 0 : sign * amount);
        }

        /// <summary>Product.Buy: the deal's price is paid, then the player owns the product (a UserProduct {id, productID, createTime,
        /// origin, current, profile}): its origin and current value are the product's lifetime, its profile the product's own stats.</summary>
        public JsonObject Buy(Player p, long productID, string deal)
        {
            JsonObject price = Price(productID, deal ?? "buy");
            Move(p, price, -1, ActBuy);
            JsonObject owned = Own(p, Unpack(productID));
            Collected(p, productID);
            return new JsonObject { ["product"] = owned.DeepClone() };
        }

        private JsonObject Own(Player p, long productID)
        {
            JsonObject product = GameProduct(productID);
            long lifetime = (long?)product["lifetime"] ?? 0;
            JsonObject owned = new JsonObject { ["id"] = nextProductID++, ["productID"] = productID, ["createTime"] = Now(), ["origin"] = lifetime, ["current"] = lifetime,
                ["profile"] = new JsonObject { ["specificProfile"] = product["profile"]?.DeepClone() ?? new JsonObject() } };
            p.Products.Add(owned);
            return owned;
        }

        /// <summary>ProductStore.Perform: a real-money payment is never verified here, so it answers unpaid.</summary>
        public static JsonObject Unpaid()
        {
            return new JsonObject { ["data"] = new JsonObject { ["consume"] = false, ["delivered"] = false, ["forceRollback"] = true, ["error"] = "payment not verified" } };
        }

        private void RegisterServices()
        {
            methods["Application.NextGuestID"] = c => new JsonObject { ["value"] = NewPlayer(++nextUserID).ID };
            VersionProducts();
            methods["Application.GetGame"] = c => Data("game");
            methods["Application.GetStrings"] = c => new JsonObject { ["key"] = "strings", ["version"] = 1, ["value"] = Data("strings") };
            methods["Application.GetTrace"] = c => new JsonObject { ["key"] = "trace", ["version"] = 1, ["value"] = new JsonObject() };
            methods["Tracing.GetDescriptor"] = c => new JsonObject();
            methods["Application.GetCountries"] = c => new JsonArray();
            methods["Application.GetOnlineCounter"] = c => new JsonObject { ["name"] = "online", ["value"] = sessions.Count };
            methods["Channel.Connect"] = c =>
            {
                JsonObject nid = c.Table(0), ctx = c.Table(1);
                bool facebook = (int?)nid["network"] == Facebook;
                Player p;
                if (facebook)
                {
                    // A Facebook account logs in to its player. An unknown one is first answered that it needs linking; the client
                    // then connects again with the force-link flag and its guest's nid ("pairing"), and the guest's account takes it
                    // (a new player does when there is no unlinked guest).
                    p = players.Values.FirstOrDefault(x => x.FacebookID == (string)nid["networkID"]);
                    if (p == null)
                    {
                        if ((((int?)ctx["flags"] ?? 0) & NetworkForceLink) == 0)
                        {
                            return new JsonObject { ["state"] = new JsonObject { ["status"] = RequireLink, ["code"] = 0, ["subCode"] = 0, ["message"] = "the Facebook account is not linked" } };
                        }
                        p = Guest(ctx["nid"] as JsonObject);
                        if (p == null || p.FacebookID != null) p = NewPlayer(++nextUserID);
                        p.FacebookID = (string)nid["networkID"];
                    }
                }
                else
                {
                    // A guest's nid, else the guest id the client was given; an account that Facebook has taken is no guest's any more.
                    p = Guest(nid);
                    long id = ctx["guestID"] == null ? 0 : (long)ctx["guestID"];
                    if (p == null) p = players.ContainsKey(id) && players[id].FacebookID == null ? players[id] : NewPlayer(++nextUserID);
                }
                p.Platform = (int?)ctx["platform"] ?? 0;
                int version;
                int.TryParse(c.Headers.ContainsKey("PV") ? c.Headers["PV"] : null, out version);
                Session s = new Session { ID = Guid.NewGuid().ToString("N"), Player = p, Version = version };
                if (p.Session != null) sessions.Remove(p.Session.ID);
                p.Session = s;
                sessions[s.ID] = s;
                string gw = BaseUrl + "gw/";
                JsonObject server = new JsonObject { ["http"] = new JsonObject { ["url"] = gw, ["ping"] = 20000, ["events"] = new JsonObject { ["url"] = BaseUrl + "events/", ["timeout"] = 30000, ["cometID"] = "c" + p.ID } } };
                PushOffers(p);
                JsonObject result = new JsonObject { ["server"] = server, ["sessionID"] = s.ID, ["user"] = UserJson(p, true, true), ["friendIDs"] = new JsonArray(p.Friends.Select(f => (JsonNode)f).ToArray()) };
                // A guest's connect hands out its nid (network PowerGuest); a Facebook login keeps the client's own.
                if (!facebook) result["nid"] = new JsonObject { ["network"] = PowerGuest, ["networkID"] = p.ID.ToString(), ["token"] = p.Token };
                return result;
            };
            foreach (string m in new[] { "Channel.SetListeners", "Channel.RemoveListeners", "Channel.SetListenersToFriends", "Channel.RemoveListenersFromFriends", "Channel.Pair", "User.SetHomeLocation", "User.SetProfilePrivate", "Tracing.Send", "Product.SetChanges", "Room.SendReport" })
            {
                methods[m] = c => null;
            }
            methods["Channel.SetState"] = c => { c.Session.Player.Status = (int?)c.Table(0)["status"] ?? 0; return null; };
            methods["Channel.Disconnect"] = c => { sessions.Remove(c.Session.ID); c.Session.Player.Session = null; return null; };
            methods["Channel.SendMessage"] = c =>
            {
                // Event 2 carries a Message {id, type, identifier, time, data, user}; an offline peer is error 2 (UserIsOffline).
                Player to = Find(c.Long(0));
                if (to.Session == null) return new JsonObject { ["error"] = new JsonObject { ["type"] = 2, ["message"] = "user is offline" } };
                Push(to.Session, Drarorel.Multiplayer.Users.Events.EventType.Message, new JsonObject { ["id"] = to.Session.LastEventID + 1, ["type"] = c.Arg(1)?.DeepClone(), ["identifier"] = c.Arg(2)?.DeepClone(),
                    ["time"] = Now(), ["data"] = c.Arg(3)?.DeepClone(), ["user"] = UserJson(c.Session.Player, false, false) });
                return new JsonObject();
            };
            methods["Channel.SetNotificationToken"] = c =>
            {
                c.Session.Player.NotificationToken = c.Text(2);
                Console.WriteLine("Channel.SetNotificationToken " + c.Text(2));
                return null;
            };
            methods["Channel.SendNotification"] = c =>
            {
                // Event 86 carries NotificationEventData {id, type 4 (Notification), identifier, time, data, user[, token, userOnline
                // from protocol 40300]} to an online receiver; an offline one would get a push, which doesn't exist here.
                Player to = Find(c.Long(0));
                string token = Guid.NewGuid().ToString("N");
                if (to.Session != null)
                {
                    JsonObject n = new JsonObject { ["id"] = 0, ["type"] = 4, ["identifier"] = c.Arg(1)?.DeepClone(), ["time"] = Now(), ["data"] = c.Arg(3)?.DeepClone(),
                        ["user"] = UserJson(c.Session.Player, false, false) };
                    if (to.Session.Version >= 40300) { n["token"] = token; n["userOnline"] = true; }
                    Push(to.Session, Drarorel.Multiplayer.Users.Events.EventType.NotificationData, n);
                }
                // SendNotificationResult carries {token, analyticsIdentifier} from protocol 40300 on; below it is an empty result.
                return c.Session.Version >= 40300 ? new JsonObject { ["token"] = token, ["analyticsIdentifier"] = "notification" } : new JsonObject();
            };
            methods["Application.SendEvent"] = c =>
            {
                // The client's test hook: one server-pushed event (a coin) reaches it over the comet.
                c.Session.Player.Coins += 1;
                PushUserChange(c.Session.Player, 0, 0, 1);
                return new JsonObject { ["key"] = "event", ["version"] = 1, ["value"] = new JsonObject() };
            };
            methods["User.GetBase"] = c => UserJson(Find(c.Long(0)), false, false);
            methods["User.GetUser"] = c => UserJson(Find(c.Long(0)), true, false);
            methods["User.SetProperties"] = c => { foreach (KeyValuePair<string, JsonNode> x in c.Table(0)) c.Session.Player.Properties[x.Key] = x.Value?.DeepClone(); return null; };
            methods["User.SetProfile"] = c => { c.Session.Player.Profile = c.Table(0).DeepClone().AsObject(); return null; };
            methods["User.SetAvatar"] = c =>
            {
                // Either the game's avatar (PoolAvatar) or an avatar name with its properties.
                if (c.Arg(0) is JsonObject avatar) c.Session.Player.Avatar = avatar.DeepClone().AsObject();
                else c.Session.Player.AvatarName = c.Text(0);
                return null;
            };
            methods["User.SetActiveCueID"] = c => { c.Session.Player.ActiveCueID = OwnedProduct(c.Session.Player, c.Long(0))["id"].GetValue<long>(); return null; };
            methods["User.Search"] = c =>
            {
                string nick = (string)c.Table(0)["nick"] ?? "";
                List<Player> found = players.Values.Where(p => p.Nick.IndexOf(nick, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                int size = Math.Max(1, (int)c.Long(2));
                JsonNode[] page = found.Skip((int)c.Long(1) * size).Take(size).Select(p => (JsonNode)UserJson(p, false, false)).ToArray();
                return new JsonObject { ["count"] = found.Count, ["items"] = new JsonArray(page) };
            };
            methods["Content.GetMinigames"] = c => Data("minigames");
            methods["Content.GetPlayerLevels"] = c => Data("levels");
            methods["Content.GetPlayerRanks"] = c => Data("ranks");
            methods["Content.GetChatMessages"] = c => Data("chatMessages");
            methods["Product.GetProducts"] = c => new JsonArray(c.Session.Player.Products.Select(o => o.DeepClone()).ToArray());
            methods["Product.Buy"] = c => Buy(c.Session.Player, c.Long(0), c.Text(1));
            methods["Product.Sell"] = c =>
            {
                JsonObject owned = OwnedProduct(c.Session.Player, c.Long(0));
                Move(c.Session.Player, Price((long)owned["productID"], c.Text(1) ?? "sell"), 1, ActSell);
                c.Session.Player.Products.Remove(owned);
                return null;
            };
            methods["Product.Recharge"] = c =>
            {
                JsonObject owned = OwnedProduct(c.Session.Player, c.Long(0));
                Move(c.Session.Player, RechargePrice(owned, Price((long)owned["productID"], c.Text(1) ?? "recharge")), -1, ActRecharge);
                owned["current"] = (long)owned["origin"];
                return null;
            };
            methods["Product.CombineCues"] = c =>
            {
                Player p = c.Session.Player;
                JsonObject src = OwnedProduct(p, c.Long(0)), dst = OwnedProduct(p, c.Long(1));
                p.Products.Remove(src);
                dst["current"] = (long)dst["current"] + (long)src["current"];
                return dst.DeepClone();
            };
            methods["ProductStore.GetProducts"] = c =>
            {
                HashSet<string> groups = new HashSet<string>((c.Arg(0) as JsonArray ?? new JsonArray()).Select(g => (string)g));
                return new JsonArray(Data("payables").AsArray().Where(x => groups.Count == 0 || groups.Contains((string)x["group"])).Select(x => x.DeepClone()).ToArray());
            };
            methods["ProductStore.Create"] = c => Unpaid();
            methods["ProductStore.Perform"] = c => Unpaid();
            methods["Gamble.GetWheelOfFortune"] = c =>
            {
                JsonArray slots = Data("wheelSlots").AsArray();
                int win = new Random().Next(slots.Count);
                c.Session.Player.WheelWin = slots[win].DeepClone().AsObject();
                return new JsonObject { ["slots"] = slots, ["winSlot"] = win };
            };
            methods["Gamble.CollectFreeCoin"] = c =>
            {
                long coins = CollectFreeCoins(c.Session.Player, c.Text(0));
                return new JsonObject { ["coins"] = coins, ["state"] = FreeCoinsState(c.Session.Player) };
            };
            methods["Gamble.CollectFreeCoins"] = c => { CollectFreeCoins(c.Session.Player, null); return FreeCoinsState(c.Session.Player); };
            methods["Leaderboard.GetPlayersRankPosition"] = c =>
                new JsonObject { ["name"] = "rank", ["value"] = 1 + players.Values.Count(p => p.Experience > c.Session.Player.Experience) };
            // UserFriend: the base user, then (from protocol 40400) its compatibility: every client here speaks the stand-in's version.
            methods["Friends.GetFriends"] = c => new JsonArray(c.Session.Player.Friends.Where(players.ContainsKey).Select(f =>
            {
                JsonObject u = UserJson(players[f], false, false);
                u["cmpbltStatus"] = 0;
                return (JsonNode)u;
            }).ToArray());
            methods["Friends.Insert"] = c => { Find(c.Long(0)); c.Session.Player.Friends.Add(c.Long(0)); Push(c.Session, Drarorel.Multiplayer.Users.Events.EventType.FriendsChanged, new JsonObject()); return null; };
            methods["Friends.Remove"] = c => { c.Session.Player.Friends.Remove(c.Long(0)); Push(c.Session, Drarorel.Multiplayer.Users.Events.EventType.FriendsChanged, new JsonObject()); return null; };
        }
    }
}
