using System;
using System.Linq;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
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
            Close(profile);
        }

        [Fact]
        public void Profile_AFlagKeptOnTheProfileIsSavedOnTheServer()
        {
            game.ToClub();
            int saved = Calls("User.SetProfile");
            // The rating prompt keeps its flags on the player's profile (PoolGameUser -> User.SetProfile).
            PoolRoot.Model.Owner.SkipFeedback = PoolRoot.Model.Owner.SkipFeedback + 1;
            Assert.True(game.RunUntil(() => Calls("User.SetProfile") > saved, 10), "the profile did not reach the server");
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
            // The server's test hook pushes one coin (a UserChange of no special reason) over the comet.
            using (var service = ServiceProvider.Get<IApplicationService>()) service.SendEvent();

            BaseMediator toast = null;
            Assert.True(game.RunUntil(() => (toast = Find("CurrencyNotificationMediator")) != null, 45), "no currency toast");
            Assert.Equal("1", Child(toast, "TextAmountOfCoins").GetComponent<Text>().text);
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
        public void FriendInvite_GoesToTheServerAsANotificationAndIsCancelled()
        {
            game.ToClub();
            Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.Friends != null && PoolRoot.Model.Owner.Friends.Count > 0, 10), "no friends from Friends.GetFriends");
            long friend = PoolRoot.Model.Owner.Friends[0].UserID;
            int sent = Calls("Channel.SendNotification");

            string token = PoolRoot.Service.Platform.FriendInviteService.InviteFriend(friend, PoolRoot.Defs.Stages.GetAllItems().First(s => s.Type == StageType.PvP).ID);
            Assert.False(string.IsNullOrEmpty(token));
            Assert.True(game.RunUntil(() => Calls("Channel.SendNotification") > sent, 10), "the invite did not reach the server");

            // Once the server has taken it, the invite waits for the friend's answer, so it can still be cancelled.
            game.RunUntil(() => false, 1);
            Assert.True(PoolRoot.Service.Platform.FriendInviteService.CancelFriendInvite(), "the invite is no longer pending");
            Assert.True(game.RunUntil(() => Calls("Channel.SendNotification") > sent + 1, 10), "the cancel did not reach the server");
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
