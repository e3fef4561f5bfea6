/*
 * Drives the tabbed avatar shop popup by turning tab switches and the back button into observer
 * events, and by locking its controls while a purchase is in progress. The tab index stored by the
 * base TabsMediator is read as an AvatarShopTab, so the enum order must match the order of the tab
 * toggles. The two static mappers let other code go from an avatar category to a tab, and from a
 * tab to the club menu state that shows it. The transaction listener is added in OnInit and
 * removed in DoDestroy, so the two must stay paired.
 */
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.Platform;
using ClubMenuState = Assets.Scripts.Pool.Controller.AppFsm.ClubState.ClubMenuState;
using Drarorel.Multiplayer.Products;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps.AvatarShopPopUp
{
    class AvatarShopPopUpMediator : TabsMediator
    {
        public enum AvatarShopTab
        {
            Male,
            Female,
            Premium
        }

        public AvatarShopTab CurrentTab
        {
            get { return (AvatarShopTab) tabIndex; }
            set { TabIndex = (int) value; }
        }

        /// <summary>
        /// Any category other than Female or Premium lands on the Male tab.
        /// </summary>
        public static AvatarShopTab GetShopTabByAvatarCategory(AvatarCategory avatarCategory)
        {
            switch (avatarCategory)
            {
                case AvatarCategory.Female:
                    return AvatarShopTab.Female;
                case AvatarCategory.Premium:
                    return AvatarShopTab.Premium;
                default:
                    return AvatarShopTab.Male;
            }
        }

        /// <summary>
        /// Tabs other than Female and Premium fall back to MaleAvatarShop, in the same way as the
        /// category mapper above.
        /// </summary>
        public static ClubMenuState GetMenuStateByShopTab(AvatarShopTab tab)
        {
            switch (tab)
            {
                case AvatarShopTab.Female:
                    return ClubMenuState.FemaleAvatarShop;
                case AvatarShopTab.Premium:
                    return ClubMenuState.PremiumAvatarShop;
                default:
                    return ClubMenuState.MaleAvatarShop;
            }
        }

        protected override void OnInit()
        {
            base.OnInit();
            AttachButtonListener("ButtonBack", () => { Pool.Observer.FireEvent(new BackButtonPressedEvent()); });
            // The base reports the new tab as an int, which is cast back to the enum and mapped to
            // a menu state, so index 2 becomes Premium and then PremiumAvatarShop.
            OnTabSwitched += i => { Pool.Observer.FireEvent(new ClubMenuTriggeredEvent(GetMenuStateByShopTab((AvatarShopTab)i))); };
            Pool.Observer.AddListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
        }

        protected override void DoDestroy()
        {
            base.DoDestroy();
            Pool.Observer.RemoveListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
        }

        private void HandleTransactionStateChange(TransactionStateChangeEvent e)
        {
            // Only the Started state locks the controls, and any other state re-enables them.
            bool enabled = !(e.state == TransactionStateChangeEvent.State.Started);
            GetChildGameObject(UI, "ButtonBack").GetComponent<Button>().interactable = enabled;
            GetChildGameObject(UI, "ButtonMale").GetComponent<Toggle>().interactable = enabled;
            GetChildGameObject(UI, "ButtonFemale").GetComponent<Toggle>().interactable = enabled;
            GetChildGameObject(UI, "ButtonPremium").GetComponent<Toggle>().interactable = enabled;
        }
    }
}
