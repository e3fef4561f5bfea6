/*
 * Keeps a scrollable list of opponent entries in step with a friends list and opens a Facebook
 * invite. Slot 0 is a random-opponent entry that is created once. Slots 1 to n are added or
 * destroyed so their count matches the list, then each is filled with the friend at the same
 * position. The invite builds a localized message and sends it as a Facebook app request, but only
 * when the login is through Facebook.
 */
using System.Collections.Generic;
using Assets.Scripts.Pool.Events;
using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Friends;
using UnityEngine;
using UnityEngine.UI;
using Drarorel.Multiplayer.Users;
using Drarorel.SDK.Providers;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Utilities;

namespace Assets.Scripts.Pool.View.PopUps.FriendMatchPopUp
{
    internal class FriendMatchView : MonoBehaviour
    {
        [SerializeField]
        private Transform PanelTrans;
        [SerializeField]
        private GameObject FriendPrefab;
        public GameObject BackButton;
        [SerializeField]
        private ScrollRect Scroller;

        #region PRIVATE FIELDS
        private List<OpponentItemView> FriendsObjects;
        #endregion PRIVATE FIELDS

        public void ShowFriends(List<GameFriend> fList)
        {
            // The first call creates the list and the random entry; later calls reuse the entries
            // already built.
            if (FriendsObjects == null)
            {
                FriendsObjects = new List<OpponentItemView>();

                CreateInstanceOfFriendButton();
                FriendsObjects[0].InitRandom();
            }

            // Counts friend slots beyond the random entry minus the friends given, with null
            // counting as zero. For example, 4 entries and 1 friend gives 4 - 1 - 1 = 2, so slots
            // 2 and 3 are destroyed. With 6 friends the result is -3, so three entries are
            // created.
            var difference = FriendsObjects.Count - 1 - (fList != null ? fList.Count : 0);
            if (difference > 0)
            {
                // Destroys the surplus entries at the end of the list; the random entry at index 0
                // is always kept.
                for (int i = FriendsObjects.Count - difference; i < FriendsObjects.Count; i++)
                {
                    Destroy(FriendsObjects[i].gameObject);
                }
                FriendsObjects.RemoveRange(FriendsObjects.Count - difference, difference);
            }
            else
            {
                for (int i = 0; i < -difference; i++)
                {
                    CreateInstanceOfFriendButton();
                }
            }

            if (fList != null)
            {
                for (int i = 0; i < fList.Count; i++)
                {
                    // Offset by one because slot 0 always holds the random entry.
                    int targetElementID = i + 1;
                    FriendsObjects[targetElementID].Init(fList[i]);
                }
            }
            SetScroll();
        }

        private void CreateInstanceOfFriendButton()
        {

            var friendButton = Instantiate(FriendPrefab);
            friendButton.transform.SetParent(PanelTrans);
            // SetParent keeps the world transform, so the local scale is reset to 1 to undo any
            // scaling from the new parent.
            friendButton.transform.localScale = new Vector3(1, 1, 1);

            FriendsObjects.Add(friendButton.GetComponent<OpponentItemView>());
        }

        private void SetScroll()
        {
            // Moves the ScrollRect to normalized (0,0), its bottom-left end, after every refresh.
            Scroller.normalizedPosition = new Vector2(0, 0);
        }

        public void OnClickInviteNewFriends()
        {
            if (Pool.Service.Platform.LoginManager.IsFacebook)
            {
                // Passes the current user's name, which selects the invite wording below.
                InviteNewFriends(ContextContainer.GetGameContext<IGameContextMultiplayer>().GetUser<UserModel>().Name);
            }
        }

        private void InviteNewFriends(string userName)
        {
            const string taggedMessageToken = "Notifications/InviteFriendMessage";
            const string normalMessageToken = "Notifications/InviteFriendMessageNoName";
            const string inviteButtonToken = "PopUps/ConnectingPopUp/PrematchSearchingPopUp/AddFriend";

            //get message settings
            var message = string.Empty;
            // An empty name uses the message token without a name; otherwise the tagged token gets
            // its "name" value replaced.
            if (string.IsNullOrEmpty(userName))
            {
                message = ProviderContainer.GetText().GetText(normalMessageToken);
            }
            else
            {
                message = ProviderContainer.GetText().GetText(taggedMessageToken, true,
                    new Dictionary<string, string>() { { "name", userName } });
            }
            Logger.WriteDebug("InviteFriends", " message=" + message);

            //invite friends
            if (StringUtil.IsNotNullOrEmpty(message))
            {
                //create labels
                var inviteLabel = string.Empty;
                inviteLabel = ProviderContainer.GetText().GetText(inviteButtonToken);

                //show invitation dialog
                var provider = ProviderContainer.GetSocial(NetworkType.Facebook) as IFacebookSocialProvider;
                // The request's result is ignored, because the callback does nothing.
                provider.AppRequest(null, message, string.Empty, inviteLabel, args => { });
            }
        }
    }
}
