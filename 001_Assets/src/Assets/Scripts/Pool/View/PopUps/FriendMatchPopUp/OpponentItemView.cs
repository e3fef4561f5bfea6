/*
 * Drives one row of the opponent list, shown either as a friend or as the random-opponent entry.
 * Init shows the friend's name, one status icon, the downloaded avatar and the compatibility
 * marker. It enables the row's button only for compatible friends. InitRandom switches the row to
 * its random look and keeps the button enabled. A click disables the button and fires the event
 * that matches the row's mode.
 */
using Assets.Scripts.Pool.Events.UI;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Friends;
using UnityEngine;
using UnityEngine.UI;
using Drarorel.Multiplayer.Users;

namespace Assets.Scripts.Pool.View.PopUps.FriendMatchPopUp
{
    internal class OpponentItemView : MonoBehaviour
    {
        private GameFriend user;

        [SerializeField]
        private Text NameText;
        [SerializeField]
        private Image Avatar;
        [SerializeField]
        private GameObject[] StateIconOptions;
        [SerializeField]
        private GameObject NormalOpononet;
        [SerializeField]
        private GameObject RandomOponent;
        [SerializeField]
        private GameObject CompatibleFriend;
        [SerializeField]
        private GameObject IncompatibleFriend;

        private Button button;

        /// <summary>
        /// Set only by InitRandom; it stops Init from downloading an avatar and picks which event
        /// OnClickMe fires.
        /// </summary>
        bool isRandomEntry = false;

        public void Init(GameFriend data)
        {
            user = data;
            NameText.text = user.Name;
            DisableAllStates();
            // A friend with no state is shown as Offline.
            AllowTargetState(user.State == null ? UserStatus.Offline : user.State.Status);

            if (!isRandomEntry)
            {
                Pool.Assets.GetSpriteFromUrl(data.Avatar, OnSpriteDownloaded);
            }

            var canBePlayedWithFriend = user.CompatibilityStatus == UserFriendCompatibilityStatus.Compatible;
            button = GetComponentInChildren<Button>();
            // Only Compatible friends can be clicked; every other compatibility status leaves the
            // button disabled.
            button.interactable = canBePlayedWithFriend;
            CompatibleFriend.SetActive(canBePlayedWithFriend);
            IncompatibleFriend.SetActive(!canBePlayedWithFriend);
        }

        private void OnSpriteDownloaded(Sprite sprite)
        {
            // Checks Avatar because the sprite arrives later through a callback.
            if (Avatar != null)
                Avatar.sprite = sprite;
        }

        private void AllowTargetState(UserStatus userStatus)
        {
            // Icon slots map as 0 InGame, 1 Offline or Busy, 2 Away, 3 Online, so the array needs
            // at least four. Any other status leaves every icon off.
            switch (userStatus)
            {
                case UserStatus.InGame:
                    StateIconOptions[0].SetActive(true);
                    break;
                case UserStatus.Offline:
                case UserStatus.Busy:
                    StateIconOptions[1].SetActive(true);
                    break;
                case UserStatus.Away:
                    StateIconOptions[2].SetActive(true);
                    break;
                case UserStatus.Online:
                    StateIconOptions[3].SetActive(true);
                    break;
            }
        }

        private void DisableAllStates()
        {
            foreach (GameObject go in StateIconOptions)
            {
                go.SetActive(false);
            }
        }


        #region RANDOM PLAYER IF NEEDED
        public void InitRandom()
        {
            NormalOpononet.SetActive(false);
            RandomOponent.SetActive(true);
            isRandomEntry = true;

            // The random entry is always clickable, whatever compatibility a friend row had
            // before.
            button = GetComponentInChildren<Button>();
            button.interactable = true;
        }
        #endregion RANDOM PLAYER IF NEEDED

        public void OnClickMe()
        {
            if (isRandomEntry)
            {
                // Disabling the button first stops a second click from firing the event again.
                Hide();
                Pool.Observer.FireEvent(new RandomOpponentButtonPressedEvent());
            }
            else
            {
                Hide();
                Pool.Observer.FireEvent(new FriendButtonPressedEvent(user));
            }
        }

        private void Hide()
        {
            button.interactable = false;
        }
    }
}
