/*
 * Fills one collectible panel, either as an owned item with an examine button or as a shop item
 * with a price, a level lock and a buy button. Init must be called once the view exists: it first
 * sets up the purpose-specific parts, then the shared preview model, name, description and income
 * text. Button presses are not acted on here but are turned into observer events for other code.
 * While a transaction is Started, the buy button, if the panel has one, is made non-interactive.
 */
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Products;
using UnityEngine;
using Button = UnityEngine.UI.Button;

namespace Assets.Scripts.Pool.View.PopUps.CollectionsPopUp
{
    public class ItemPanelMediator : BaseMediator
    {
        public enum ItemPanelPurpose
        {
            MyItem,
            Shop
        }

        private Button buyButton;
        private Button examineButton;
        private Animator itemAnimator;

        /// <summary>
        /// Copied to the preview mesh renderer's sortingOrder in CreateItemPreview.
        /// </summary>
        [SerializeField]
        protected int ItemsSortingOrder = 10;

        protected override void OnInit()
        {
            base.OnInit();
            Pool.Observer.AddListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
        }

        protected override void DoDestroy()
        {
            base.DoDestroy();
            Pool.Observer.RemoveListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
        }

        public void Init(Collectible item, ItemPanelPurpose purpose)
        {
            // A purpose outside the two cases sets up neither variant but still fills the shared
            // fields below.
            switch (purpose)
            {
                case ItemPanelPurpose.MyItem:
                    InitMyItem(item);
                    break;
                case ItemPanelPurpose.Shop:
                    InitShopItem(item);
                    break;
            }

            GameObject itemContainer = GetChildGameObject(UI, "ItemContainer");
            GameObject itemFrame = GetChildGameObject(UI, "ItemFrame");
            CreateItemPreview(itemContainer.transform, item, itemFrame);
            GetChildGameObject(this.UI, "TextItemName").GetComponent<Drarorel.ClientSDK.Localization.LocalizableText>().text = item.Name;
            GetChildGameObject(this.UI, "TextItemDescription").GetComponent<Drarorel.ClientSDK.Localization.LocalizableText>().text = item.Description;
            // Attractivity is written into the text's token "0" with the group-separated "n"
            // format.
            GetChildGameObject(this.UI, "TextIncome").GetComponent<Drarorel.ClientSDK.Localization.LocalizableText>().SetLocalTokenValue("0", item.Attractivity.ToString("n", Assets.Scripts.Utils.FormatingUtils.GroupFormatInfo()));
        }

        /// <summary>
        /// Owned items hide every lock, price and buy element and show only the bought buttons with
        /// Examine.
        /// </summary>
        private void InitMyItem(Collectible collectible)
        {
            GetChildGameObject(this.UI, "ButtonsUnlocked").SetActive(false);
            GetChildGameObject(this.UI, "ButtonsLocked").SetActive(false);
            GetChildGameObject(this.UI, "IconLocked").SetActive(false);

            GetChildGameObject(this.UI, "ButtonsBought").SetActive(true);
            GetChildGameObject(this.UI, "ButtonBuy").SetActive(false);
            GetChildGameObject(this.UI, "PriceSC").SetActive(false);
            GetChildGameObject(this.UI, "PriceHC").SetActive(false);

            examineButton = GetChildGameObject(this.UI, "ButtonExamine").GetComponent<Button>();
            AttachButtonListener(examineButton.gameObject, () => ExamineButtonPressed(examineButton.gameObject, collectible));
        }

        private void InitShopItem(Collectible collectible)
        {
            buyButton = GetChildGameObject(this.UI, "ButtonBuy").GetComponent<Button>();
            AttachButtonListener(buyButton.gameObject, () => BuyButtonPressed(buyButton.gameObject, collectible));

            // Both price texts are filled, and only the object matching the price currency stays
            // active.
            var price = collectible.GetPrice("buy");

            GameObject priceSC = GetChildGameObject(this.UI, "PriceSC");
            GameObject priceHC = GetChildGameObject(this.UI, "PriceHC");
            priceSC.SetActive(price.Value.Currency == Drarorel.Multiplayer.CurrencyType.Soft);
            priceHC.SetActive(price.Value.Currency == Drarorel.Multiplayer.CurrencyType.Hard);
            GetChildGameObject(priceSC, "TextPrice").GetComponent<UnityEngine.UI.Text>().text = price.Value.Amount.ToString("n", FormatingUtils.GroupFormatInfo());
            GetChildGameObject(priceHC, "TextPrice").GetComponent<UnityEngine.UI.Text>().text = price.Value.Amount.ToString("n", FormatingUtils.GroupFormatInfo());

            // Example: an owner at level 5 and an item at level 7 leave the item locked, with "7"
            // shown under ButtonsLocked and the preview animation stopped.
            bool isItemUnlocked = Pool.Model.Owner.Level >= collectible.Level;

            GetChildGameObject(this.UI, "ButtonsUnlocked").SetActive(isItemUnlocked);
            GetChildGameObject(this.UI, "ButtonsLocked").SetActive(!isItemUnlocked);
            GetChildGameObject(this.UI, "IconLocked").SetActive(!isItemUnlocked);

            UnityEngine.UI.Text levelNumberText =  GetChildGameObject( GetChildGameObject(this.UI, "ButtonsLocked"), "TextLevelNumber").GetComponent<UnityEngine.UI.Text>();
            {
                int level = collectible.Level;
                levelNumberText.text = level.ToString();
            }

            // The ItemContainer animator runs only for unlocked items.
            this.GetComponentFromChildWithName<Animator>("ItemContainer").enabled = isItemUnlocked;

        }

        private void CreateItemPreview(Transform parent, Collectible collectible, GameObject fitParent)
        {
            // If there is no model asset for the key, the panel is left without a preview.
            GameObject model = Pool.Assets.GetCollectibleItem(collectible.Key);
            if (model != null)
            {
                GameObject previewModel = (GameObject)GameObject.Instantiate(model);
                previewModel.transform.SetParent(parent.transform);
                // The local transform is reset after SetParent, so the model sits at the
                // container's origin with no rotation and unit scale.
                previewModel.transform.localPosition = Vector3.zero;
                previewModel.transform.localRotation = Quaternion.identity;
                previewModel.transform.localScale = Vector3.one;
                previewModel.layer = LayerMask.NameToLayer("UI");

                // The fitter is pointed at this renderer and at the frame's RectTransform, with
                // rotation and centring switched on.
                MeshUiFitter meshUiFitter = previewModel.AddComponent<MeshUiFitter>();
                MeshRenderer meshRenderer = previewModel.GetComponent<MeshRenderer>();
                meshUiFitter.mesh = meshRenderer;
                meshUiFitter.parentRectTransform = fitParent.GetComponent<RectTransform>();
                meshUiFitter.minScale = 0.1f;
                meshUiFitter.safeMargin = 0.2f;
                meshUiFitter.IsObjectRotating = true;
                meshUiFitter.CenterObject = true;
                meshRenderer.sortingOrder = ItemsSortingOrder;
            }
        }

        private void BuyButtonPressed(GameObject button, Collectible collectible)
        {
            // The name is resolved through the text provider and sent with the collectible and the
            // button's world position to whatever handles ProductBuyButtonPressedEvent.
            var itemName = Drarorel.SDK.Providers.ProviderContainer.GetText().GetText(collectible.Name);
            Pool.Observer.FireEvent(new ProductBuyButtonPressedEvent(itemName, collectible, button.transform.position));
        }

        private void ExamineButtonPressed(GameObject button, Collectible collectible)
        {
            Pool.Observer.FireEvent(new SeeCollectibleButtonPressedEvent(collectible.ID));
        }

        private void HandleTransactionStateChange(TransactionStateChangeEvent e)
        {
            // buyButton is set only for Shop panels, so owned-item panels ignore transaction
            // changes.
            if(buyButton != null)
                buyButton.interactable = !(e.state == TransactionStateChangeEvent.State.Started);
        }
    }
}
