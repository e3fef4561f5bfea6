/*
 * Exercises the 8-ball rules evaluator and several product, game and manifest types on the wire.
 * RulesTests builds a fresh match with NewMatch and can put a player on the black with OnTheBlack.
 * It then feeds shot events through Shoot to RulesEvaluator.Instance and checks the returned state
 * and status, along with the changes to the match: turn, groups, phase and winner.
 * ProductWireTests round-trips these types through the serializer, whose JSON builder, parser and
 * version are process-wide. Each of its tests that serializes calls RegisterJson first, and the
 * class runs in the non-parallel Serializer collection.
 */
using Drarorel.Collections;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Payments;
using Drarorel.Multiplayer.Rules;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Serialization;
using Xunit;
using ShotResultState = Drarorel.Multiplayer.Rules.ShotResultState;
using ShotResultStatus = Drarorel.Multiplayer.Rules.ShotResultStatus;
using OwnedCue = Drarorel.Multiplayer.Products.Cue;

namespace Pool.Tests
{
    using Ball = Drarorel.Multiplayer.Simulation.Ball;

    public class RulesTests
    {
        /// <summary>
        /// Ball ids used by the tests; they equal the array indices NewMatch gives, since each ball
        /// is created with its own index as id.
        /// </summary>
        private const int Cue = 0, Solid3 = 3, Solid5 = 5, Black = 8, Stripe10 = 10;

        /// <summary>
        /// An 8-ball match with a plain rack: 0 cue, 1-7 solids, 8 black, 9-15 stripes; player 0 on turn.
        /// </summary>
        private static Match NewMatch()
        {
            var match = new Match(GameType.EightBall, "m1");
            var balls = new Ball[16];
            for (int i = 0; i < balls.Length; i++)
            {
                // The chain tests cue and black first, so ids 1–7 fall to Solid and 9–15 to
                // Stripe; e.g. i = 10 is neither 0 nor 8 and not below 8, so it is a Stripe.
                BallTypes type = i == Cue ? BallTypes.Cue : i == Black ? BallTypes.Black : i < Black ? BallTypes.Solid : BallTypes.Stripe;
                // Balls sit 200 units apart on one row, from x = -1500 for the cue ball to 15 ×
                // 200 − 1500 = 1500 for ball 15.
                balls[i] = new Ball(i, new Vector2i(i * 200 - 1500, 0), type);
            }
            match.Balls = balls;
            match.Players.Add(new MatchPlayer { UserID = 1 });
            match.Players.Add(new MatchPlayer { UserID = 2 });
            // OnTurn and OnWait are indices into Players, not user ids; Shoot looks up the
            // shooter's UserID through OnTurn.
            match.OnTurn = 0;
            match.OnWait = 1;
            return match;
        }

        /// <summary>
        /// Each helper builds one shot event: BallId is the ball the event is about and, for a
        /// collision, PairId is the second ball struck.
        /// </summary>
        private static EventData Hit(int a, int b) { return new EventData { EventType = ShotEventType.BallCollision, BallId = (byte)a, PairId = (byte)b }; }
        private static EventData Cushion(int ball) { return new EventData { EventType = ShotEventType.CushionCollision, BallId = (byte)ball, PairId = 1 }; }
        private static EventData Pocket(int ball) { return new EventData { EventType = ShotEventType.PocketCollision, BallId = (byte)ball, PairId = 2 }; }

        private static RulesResult Shoot(Match match, params EventData[] events)
        {
            // The shooter is whoever is on turn when Shoot is called, so two Shoot calls in a row
            // shoot for whichever player the first result left on turn.
            return RulesEvaluator.Instance.Evaluate(match, match.Players[match.OnTurn].UserID, events);
        }

        /// <summary>
        /// Puts the given player on the black: groups set, all of the player's own balls down.
        /// </summary>
        private static void OnTheBlack(Match match, int player)
        {
            // Sets the state directly instead of playing shots: the player's BallType becomes
            // Black and the opponent is given the stripes.
            match.Players[player].BallType = BallTypes.Black;
            match.Players[1 - player].BallType = BallTypes.Stripe;
            // Pockets balls 1 to 7, the whole solid group, so only the black and the stripes stay
            // live.
            for (int i = 1; i < 8; i++) match.Balls[i].Pocket(0);
            // Phase 2 goes to the player on the black and phase 1 to the other; the first test
            // shows a player reaching phase 1 once groups are assigned.
            match.Players[player].CurrentGamePhase = 2;
            match.Players[1 - player].CurrentGamePhase = 1;
        }

        [Fact]
        public void OpenTable_FirstPocketedBallAssignsGroups_AndKeepsTheTurn()
        {
            var match = NewMatch();

            // Cue hits stripe 10 first and 10 drops: on an open table the shooter takes the
            // pocketed ball's group, so player 0 gets stripes and player 1 is left with solids.
            RulesResult result = Shoot(match, Hit(Cue, Stripe10), Pocket(Stripe10));

            Assert.Equal(ShotResultState.Correct, result.State);
            Assert.Equal(ShotResultStatus.C_PocketBall, result.Status);
            Assert.Equal(BallTypes.Stripe, match.Players[0].BallType);
            Assert.Equal(BallTypes.Solid, match.Players[1].BallType);
            Assert.Equal(0, match.OnTurn);
            Assert.Equal(1, match.Players[0].CurrentGamePhase);
            Assert.Equal(BallState.Pocketed, match.Balls[Stripe10].State);
        }

        [Fact]
        public void OpenTable_NoPocketAndNoObjectBallCushion_IsFoulAndPassesTurn()
        {
            var match = NewMatch();

            // Only a cue-to-3 contact: nothing is pocketed and no ball reaches a cushion
            // afterwards, which counts as a foul and leaves the groups unassigned.
            RulesResult result = Shoot(match, Hit(Cue, Solid3));

            Assert.Equal(ShotResultState.Foul, result.State);
            Assert.Equal(ShotResultStatus.F_ObjectBallDidntHitCushion, result.Status);
            Assert.Equal(1, match.OnTurn);
            Assert.Equal(BallTypes.None, match.Players[0].BallType);
        }

        [Fact]
        public void OpenTable_ObjectBallToCushion_EndsTurnWithoutFoul()
        {
            var match = NewMatch();

            // The same contact plus a cushion for ball 3 turns the foul into a legal shot, which
            // still passes the turn because nothing dropped.
            RulesResult result = Shoot(match, Hit(Cue, Solid3), Cushion(Solid3));

            Assert.Equal(ShotResultState.CorrectTerminateTurn, result.State);
            Assert.Equal(1, match.OnTurn);
        }

        [Fact]
        public void PocketedCueBall_IsFoul_AndReturnBallsPutsItBack()
        {
            var match = NewMatch();

            RulesResult result = Shoot(match, Hit(Cue, Solid3), Cushion(Solid3), Pocket(Cue));
            match.Balls[Cue].Pocket(2);   // the shot's final positions have the cue ball down
            // The evaluation only reports the foul; the cue ball is put back by this separate
            // ReturnBalls call, which runs after the ball has been marked pocketed.
            Collection<Ball> returned = RulesEvaluator.Instance.ReturnBalls(match);

            Assert.Equal(ShotResultStatus.F_PocketCueBall, result.Status);
            Assert.Equal(1, match.OnTurn);
            Assert.Single(returned);
            Assert.Equal(BallState.Live, match.Balls[Cue].State);
        }

        [Fact]
        public void GroupsSet_HittingOpponentsBallFirst_IsFoul()
        {
            var match = NewMatch();
            // Player 0 pockets solid 3 on the open table, takes the solids and keeps the turn, so
            // the next Shoot is again player 0's.
            Shoot(match, Hit(Cue, Solid3), Pocket(Solid3));   // player 0 takes the solids

            // The first contact is stripe 10, the opponent's group; pocketing player 0's own solid
            // 5 afterwards does not stop it being F_HitOppBall.
            RulesResult result = Shoot(match, Hit(Cue, Stripe10), Pocket(Solid5));

            Assert.Equal(ShotResultState.Foul, result.State);
            Assert.Equal(ShotResultStatus.F_HitOppBall, result.Status);
            Assert.Equal(1, match.OnTurn);
        }

        [Fact]
        public void BlackPocketedOnOpenTable_LosesTheMatch()
        {
            var match = NewMatch();

            // With no group set, potting the black loses at once, and the other player (index 1)
            // becomes Winner.
            RulesResult result = Shoot(match, Hit(Cue, Black), Pocket(Black));

            Assert.Equal(ShotResultState.Lost, result.State);
            Assert.Same(match.Players[1], match.Winner);
        }

        [Fact]
        public void BlackPocketedLegallyOnTheBlack_WinsTheMatch()
        {
            var match = NewMatch();
            OnTheBlack(match, 0);

            // These are the same events as the losing shot on the open table, but from the black
            // they win for the shooter.
            RulesResult result = Shoot(match, Hit(Cue, Black), Pocket(Black));

            Assert.Equal(ShotResultState.Won, result.State);
            Assert.Equal(ShotResultStatus.C_PocketBlackBall, result.Status);
            Assert.Same(match.Players[0], match.Winner);
        }

        [Fact]
        public void BlackPocketedWithTheCueBall_LosesTheMatch()
        {
            var match = NewMatch();
            OnTheBlack(match, 0);

            // This is the winning shot with the cue ball also dropped: the scratch turns player
            // 0's win into a loss.
            RulesResult result = Shoot(match, Hit(Cue, Black), Pocket(Cue), Pocket(Black));

            Assert.Equal(ShotResultState.Lost, result.State);
            Assert.Same(match.Players[1], match.Winner);
        }
    }

    /// <summary>
    /// Wire types through the project's serializer. The serializer's builders, parsers and version
    /// are process-wide, and other tests start and stop the framework that owns them, so these run
    /// on their own after the parallel tests.
    /// </summary>
    [CollectionDefinition("Serializer", DisableParallelization = true)]
    public class SerializerCollection { }

    [Collection("Serializer")]
    public class ProductWireTests
    {
        /// <summary>
        /// Serializes RegisterJson's check-then-set on Serializer.VersionInfo and its
        /// registrations.
        /// </summary>
        private static readonly object registerLock = new object();

        // The wire version the multiplayer application runs with.
        private static readonly int Wire = new Drarorel.Multiplayer.VersionInfo().GetCurrentVersion();

        // The serializer takes its JSON builder and parser from InstanceProvider and its version
        // from Serializer.VersionInfo, as the framework registers them at start; here they are
        // registered once.
        private static void RegisterJson()
        {
            lock (registerLock)
            {
                // VersionInfo is filled only when nothing has set it, so a version already
                // registered is kept.
                if (Serializer.VersionInfo == null) Serializer.VersionInfo = new Drarorel.Multiplayer.VersionInfo();
                // The builder and parser are registered on every RegisterJson call, not just the
                // first, through CoreUtilitiesTests' helper.
                CoreUtilitiesTests.Register(typeof(Drarorel.Serialization.Json.JsonBuilder));
                CoreUtilitiesTests.Register(typeof(Drarorel.Serialization.Json.JsonParser));
            }
        }

        [Fact]
        public void PayableProduct_RoundTripsThroughJson()
        {
            RegisterJson();
            var product = new PayableProduct
            {
                Key = "coins_1",
                Group = "coins",
                Priority = 3,
                Purchase = new Money(5000, CurrencyType.Coins),
                Prices = new Collection<PayableProductPrice> { new PayableProductPrice { Country = "CZE", Value = new RealMoney(1.99f, RealCurrencyType.EUR) } },
                Profile = new CustomTable { { "name", "Bag of coins" } }
            };

            // The product is written and read back at the same Wire version.
            byte[] json = product.ToJson(Wire);
            PayableProduct back = Serializer.FromJson<PayableProduct>(json, Wire);

            Assert.Equal("coins_1", back.Key);
            Assert.Equal("coins", back.Group);
            Assert.Equal(3, back.Priority);
            Assert.Equal(5000, back.Purchase.Amount);
            Assert.Equal(CurrencyType.Coins, back.Purchase.Currency);
            Assert.Equal("CZE", back.Prices[0].Country);
            Assert.Equal(1.99f, back.Prices[0].Value.Amount);
            Assert.Equal(RealCurrencyType.EUR, back.Prices[0].Value.Currency);
            Assert.Equal("Bag of coins", back.Profile.GetString("name"));
        }

        [Fact]
        public void OwnedCue_WearsWithItsLifetimeDownToTheMinimums_AndRepairRestoresIt()
        {
            RegisterJson();
            var product = new Drarorel.Multiplayer.Games.GameProduct
            {
                ID = 941, Key = "cue_wear", Group = "cue", Enabled = true, Lifetime = 60,
                Profile = new CustomTable { { "level", 4 }, { "category", 2 } },
                Prices = new Collection<Drarorel.Multiplayer.Games.GameProductPrice>()
            };
            // A GameProduct is pushed through JSON and read as a Cue definition, so the owned cue
            // below, whose product id is also 941, reports this profile's level 4 and category.
            Drarorel.Multiplayer.Client.Definitions.CuesDef.Instance.Add(Serializer.FromJson<OwnedCue>(Serializer.ToJson(product, Wire), Wire));

            var stats = "{\"specificProfile\":{\"name\":\"Wear\",\"speed\":8,\"spin\":6,\"boost\":5,\"aim\":10,"
                + "\"minSpeed\":4,\"minSpin\":2,\"minBoost\":1,\"minAim\":6}}";
            var owned = new Drarorel.Multiplayer.Users.UserProduct(77, 941, System.DateTime.UtcNow, 60, 30, new Drarorel.Unknown(stats));
            var cue = new OwnedCue(owned);

            // The expected current stats sit halfway between each minimum and full value, as with
            // 30 of a 60 lifetime: speed 4 + (8 − 4) × 30/60 = 6, aim 6 + (10 − 6) × 0.5 = 8.
            Assert.Equal(4, cue.Level);
            Assert.Equal(Drarorel.Multiplayer.Products.CueCategory.Premium, cue.Category);
            Assert.Equal(8, cue.Speed);
            Assert.Equal(6f, cue.CurrentSpeed);
            Assert.Equal(4f, cue.CurrentSpin);
            Assert.Equal(3f, cue.CurrentXpBoost);
            Assert.Equal(8f, cue.CurrentAim);

            // At zero lifetime the current stats come down to the minimums and no further.
            cue.Lifetime = 0;
            Assert.Equal(cue.MinSpeed, cue.CurrentSpeed);
            Assert.Equal(cue.MinAim, cue.CurrentAim);

            // OriginValue is the starting lifetime; setting Lifetime back to it brings the current
            // stats up to the full values.
            cue.Lifetime = cue.OriginValue;
            Assert.Equal(cue.Speed, cue.CurrentSpeed);
            Assert.Equal(cue.XpBoost, cue.CurrentXpBoost);
        }

        [Fact]
        public void GameClone_KeepsTheCreationTimeAndDefaultStage()
        {
            var created = new System.DateTime(2020, 5, 17, 10, 30, 0);
            var game = new Drarorel.Multiplayer.Games.GameModel<CustomTable, Drarorel.Multiplayer.Games.GameProduct, Drarorel.Multiplayer.Games.GameTrophy>(
                7, "pool", Drarorel.Multiplayer.Games.GameType.Multiplayer, "Pool") { CreateTime = created, DefaultStageID = 3 };

            // Clone gets null for its three arguments; the test checks only the fields the game
            // itself holds.
            var clone = game.Clone(null, null, null);

            Assert.Equal(7, clone.ID);
            Assert.Equal(created, clone.CreateTime);
            Assert.Equal(3, clone.DefaultStageID);
        }

        [Fact]
        public void ProductCopy_WithoutCopyIndex_KeepsTheTargetsIndexAndKey()
        {
            RegisterJson();
            var target = new Drarorel.Multiplayer.Games.GameProduct { ID = 5, Key = "cue_a", Group = "cue", Lifetime = 10, Profile = new CustomTable(), Prices = new Collection<Drarorel.Multiplayer.Games.GameProductPrice>() };
            var source = new Drarorel.Multiplayer.Games.GameProduct { ID = 9, Key = "cue_b", Group = "cue", Lifetime = 60, Profile = new CustomTable(), Prices = new Collection<Drarorel.Multiplayer.Games.GameProductPrice>() };

            // Copy without the flag takes the source's other fields, such as Lifetime, but leaves
            // the target's ID and Key; passing true copies those too.
            target.Copy(source);
            Assert.Equal(5, target.ID);
            Assert.Equal("cue_a", target.Key);
            Assert.Equal(60, target.Lifetime);

            target.Copy(source, true);
            Assert.Equal(9, target.ID);
            Assert.Equal("cue_b", target.Key);
        }

        [Fact]
        public void BundleManifest_KeepsSharedAndAtlasFlags_AndReadsAManifestWithoutThem()
        {
            RegisterJson();
            var manifest = new Drarorel.Multiplayer.Providers.ResourceSystem.ResourceBundleManifest("1.0", "android");
            var bundle = new Drarorel.Multiplayer.Providers.ResourceSystem.ResourceBundleInfo(4, "tables", "pool", true) { isAtlas = true };
            manifest.Bundles.Add(bundle);

            // The manifest is written to JSON bytes, decoded as UTF-8 and parsed back, checking
            // that the shared flag given to the constructor and the isAtlas field survive.
            var back = Drarorel.Multiplayer.Providers.ResourceSystem.ResourceBundleManifest.Parse(System.Text.Encoding.UTF8.GetString(manifest.ToJson()));
            Assert.Equal("tables", back.Bundles[0].Name);
            Assert.True(back.Bundles[0].IsShared);
            Assert.True(back.Bundles[0].IsAtlas);

            // A manifest written without shared or atlas fields still parses: both flags read as
            // false and the other fields stay intact.
            var old = Drarorel.Multiplayer.Providers.ResourceSystem.ResourceBundleManifest.Parse(
                "{\"clientVersion\":\"1.0\",\"platformKey\":\"android\",\"bundles\":[{\"id\":4,\"name\":\"tables\",\"path\":\"pool\",\"size\":10,\"crc\":7,\"hash\":\"ab\","
                + "\"resources\":[{\"path\":\"cue.png\",\"pathInBundle\":\"a/cue.png\",\"crc\":3,\"dependencies\":[]}]}]}");
            Assert.Equal("ab", old.Bundles[0].Hash);
            Assert.Equal("a/cue.png", old.Bundles[0].Resources[0].PathInBundle);
            Assert.False(old.Bundles[0].IsShared);
            Assert.False(old.Bundles[0].IsAtlas);
        }
    }
}
