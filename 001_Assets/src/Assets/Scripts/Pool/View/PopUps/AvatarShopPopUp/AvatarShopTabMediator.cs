/*
 * Builds the scrolling row of avatar items for one shop tab and keeps it centred on the selected
 * avatar. On init it filters the avatar definitions down to this tab's AvatarCategory, sorts them,
 * creates one AvatarShopItemMediator per avatar under "ContentsParent", and then scrolls. The
 * avatars and items lists run in parallel, index for index, which is what lets the scroll maths
 * turn an item index into a pixel offset. Reset and SetEnable are where a shown tab is
 * repositioned and its items re-enabled.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Products;
using UnityEngine;
using UnityEngine.UI;
using GameObject = UnityEngine.GameObject;
using RectTransform = UnityEngine.RectTransform;
using Toggle = UnityEngine.UI.Toggle;

namespace Assets.Scripts.Pool.View.PopUps.AvatarShopPopUp
{
    using Avatar = Drarorel.Multiplayer.Products.Avatar;
    class AvatarShopTabMediator : global::Assets.Scripts.Common.View.Mediators.TabMediator
    {
        /// <summary>
        /// Set on the component, and only avatars of this category are listed in the tab.
        /// </summary>
        public AvatarCategory AvatarCategory;

        protected Transform contentsParent;
        protected List<Avatar> avatars;

        private List<AvatarShopItemMediator> items;

        protected override void OnInit()
        {
            base.OnInit();

            contentsParent = UI.transform.FindChild("ContentsParent");
            avatars = UpdatedAvatarList();
            ReinitItems();
        }

        protected override void DoDestroy()
        {
            for (int i = items.Count, j = 0; j < i; j++)
                items[j].Destroy();
            base.DoDestroy();
        }

        private AvatarShopItemMediator InitItem(Transform parent, Avatar avatar)
        {
            var itemMediator = Pool.UI.CreateCustomView<AvatarShopItemMediator>(parent.gameObject, "UI/PopUps/AvatarShopPopUp/AvatarShopItem");
            itemMediator.Init(avatar);

            return itemMediator;
        }

        /// <summary>
        /// Destroys any previous items before creating new ones so views do not pile up under the
        /// contents parent, and creates the list on first use.
        /// </summary>
        private void ReinitItems()
        {
            if (items == null)
                items = new List<AvatarShopItemMediator>();
            else
            {
                foreach (var item in items)
                    item.Destroy();
                items.Clear();
            }

            for (var i = 0; i < avatars.Count; i++)
            {
                var avatar = avatars[i];
                var itemMediator = InitItem(contentsParent, avatar);
                items.Add(itemMediator);
            }

            ScrollToSelectedAvatar(SelectedAvatarIndex());
        }

        /// <summary>
        /// Items are re-enabled when the tab is shown but are not disabled here when it is hidden.
        /// </summary>
        public override void SetEnable(bool val)
        {
            base.SetEnable(val);

            if (val && items != null)
                foreach (var item in items)
                    item.SetEnable(true);
        }
        
        private void ScrollToSelectedAvatar(int selectedAvatarIndex)
        {
            // A value of -1 means no item is Selected, and returning here also keeps items[0] from
            // being read on an empty list, because an empty list always yields -1.
            if (selectedAvatarIndex < 0)
            {
                return;
            }

            var spacing = contentsParent.GetComponent<HorizontalLayoutGroup>().spacing;
            var maskPanel = (RectTransform)UI.transform;
            var contentsPanel = (RectTransform)contentsParent.transform;

            var itemWidth = items[0].UI.GetComponent<LayoutElement>().preferredWidth;
            var selectedItemMargin = (maskPanel.rect.width - itemWidth) * 0.5f;

            var avatarsCount = avatars.Count;
            var maxScrollPosition = itemWidth * avatarsCount + spacing * (avatarsCount - 1) - maskPanel.rect.width;
            // Example: with item width 200, spacing 10, mask width 600, five avatars and index 2,
            // the margin is 200, the max scroll is 440, and the place is 10 + 400 - 200 = 210, so
            // the contents panel moves to x = -210.
            var selectedItemPlace = (selectedAvatarIndex - 1) * spacing + itemWidth * selectedAvatarIndex - selectedItemMargin;
            
            // Clamping keeps the row from scrolling before its first item or past its last, and
            // the sign is flipped because moving the contents left needs a negative x.
            selectedItemPlace = -Mathf.Clamp(selectedItemPlace, 0.0f, maxScrollPosition);
            var contentsPanelYPos = contentsPanel.anchoredPosition.y;
            contentsPanel.anchoredPosition = new Vector2(selectedItemPlace, contentsPanelYPos);
        }

        public override void Reset()
        {
            base.Reset();
            if (UI != null)
            {
                var scrollRect = UI.GetComponent<ScrollRect>();
                if (scrollRect != null)
                {
                    // The scroll is first reset to the left edge, and if an item is selected, the
                    // anchored position set by ScrollToSelectedAvatar below takes over.
                    scrollRect.horizontalNormalizedPosition = 0;
                }

                ScrollToSelectedAvatar(SelectedAvatarIndex());
            }
        }

        private List<Avatar> UpdatedAvatarList()
        {
            List<Avatar> avatarsList = Pool.Defs.Avatars.GetAllItems().FindAll(IsItemAvailable).ToList();

            avatarsList.Sort(AvatarsComparator);
            return avatarsList;
        }

        private bool IsItemAvailable(Avatar avatar)
        {
            bool hasOwned = Pool.Model.Inv.HasAvatar(avatar.ID);
            // An avatar is listed if it is in this tab's category, is enabled or already owned by
            // the player, and passes its own IsShopItemAvailable check.
            bool isListableInTab = avatar.Category == AvatarCategory && (avatar.Enabled || hasOwned);

            return isListableInTab && (avatar.IsShopItemAvailable());
        }

        private int SelectedAvatarIndex()
        {
            int selectedIndex = -1;

            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    // The whole list is scanned, so if several items were Selected, the last one
                    // wins.
                    if (items[i].ItemState == AvatarShopItemState.Selected)
                        selectedIndex = i;
                }
            }

            return selectedIndex;
        }

        private int AvatarsComparator(Avatar avatarA, Avatar avatarB)
        {
            // Ordering is delegated to the inherited ProductPriceComparator with the "buy" price
            // key.
            return ProductPriceComparator(avatarA, avatarB, "buy");
        }
    }
}
