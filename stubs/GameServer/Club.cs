// Stands in for the game's server: the club's minigames (a play picks the won slot, the claim pays it), the free coins
// lying in the club (they come back a while after a pick-up, event 102 on request) and the daily challenge (its tasks
// count the player's matches, all done pays the calendar's day; event 110), the offer screens shown at log-in and the
// club's attractivity that bought collectibles raise; a cue package gives one of its cues; a played match wears the active cue, a recharge costs by the wear.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Drarorel.Multiplayer.Matches;

namespace GameServer
{
    public sealed partial class Server
    {
        private void RefillFreeCoins(Player p)
        {
            if (p.FreeCoinsAt > DateTime.UtcNow) return;
            foreach (KeyValuePair<string, JsonNode> x in content["freeCoins"]["positions"].AsObject()) p.FreeCoins[x.Key] = x.Value.DeepClone();
        }

        /// <summary>Gamble.PlayMinigame(id): the entry (stars, or cash without enough stars) is paid, one of the minigame's slots {amount, currency} is
        /// won at random and paid at once (the client only shows it); the answer names the slot.</summary>
        public JsonObject PlayMinigame(Player p, long minigameID)
        {
            JsonNode game = content["minigames"].AsArray().FirstOrDefault(m => (long)m["id"] == minigameID);
            if (game == null) throw new ServiceException("no minigame " + minigameID);
            // Paid with stars when the player has enough of them, else with cash (as the client offers it).
            int stars = (int?)game["est"] ?? 0;
            long cash = (long?)game["ehc"] ?? 0;
            if (p.Stars >= stars)
            {
                p.Stars -= stars;
                Push(p.Session, Drarorel.Multiplayer.Events.EventIdentifier.StarsChange, new JsonObject { ["s"] = p.Stars, ["sd"] = -stars });
            }
            else
            {
                Pay(p, 2, cash);
                PushUserChange(p, ActMinigameEntry, -cash, 0);
            }
            JsonArray slots = game["c"]["slots"].AsArray();
            int slot = random.Next(slots.Count);
            Credit(p, slots[slot].AsObject(), (int)game["t"] == 2 ? ActCards : ActWheel);
            return new JsonObject { ["slot"] = slot };
        }

        /// <summary>Gamble.ClaimReward: the wheel of fortune's won slot (Gamble.GetWheelOfFortune) reaches the balance.</summary>
        public JsonObject ClaimReward(Player p)
        {
            JsonObject prize = p.WheelWin;
            if (prize == null) throw new ServiceException("nothing won to claim");
            p.WheelWin = null;
            Credit(p, prize, ActWheel);
            return prize;
        }

        private void Credit(Player p, JsonObject money, int actionID)
        {
            long amount = (long)money["amount"];
            bool cash = (int)money["currency"] == 2;
            if (cash) p.Cash += amount; else p.Coins += amount;
            PushUserChange(p, actionID, cash ? amount : 0, cash ? 0 : amount);
        }

        /// <summary>A new day starts a new challenge (the calendar moves on after a completed one).</summary>
        private void ChallengeToday(Player p)
        {
            DateTime today = DateTime.UtcNow.Date;
            if (p.ChallengeDay == today) return;
            int days = ((JsonArray)content["dailyChallenge"]["calendar"]).Count;
            p.CalendarDay = p.ChallengeDone && p.ChallengeDay == today.AddDays(-1) ? (p.CalendarDay + 1) % days : 0;
            p.ChallengeDay = today;
            p.ChallengeDone = false;
            p.ChallengeCounts.Clear();
        }

        /// <summary>DailyChallengeProgress {n, c, t [{key, c, f, g}], w {c, d}} as event 110.</summary>
        private void PushChallenge(Player p)
        {
            ChallengeToday(p);
            JsonArray tasks = new JsonArray();
            foreach (JsonNode t in content["dailyChallenge"]["tasks"].AsArray())
            {
                int goal = (int)t["goal"], done;
                p.ChallengeCounts.TryGetValue((string)t["key"], out done);
                tasks.Add(new JsonObject { ["key"] = (string)t["key"], ["c"] = done >= goal, ["f"] = Math.Min(done, goal), ["g"] = goal });
            }
            Push(p.Session, Drarorel.Multiplayer.DailyChallenges.DailyChallengesEventIdentifier.DailyChallengeUpdateMsgr, new JsonObject {
                ["n"] = new DateTimeOffset(p.ChallengeDay.AddDays(1)).ToUnixTimeMilliseconds(), ["c"] = p.ChallengeDone, ["t"] = tasks,
                ["w"] = new JsonObject { ["c"] = p.CalendarDay, ["d"] = content["dailyChallenge"]["calendar"].DeepClone() } });
        }

        /// <summary>A played match counts for the challenge's tasks; all of them done pays the calendar's day once.</summary>
        private void CountChallenge(Player p, MatchPlayer mp)
        {
            ChallengeToday(p);
            Action<string, int> add = (key, n) => { int v; p.ChallengeCounts.TryGetValue(key, out v); p.ChallengeCounts[key] = v + n; };
            add(mp.Status == MatchPlayerStatus.Won ? "match_win" : "match_lose", 1);
            add("pocket_ball", mp.BallsPotted);
            bool all = content["dailyChallenge"]["tasks"].AsArray().All(t => p.ChallengeCounts.TryGetValue((string)t["key"], out int v) && v >= (int)t["goal"]);
            if (all && !p.ChallengeDone)
            {
                p.ChallengeDone = true;
                long coins = 0, cash = 0;
                foreach (JsonNode m in content["dailyChallenge"]["calendar"][p.CalendarDay].AsArray())
                {
                    if ((int)m["currency"] == 2) cash += (long)m["amount"]; else coins += (long)m["amount"];
                }
                p.Coins += coins;
                p.Cash += cash;
                PushUserChange(p, ActDailyChallenge, cash, coins);
            }
            PushChallenge(p);
        }

        /// <summary>At log-in, each of the content's offer screens the player hasn't been shown yet (event 106).</summary>
        private void PushOffers(Player p)
        {
            foreach (JsonNode offer in content["offerScreens"].AsArray().Where(o => !p.OffersShown.Contains((long)o["id"])))
            {
                Push(p.Session, Drarorel.Multiplayer.Events.EventIdentifier.OfferScreenTriggered, offer.DeepClone());
            }
        }

        /// <summary>A bought collectible adds its attractivity to the club's (event 103 {a}).</summary>
        private void Collected(Player p, long productID)
        {
            JsonObject product = GameProduct(productID);
            if ((string)product["group"] != "collectible") return;
            p.Attractivity += (long?)product["profile"]["attractivity"] ?? 0;
            Push(p.Session, Drarorel.Multiplayer.Events.EventIdentifier.AttractivityChange, new JsonObject { ["a"] = p.Attractivity });
        }

        /// <summary>What a bought product gives: a cue package gives one of its cues, drawn by their chances (profile cueChances
        /// [{productID, chance}]); any other product is itself.</summary>
        private long Unpack(long productID)
        {
            JsonObject product = GameProduct(productID);
            if ((string)product["group"] != "cuepackage") return productID;
            JsonArray chances = product["profile"]["cueChances"].AsArray();
            int draw = random.Next(chances.Sum(c => (int)c["chance"]));
            foreach (JsonNode c in chances)
            {
                draw -= (int)c["chance"];
                if (draw < 0) return (long)c["productID"];
            }
            throw new ServiceException("cue package " + productID + " has no cues");
        }

        /// <summary>A played match wears the player's active cue: its current value drops by a quarter of its origin (not below
        /// 0), event UserProductChange {uid, p}; Product.Recharge gives the origin back.</summary>
        private void WearCue(Player p)
        {
            JsonObject cue = p.Products.FirstOrDefault(o => (long)o["id"] == p.ActiveCueID);
            if (cue == null || (long)cue["origin"] <= 0) return;
            cue["current"] = Math.Max(0, (long)cue["current"] - Math.Max(1, (long)cue["origin"] / 4));
            Push(p.Session, Drarorel.Multiplayer.Events.EventIdentifier.UserProductChange, new JsonObject { ["uid"] = p.ID, ["p"] = cue.DeepClone() });
        }

        /// <summary>A recharge costs the "recharge" price times the cue's wear, as the client shows it: the share of its stat points
        /// lost, each stat falling from its full value towards its minimum as the current value runs down from the origin.</summary>
        private JsonObject RechargePrice(JsonObject owned, JsonObject price)
        {
            JsonNode stats = owned["profile"]["specificProfile"];
            Func<string, double> sum = prefix => new[] { "Speed", "Spin", "Boost", "Aim" }
                .Sum(k => (double?)stats[prefix.Length == 0 ? k.ToLowerInvariant() : prefix + k] ?? 0);
            double full = sum(""), left = Math.Min(1.0, (double)(long)owned["current"] / Math.Max(1L, (long)owned["origin"]));
            JsonObject scaled = price.DeepClone().AsObject();
            scaled["amount"] = full == 0 ? 0 : (long)Math.Ceiling((long)price["amount"] * (full - sum("min")) * (1 - left) / full);
            return scaled;
        }

        private void RegisterClub()
        {
            methods["OfferScreen.ConfirmDisplay"] = c => { c.Session.Player.OffersShown.Add(c.Long(0)); return null; };
            methods["Gamble.PlayMinigame"] = c => PlayMinigame(c.Session.Player, c.Long(0));
            methods["Gamble.ClaimReward"] = c => ClaimReward(c.Session.Player);
            methods["Gamble.RequestFreeCoinsUpdate"] = c => { Push(c.Session, Drarorel.Multiplayer.Events.EventIdentifier.FreeCoinsStateChange, FreeCoinsState(c.Session.Player)); return null; };
            methods["Gamble.RequestDailyChallengeUpdate"] = c => { PushChallenge(c.Session.Player); return null; };
        }
    }
}
