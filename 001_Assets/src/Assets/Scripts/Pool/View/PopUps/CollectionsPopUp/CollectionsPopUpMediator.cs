/*
 * Drives the tabbed collections popup, with Standard, Premium and MyCollections tabs, in the same
 * way as the avatar shop popup. Tab switches are reported as club menu states, and the back button
 * fires a back event. While a transaction is Started, the back button and all three tab toggles
 * are made non-interactive.
 */
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.Platform;
using ClubMenuState = Assets.Scripts.Pool.Controller.AppFsm.ClubState.ClubMenuState;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps.CollectionsPopUp
{
    class CollectionsPopUpMediator : TabsMediator
    {
        /// <summary>
        /// The order must match the tab toggles, since the base's integer tab index is cast
        /// straight to this enum.
        /// </summary>
        public enum CollectionsTab
        {
            Standard,
            Premium,
            MyCollections
        }

        public CollectionsTab CurrentTab
        {
            get { return (CollectionsTab) tabIndex; }
            set { TabIndex = (int) value; }
        }

        /// <summary>
        /// Values other than MyCollections and Premium fall back to the standard collection shop.
        /// </summary>
        public static ClubMenuState GetMenuStateByShopTab(CollectionsTab tab)
        {
            switch (tab)
            {
                case CollectionsTab.MyCollections:
                    return ClubMenuState.CollectionsOwned;
                case CollectionsTab.Premium:
                    return ClubMenuState.PremiumCollectionShop;
                default:
                    return ClubMenuState.StandardCollectionShop;
            }
        }

        protected override void OnInit()
        {
            base.OnInit();
            AttachButtonListener("ButtonBack", () =>
            {
                Pool.Observer.FireEvent(new BackButtonPressedEvent());
            });

            // Fires on each tab switch, so the club menu state follows the tab that is shown.
            OnTabSwitched += i => { Pool.Observer.FireEvent(new ClubMenuTriggeredEvent(GetMenuStateByShopTab((CollectionsTab)i))); };

            Pool.Observer.AddListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
        }

        protected override void DoDestroy()
        {
            base.DoDestroy();
            Pool.Observer.RemoveListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
        }

        private void HandleTransactionStateChange(TransactionStateChangeEvent e)
        {
            bool enabled = !(e.state == TransactionStateChangeEvent.State.Started);
            GetChildGameObject(UI, "ButtonBack").GetComponent<UnityEngine.UI.Button>().interactable = enabled;
            GetChildGameObject(UI, "ButtonStandard").GetComponent<Toggle>().interactable = enabled;
            GetChildGameObject(UI, "ButtonPremium").GetComponent<Toggle>().interactable = enabled;
            // The MyCollections toggle is the child named "ButtonActiveCue".
            GetChildGameObject(UI, "ButtonActiveCue").GetComponent<Toggle>().interactable = enabled;
        }
    }
}
