/*
 * End-of-tutorial pop-up offering Facebook or guest login. It shows the login coin bonus from the
 * game settings. Both buttons fire their login events on the shared observer. The code sets both
 * buttons to interactable once a delay has passed.
 */
using Assets.Scripts.Common.View;
using Assets.Scripts.Pool.Events.TutorialEnd;
using Assets.Scripts.Pool.Events.UI;
using Drarorel.ClientSDK.Localization;
using Drarorel.Multiplayer.Content;
using Drarorel.Runtime;
using Drarorel.SDK.Localization;
using Assets.Scripts.Pool;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Pool.View {
    class TutorialEndPopUpMediator : BaseMediator {

        LocalizableText loginBonusText = null;
        [SerializeField]
        private float DelayAnimComplete = 4.5f;

        protected override void OnInit() {
            base.OnInit();

            loginBonusText = this.GetComponentFromChildWithName<LocalizableText>("Text", "FreeCoins");
            // Fills the "amount" token with the LoginCoinsBonus setting.
            loginBonusText.SetLocalTokenValue("amount", Pool.Defs.Settings.LoginCoinsBonus.ToString());

            AttachButtonListener("FBButton", OnFBLogin);
            AttachButtonListener("GuestButton", OnGuestLogin);


            DelayedActions.WaitFor(DelayAnimComplete, () => {
                this.GetComponentFromChildWithName<Button>("FBButton").interactable = true;
                this.GetComponentFromChildWithName<Button>("GuestButton").interactable = true;
            });
        }

        private void OnGuestLogin() { Pool.Observer.FireEvent(new GuestButtonPressedEvent()); }
        private void OnFBLogin() { Pool.Observer.FireEvent(new LoginButtonPressedEvent());  }
    }
}
