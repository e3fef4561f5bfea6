using System;
using System.Collections.Concurrent;
using System.Linq;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.Platform;
using Drarorel.Context;
using Drarorel.Multiplayer.Channels.Services;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Providers.Models;
using Drarorel.Runtime;
using Drarorel.ClientSDK.Localization;
using Drarorel.SDK.Providers;
using Drarorel.SDK.Providers.Notifications;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Users;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using PoolRoot = Assets.Scripts.Pool.Pool;

namespace Pool.Tests
{
    /// <summary>
    /// Account, settings and profile jobs, each from the club through the game's own chain: the player's taps are the
    /// buttons' clicks on the screens the club opens.
    /// </summary>
    [Collection("Game"), Trait("Program", "Game")]
    public class AccountTests
    {
        readonly GameFixture game;

        public AccountTests(GameFixture game) { this.game = game; }

        [Fact]
        public void Settings_SoundOffIsKeptInTheLocalSettings()
        {
            game.ToClub();
            BaseMediator settings = Open("SettingsPopUpMediator", ClubMenuState.Settings);
            bool before = PoolRoot.Defs.Settings.SoundOn;

            Toggle sound = Child(settings, "ToggleSound").GetComponent<Toggle>();
            sound.isOn = !sound.isOn;
            Assert.Equal(!before, PoolRoot.Defs.Settings.SoundOn);
            Assert.Equal(!before, ContextContainer.LocalSettings.GetBoolean("settings", "soundOn", before));
            Assert.Equal(!before, Child(settings, "TextSoundOn").activeSelf);

            sound.isOn = !sound.isOn;
            Assert.Equal(before, ContextContainer.LocalSettings.GetBoolean("settings", "soundOn", !before));
            Close(settings);
        }

        [Fact]
        public void Settings_TheLanguageButtonSwitchesToTheNextLanguageWhoseTextsFallBackToEnglish()
        {
            game.ToClub();
            ITextProvider text = ProviderContainer.GetText();
            Assert.Equal("en", text.CurrentLanguageCode);
            int downloads = Calls("Application.GetStrings");
            BaseMediator settings = Open("SettingsPopUpMediator", ClubMenuState.Settings);
            Button language = Child(settings, "ButtonLanguage").GetComponent<Button>();

            // The next language is kept in the local settings and its strings are asked of the server, which has none.
            language.onClick.Invoke();
            Assert.Equal("cs", text.CurrentLanguageCode);
            Assert.Equal("cs", ContextContainer.LocalSettings.GetString("Language", "SelectedLanguageValue", ""));
            Assert.True(game.RunUntil(() => Calls("Application.GetStrings") > downloads, 15), "no strings asked for");
            Assert.Equal("Retry", text.GetText("SDK/General/Retry"));

            // The button goes round the languages back to the first.
            for (int i = 0; i < text.AvailableLanguagesInConfig.Count - 1; i++) language.onClick.Invoke();
            Assert.Equal("en", text.CurrentLanguageCode);
            Assert.Equal("en", ContextContainer.LocalSettings.GetString("Language", "SelectedLanguageValue", ""));
            Close(settings);
        }

        [Fact]
        public void Settings_AboutOpensFromTheSettingsAndCloses()
        {
            game.ToClub();
            BaseMediator settings = Open("SettingsPopUpMediator", ClubMenuState.Settings);
            Child(settings, "ButtonAbout").GetComponent<Button>().onClick.Invoke();
            BaseMediator about = null;
            Assert.True(game.RunUntil(() => (about = Find("AboutPopUpMediator")) != null, 5), "the about pop-up did not open");
            Child(about, "CloseButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(game.RunUntil(() => Find("AboutPopUpMediator") == null, 5), "the about pop-up did not close");
            Close(settings);
        }

        [Fact]
        public void FacebookLogin_WithoutAnAccountFailsAndTheClubGoesOn()
        {
            game.ToClub();
            BaseMediator settings = Open("SettingsPopUpMediator", ClubMenuState.Settings);
            Assert.True(Child(settings, "ButtonLoginFb").activeSelf);

            FbLogInFailedEvent failed = null;
            Action<FbLogInFailedEvent> listener = e => failed = e;
            PoolRoot.Observer.AddListener(listener);
            try
            {
                Child(settings, "ButtonLoginFb").GetComponent<Button>().onClick.Invoke();
                Assert.True(game.RunUntil(() => failed != null, 10), "no FbLogInFailedEvent");
            }
            finally
            {
                PoolRoot.Observer.RemoveListener(listener);
            }

            Assert.Equal(Reason.Failed, failed.reason);
            Assert.False(PoolRoot.Service.Platform.LoginManager.IsFacebook);
            Assert.IsType<ClubStateCtrl>(game.State);
        }

        [Fact]
        public void FacebookLogin_TakesTheGuestsAccountOffersTheFriendChooserAndLogsOutToANewGuest()
        {
            game.ToClub();
            long guest = PoolRoot.Model.Owner.UserID;
            var loggedIn = new System.Collections.Generic.List<bool>();
            Action<OwnerLoggedInEvent> listener = e => loggedIn.Add(e.isFacebook);
            PoolRoot.Observer.AddListener(listener);
            Facebook.FB.SetAccount("fb-1906", "Test Player");
            try
            {
                // The sign-in's nid is unknown to the server: the game connects again asking to link it to its guest's account.
                BaseMediator settings = Open("SettingsPopUpMediator", ClubMenuState.Settings);
                Child(settings, "ButtonLoginFb").GetComponent<Button>().onClick.Invoke();
                Assert.True(game.RunUntil(() => loggedIn.Contains(true) && game.State is ClubStateCtrl, 30), "no Facebook login (Facebook " + PoolRoot.Service.Platform.LoginManager.IsFacebook + ", logged in " + string.Join(",", loggedIn) + ", in " + game.State + "); server: " + Tail());
                Assert.True(PoolRoot.Service.Platform.LoginManager.IsFacebook);
                Assert.Equal(guest, PoolRoot.Model.Owner.UserID);

                // The friends come again from Friends.GetFriends after the connect; the friend match opens the chooser with them.
                Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.Friends != null && PoolRoot.Model.Owner.Friends.Count > 0, 10), "no friends");
                string friend = PoolRoot.Model.Owner.Friends[0].Name;
                AssertCanPayAStage();
                Child(Open("StageSelectionMediator", ClubMenuState.StageSelectionPvP), "FriendMatchButton").GetComponent<Button>().onClick.Invoke();
                BaseMediator chooser = null;
                Assert.True(game.RunUntil(() => (chooser = Find("PreMatchFriendsSelectMediator")) != null, 20), "no friend chooser in " + game.State);
                // A row for the random opponent, then one for each friend; choosing the friend with its row's button sends the
                // invite (a notification through the server); back while waiting for the answer cancels it, and the chooser is shown again.
                Assert.Equal(PoolRoot.Model.Owner.Friends.Count + 1, chooser.UI.GetComponentsInChildren<MonoBehaviour>(true).Count(m => m.GetType().Name == "OpponentItemView"));
                Text row = chooser.UI.GetComponentsInChildren<Text>(true).First(t => t.name == "NameText" && t.text == friend);
                int sent = Calls("Channel.SendNotification");
                row.transform.parent.GetComponentInChildren<Button>().onClick.Invoke();
                Assert.True(game.RunUntil(() => Calls("Channel.SendNotification") > sent && MatchTests.Shown("ButtonBack", "ConnectingPopUp") != null, 15), "no invite sent, or no back while waiting");
                MatchTests.Shown("ButtonBack", "ConnectingPopUp").onClick.Invoke();
                Assert.True(game.RunUntil(() => Calls("Channel.SendNotification") > sent + 1 && (chooser = Find("PreMatchFriendsSelectMediator")) != null, 10), "the cancel did not reach the server");
                GameObject back = Child(chooser, "BackButton");
                Assert.True(game.RunUntil(() => back.activeSelf, 5), "the chooser's back button stayed hidden");
                back.GetComponent<Button>().onClick.Invoke();
                Assert.True(game.RunUntil(() => game.State is ClubStateCtrl, 20), "the chooser's back did not lead to the club");

                // Logging out connects the guest's nid, whose account is Facebook's now: the game drops it for a new guest.
                settings = Open("SettingsPopUpMediator", ClubMenuState.Settings);
                loggedIn.Clear();
                Child(settings, "ButtonLogoutFb").GetComponent<Button>().onClick.Invoke();
                Assert.True(game.RunUntil(() => loggedIn.Contains(false) && game.State is ClubStateCtrl, 30), "no logout; server: " + Tail());
                Assert.False(PoolRoot.Service.Platform.LoginManager.IsFacebook);
                Assert.NotEqual(guest, PoolRoot.Model.Owner.UserID);
                Assert.Single(PoolRoot.Model.Inv.GetCues()); // the new guest's own cue alone
                settings = Open("SettingsPopUpMediator", ClubMenuState.Settings);
                Assert.True(Child(settings, "ButtonLoginFb").activeSelf);
                Close(settings);
            }
            finally
            {
                // A failed test logs out all the same, so the program goes on as a guest.
                if (PoolRoot.Service.Platform.LoginManager.IsFacebook)
                {
                    loggedIn.Clear();
                    PoolRoot.Service.Platform.LoginManager.Logout();
                    game.RunUntil(() => loggedIn.Contains(false) && game.State is ClubStateCtrl, 30);
                }
                PoolRoot.Observer.RemoveListener(listener);
                Facebook.FB.SetAccount(null, null);
            }
        }

        [Fact]
        public void FacebookLogin_AtTheTutorialsEndFailsWithoutAnAccountThenTakesTheNewPlayerToTheClub()
        {
            game.ToClub();
            Isolated other = Isolated.Start(typeof(AccountTests).FullName, nameof(NewPlayerAtTheTutorialsEnd), game.Port);
            game.RunUntil(() => !other.IsAlive, 240);
            other.Join(1);
        }

        /// <summary>The other program: a new player, who plays the tutorial and logs in with Facebook at its end.</summary>
        static void NewPlayerAtTheTutorialsEnd(int port)
        {
            var me = new GameFixture(port);
            FbLogInFailedEvent failed = null;
            Action<FbLogInFailedEvent> listener = e => failed = e;
            PoolRoot.Observer.AddListener(listener);
            try
            {
                me.WaitForStart();
                TutorialDriver.ToClub(me, "FBButton");
                // Without an account the login fails: the end hides its loading screen and stays for another choice.
                Assert.True(me.RunUntil(() => failed != null && Find("LoadingScreenPopUpMediator") == null, 10), "no failed login at the tutorial's end");
                Assert.Equal("TutorialEndStateCtrl", me.State.GetType().Name);

                Facebook.FB.SetAccount("fb-1908", "New Player");
                UnityEngine.Object.FindObjectsOfType<Button>().Single(b => b.name == "FBButton").onClick.Invoke();
                Assert.True(me.RunUntil(() => me.State is ClubStateCtrl, 30), "the Facebook login did not lead to the club");
                Assert.True(PoolRoot.Service.Platform.LoginManager.IsFacebook);
            }
            finally
            {
                Application.Quit();
                me.Dispose();
            }
        }

        [Fact]
        public void Profile_ShowsTheGlobalRankPositionFromTheLeaderboard()
        {
            game.ToClub();
            Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.GlobalPosition > 0, 10), "no rank position from Leaderboard.GetPlayersRankPosition");

            BaseMediator profile = Open("ProfilePopUpMediator", ClubMenuState.UserProfile);
            Assert.Equal(PoolRoot.Model.Owner.Nick, Child(profile, "NameText").GetComponent<Text>().text);
            var tokens = (System.Collections.Generic.Dictionary<string, string>)typeof(LocalizableText)
                .GetField("localTokenValues", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .GetValue(Child(profile, "GlobalPositionText").GetComponent<LocalizableText>());
            Assert.Equal(PoolRoot.Model.Owner.GlobalPosition.ToString(), tokens["0"]);
            // The stats, the rank and the country the server keeps for the player.
            Assert.Equal(PoolRoot.Model.Owner.Stats.BallsPotted.ToString(), Child(profile, "TotalPocketedText").GetComponent<Text>().text);
            Assert.Equal(PoolRoot.Defs.XpValues.GetRankById(PoolRoot.Model.Owner.Rank).Name, Child(profile, "RankText").GetComponent<LocalizableText>().text);
            Assert.Equal("UNK", Child(profile, "CountryText").GetComponent<Text>().text);
            Close(profile);
        }

        [Fact]
        public void Support_TheFaqAndTheContactFormOpenThroughTheSupportProvider()
        {
            game.ToClub();
            ISupportProvider support = ProviderContainer.Get<ISupportProvider>();
            Assert.NotNull(support);
            RuntimeCompletion<string, SupportProviderErrorTypes> faq = null, contact = null;
            support.ShowFaq(null, args => faq = args);
            support.ShowContactForm(null, args => contact = args);
            Assert.True(game.RunUntil(() => faq != null && contact != null, 5), "no answer from the support provider");
            Assert.False(faq.HasRuntimeError, faq.HasRuntimeError ? faq.RuntimeError.Message : null);
            Assert.False(contact.HasRuntimeError, contact.HasRuntimeError ? contact.RuntimeError.Message : null);
        }

        [Fact]
        public void Notifications_ACoinFromTheServerShowsTheCurrencyToast()
        {
            game.ToClub();
            // A toast of earlier changes waits for its hide animation's end, which the Unity stand-in never reports:
            // it is hidden the way that end hides it, so the coin gets a toast of its own.
            foreach (var shown in UnityEngine.Object.FindObjectsOfType<PoolNotificationBaseMediator>()) shown.Hide(true);
            BaseMediator toast = null;
            Assert.True(game.RunUntil(() => Find("CurrencyNotificationMediator") == null, 10), "an earlier toast stayed");
            // The server's test hook pushes one coin (a UserChange of no special reason) over the comet.
            using (var service = ServiceProvider.Get<IApplicationService>()) service.SendEvent();

            Assert.True(game.RunUntil(() => (toast = Find("CurrencyNotificationMediator")) != null
                && Child(toast, "TextAmountOfCoins").GetComponent<Text>().text == "1", 45), "no currency toast of the coin");
            Assert.False(Child(toast, "TextAmountOfCash").activeSelf);
        }

        [Fact]
        public void PushNotifications_ATokenFromThePushServiceIsSentToTheServer()
        {
            game.ToClub();
            // The desktop's notifications provider starts when first asked for; it has no push service, so no token yet.
            INotificationProvider push = ProviderContainer.Get<INotificationProvider>();
            Assert.NotNull(push);
            Assert.True(string.IsNullOrEmpty(push.RegistrationToken));
            NotificationReceiver receiver = null;
            Assert.True(game.RunUntil(() => (receiver = UnityEngine.Object.FindObjectOfType<NotificationReceiver>()) != null, 5), "no notification receiver");

            // What a device's push service does on registering: it answers the receiver with the device's token.
            receiver.DispatchOnRegistered("device-token-19");
            Assert.Equal("device-token-19", push.RegistrationToken);
            Assert.True(game.RunUntil(() => Calls("Channel.SetNotificationToken device-token-19") > 0, 15), "the token did not reach the server");
        }

        [Fact]
        public void FriendInvite_FromSomeoneWhoIsNoFriendIsRejectedAtOnce()
        {
            game.ToClub();
            int answers = Calls("Channel.SendMessage");
            using (var stranger = new GameServerTests.Client(game.Port))
            {
                long from = (long)stranger.Login()["user"]["userID"];
                string invite = "{\"originUser\":" + from + ",\"invitationToken\":\"invite-19\",\"invitationData\":{\"stageID\":1}}";
                Assert.Null(stranger.Call("Channel.SendNotification", "/gw/", "", PoolRoot.Model.Owner.UserID, 450, "{}", invite)["error"]);

                // The club's invite processor finds no such friend and answers "reject" to the sender (identifier 452).
                Assert.True(game.RunUntil(() => Calls("Channel.SendMessage") > answers, 15), "no answer to the invite");
                Assert.Null(UnityEngine.Object.FindObjectsOfType<DialogFriendMessagesPopUpMediator>().FirstOrDefault(m => m.Inited));
                Assert.Contains(stranger.Events(), e => (int)e["type"] == 2 && (int)e["data"]["identifier"] == 452);
            }
        }

        [Fact]
        public void FriendInvite_FromAnOnlineFriendIsRejectedThenAcceptedIntoAMatchWithIt()
        {
            game.ToClub();
            var told = new BlockingCollection<string>();
            var tell = new BlockingCollection<string>();
            Isolated other = Isolated.Start(typeof(AccountTests).FullName, nameof(InvitingFriend), game.Port, (Action<string>)told.Add, tell, PoolRoot.Model.Owner.UserID);
            try
            {
                AssertCanPayAStage();
                // The other player is taken as a friend here (Friends.Insert, then the friend list again from the server).
                long friend = long.Parse(Heard(told, "club", other));
                TakeAsFriend(game, friend);

                // Its invite opens the invite dialog in the club (no "wait for me" there); Reject goes back to it as the answer.
                tell.Add("invite");
                Child(InviteDialog(), "RejectButton").GetComponent<Button>().onClick.Invoke();
                Assert.Equal("Rejected", Heard(told, "answer", other));
                Assert.IsType<ClubStateCtrl>(game.State);

                // Accept starts the match on the invite's stage on both sides, against each other.
                tell.Add("invite");
                AcceptIntoTheFriendMatch(InviteDialog(), friend, told, other);
            }
            finally
            {
                tell.Add("done");
            }
            other.Join(60);
        }

        [Fact]
        public void FriendInvite_AnsweredWaitForMeInABotMatchStartsTheFriendMatchAfterIt()
        {
            game.ToClub();
            var told = new BlockingCollection<string>();
            var tell = new BlockingCollection<string>();
            Isolated other = Isolated.Start(typeof(AccountTests).FullName, nameof(ChoosingFriend), game.Port, (Action<string>)told.Add, tell, PoolRoot.Model.Owner.UserID);
            try
            {
                long friend = long.Parse(Heard(told, "club", other));
                TakeAsFriend(game, friend);

                // The player is in a match against the bot when the friend chooses it in its friend match.
                MatchTests.Play(game);
                Assert.True(game.RunUntil(() => game.State is MatchStateCtrl, 60), "no bot match in " + game.State + "; server: " + Tail() + "; " + string.Join(" | ", game.Errors));
                AssertCanPayAStage();
                tell.Add("invite");

                // The invite shows in the bot's turn, with "wait for me"; the friend is told that the player is playing.
                DialogFriendMessagesPopUpMediator dialog = null;
                Assert.True(game.RunUntil(() =>
                {
                    if (MatchTests.MatchFsmState(game) == MatchState.PlayerTurnStarted && !PoolRoot.Model.IsShotAnimPlaying) MatchTests.Shoot(game);
                    return (dialog = UnityEngine.Object.FindObjectsOfType<DialogFriendMessagesPopUpMediator>().FirstOrDefault(m => m.Inited)) != null || !other.IsAlive;
                }, 150), "no invite dialog in the match");
                if (dialog == null) other.Join(1);
                Assert.Equal(FriendInviteMessageType.Invited, dialog.Type);
                Child(dialog, "WaitForMeButton").GetComponent<Button>().onClick.Invoke();
                Assert.Equal("UNK", Heard(told, "pending", other)); // the country the friend's pre-match shows of the player

                // After the bot match the club asks again; its accept starts the match with the friend.
                GiveUpToTheClub();
                Assert.True(game.RunUntil(() =>
                {
                    ClubJobsTests.ThroughTheProgress();
                    return (dialog = UnityEngine.Object.FindObjectsOfType<DialogFriendMessagesPopUpMediator>().FirstOrDefault(m => m.Inited)) != null;
                }, 30), "the invite was not asked again in the club");
                Assert.Equal(FriendInviteMessageType.InvitePosponedReconfirmation, dialog.Type);
                AcceptIntoTheFriendMatch(dialog, friend, told, other);
            }
            finally
            {
                tell.Add("done");
            }
            other.Join(60);
        }

        /// <summary>The other program: a guest who takes the test's player as a friend, logs in with Facebook from its profile
        /// and, on "invite", chooses the player in its friend match's chooser; it tells the pending answer (with the country its
        /// pre-match shows of the friend) and the match.</summary>
        static void ChoosingFriend(int port, Action<string> say, BlockingCollection<string> heard, long friend)
        {
            var me = new GameFixture(port);
            try
            {
                me.ToClub();
                TakeAsFriend(me, friend);
                // Friends are chosen by Facebook users only: it logs in from its profile.
                Facebook.FB.SetAccount("fb-1907", "Waiting Friend");
                PoolRoot.Observer.FireEvent(new ClubMenuTriggeredEvent(ClubMenuState.UserProfile));
                BaseMediator profile = null;
                Assert.True(me.RunUntil(() => (profile = Find("ProfilePopUpMediator")) != null, 10), "no profile there");
                Child(profile, "ButtonLoginFb").GetComponent<Button>().onClick.Invoke();
                Assert.True(me.RunUntil(() => PoolRoot.Service.Platform.LoginManager.IsFacebook && me.State is ClubStateCtrl, 30), "no Facebook login from the profile");
                say("club " + PoolRoot.Model.Owner.UserID);
                string told = null;
                Assert.True(me.RunUntil(() => heard.TryTake(out told), 120) && told == "invite", "no invite asked for");

                PoolRoot.Observer.FireEvent(new ClubMenuTriggeredEvent(ClubMenuState.StageSelectionPvP));
                BaseMediator stages = null;
                Assert.True(me.RunUntil(() => (stages = Find("StageSelectionMediator")) != null, 10), "no stage selection there");
                Child(stages, "FriendMatchButton").GetComponent<Button>().onClick.Invoke();
                string name = PoolRoot.Model.Owner.Friends.First(f => f.UserID == friend).Name;
                Text row = null;
                Assert.True(me.RunUntil(() => (row = UnityEngine.Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.name == "NameText" && t.text == name)) != null, 20), "the friend is not in the chooser");
                // The friend is connected (in the club when its list came from the server, or in its match since): its row shows it
                // online or in a game, not as the random opponent.
                Transform icons = row.transform.parent.Find("NormalOpononet/StateIconOptions");
                Assert.True(icons.Find("Online").gameObject.activeSelf || icons.Find("InGame").gameObject.activeSelf, "the friend is not shown connected");
                Assert.False(row.transform.parent.Find("RandomOponent").gameObject.activeSelf);
                row.transform.parent.GetComponentInChildren<Button>().onClick.Invoke();

                Assert.True(me.RunUntil(() => UnityEngine.Object.FindObjectsOfType<LocalizableText>().Any(t => t.name == "TextPleaseWait"
                    && t.GetKey() == "PopUps/ConnectingPopUp/PrematchSearchingPopUp/TextIamPlaying"), 150), "no pending answer there");
                Text country = UnityEngine.Object.FindObjectsOfType<Text>().First(t => t.name == "OpponentTextCountry");
                Assert.Equal(name, UnityEngine.Object.FindObjectsOfType<Text>().First(t => t.name == "OpponentTextName").text);
                say("pending " + country.text);

                Assert.True(me.RunUntil(() => me.State is MatchStateCtrl, 180), "no match there");
                say("match " + PoolRoot.Model.Opponent.UserID);
                me.RunUntil(() => heard.TryTake(out told), 120);
            }
            finally
            {
                Application.Quit();
                me.Dispose();
            }
        }

        /// <summary>Accepts the invite: the match with the friend starts on both sides; it is given up back to the club.</summary>
        void AcceptIntoTheFriendMatch(DialogFriendMessagesPopUpMediator dialog, long friend, BlockingCollection<string> told, Isolated other)
        {
            Child(dialog, "AcceptButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(game.RunUntil(() => game.State is MatchStateCtrl, 60), "no friend match; state " + game.State + "; server: " + Tail());
            Assert.Equal(friend, PoolRoot.Model.Opponent.UserID);
            Assert.Equal(PoolRoot.Model.Owner.UserID.ToString(), Heard(told, "match", other));
            GiveUpToTheClub();
            if (game.RunUntil(() => UnityEngine.Object.FindObjectOfType<Assets.Scripts.Pool.View.PopUps.LevelUpPopUp.LevelUpPopUpMediator>() != null, 5)) Assert.True(game.RunUntil(ClubJobsTests.ThroughTheProgress, 20), "the progress pop-up stayed");
        }

        /// <summary>Gives the match up in its menu; the after-match exit leads back to the club.</summary>
        void GiveUpToTheClub()
        {
            MatchTests.GiveUp(game);
            Assert.True(game.RunUntil(() => MatchTests.Shown("ButtonExit") != null, 30), "no after-match exit");
            MatchTests.Shown("ButtonExit").onClick.Invoke();
            Assert.True(game.RunUntil(() => game.State is ClubStateCtrl, 30), "no way back to the club");
        }

        /// <summary>The other program: a guest in the club who takes the test's player as a friend and tells its id, then
        /// invites it to the first PvP stage on "invite" and tells the answer (its dialog's message type).</summary>
        static void InvitingFriend(int port, Action<string> say, BlockingCollection<string> heard, long friend)
        {
            var me = new GameFixture(port);
            try
            {
                me.ToClub();
                TakeAsFriend(me, friend);
                say("club " + PoolRoot.Model.Owner.UserID);
                string told = null;
                while (me.RunUntil(() => heard.TryTake(out told), 120) && told == "invite")
                {
                    PoolRoot.Service.Platform.FriendInviteService.InviteFriend(friend, PoolRoot.Defs.Stages.GetAllItems().First(s => s.Type == StageType.PvP).ID);
                    // A rejection comes as a dialog, which the player confirms; an acceptance starts the match.
                    DialogFriendMessagesPopUpMediator answer = null;
                    Assert.True(me.RunUntil(() => (answer = UnityEngine.Object.FindObjectsOfType<DialogFriendMessagesPopUpMediator>().FirstOrDefault(m => m.Inited)) != null
                        || me.State is MatchStateCtrl, 60), "no answer there");
                    if (answer == null)
                    {
                        say("match " + PoolRoot.Model.Opponent.UserID);
                        continue;
                    }
                    say("answer " + answer.Type);
                    Child(answer, "OkButton").GetComponent<Button>().onClick.Invoke();
                }
            }
            finally
            {
                Application.Quit();
                me.Dispose();
            }
        }

        /// <summary>The program's player takes the other as a friend (Friends.Insert), and g's friend list has it from the server.</summary>
        internal static void TakeAsFriend(GameFixture g, long friend)
        {
            using (var friends = ServiceProvider.Get<Drarorel.Multiplayer.Friends.Services.IFriendsService>()) friends.Insert(friend);
            Assert.True(g.RunUntil(() => PoolRoot.Model.Owner.IsFriendWith(friend), 15), "no new friend " + friend);
        }

        /// <summary>A friend match pays the first PvP stage's entry fee (the program's earlier matches may have spent the coins).</summary>
        static void AssertCanPayAStage()
        {
            Stage stage = PoolRoot.Defs.Stages.GetAllItems().First(s => s.Type == StageType.PvP);
            Assert.True(PoolRoot.Model.Owner.Coins >= stage.EntryFee.Amount, "the player cannot pay stage " + stage.ID + " (coins " + PoolRoot.Model.Owner.Coins + ")");
        }

        DialogFriendMessagesPopUpMediator InviteDialog()
        {
            DialogFriendMessagesPopUpMediator dialog = null;
            Assert.True(game.RunUntil(() => (dialog = UnityEngine.Object.FindObjectsOfType<DialogFriendMessagesPopUpMediator>().FirstOrDefault(m => m.Inited)) != null, 30), "no invite dialog");
            Assert.Equal(FriendInviteMessageType.Invited, dialog.Type);
            Assert.False(Child(dialog, "WaitForMeButton").activeSelf);
            return dialog;
        }

        /// <summary>Steps this program until the other one says what (a line starting with it); returns the rest of the line.</summary>
        string Heard(BlockingCollection<string> told, string what, Isolated other)
        {
            string line = null;
            Assert.True(game.RunUntil(() => (told.TryTake(out line) && line.StartsWith(what)) || !other.IsAlive, 120), "the other program did not say " + what);
            if (line == null || !line.StartsWith(what)) other.Join(1);
            return line.Substring(what.Length).Trim();
        }

        /// <summary>The server's last answered methods (without the comet's polls).</summary>
        string Tail()
        {
            return string.Join(", ", game.ServerLines.Where(l => !l.StartsWith("events") && !l.StartsWith("Gamble.")).Reverse().Take(12).Reverse());
        }

        int Calls(string method)
        {
            return game.ServerLines.Count(l => l.StartsWith(method));
        }

        /// <summary>Opens a club menu as its button does and waits for its pop-up.</summary>
        BaseMediator Open(string mediator, ClubMenuState menu)
        {
            BaseMediator found = Find(mediator);
            if (found != null) return found;
            PoolRoot.Observer.FireEvent(new ClubMenuTriggeredEvent(menu));
            Assert.True(game.RunUntil(() => (found = Find(mediator)) != null, 10), mediator + " did not open");
            return found;
        }

        void Close(BaseMediator popUp)
        {
            Child(popUp, "ButtonBack").GetComponent<Button>().onClick.Invoke();
            game.RunUntil(() => false, 0.2);
        }

        static BaseMediator Find(string type)
        {
            return UnityEngine.Object.FindObjectsOfType<BaseMediator>().FirstOrDefault(m => m.GetType().Name == type && m.Inited && m.gameObject.activeInHierarchy);
        }

        /// <summary>A child of the mediator's UI, as the mediator looks it up.</summary>
        static GameObject Child(BaseMediator mediator, string name)
        {
            GameObject root = mediator.UI;
            Transform found = root.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == name);
            Assert.True(found != null, "no child " + name + " in " + root.name);
            return found.gameObject;
        }
    }
}
