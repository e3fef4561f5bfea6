/*
 * Controls a single avatar tile in the shop. Init must run first: it stores the avatar, starts a
 * coroutine that waits for the avatar renderer, wires the buttons, subscribes to avatar and
 * transaction events, and calls Refresh. Refresh derives the item state, which drives the overlay
 * panels and prices and gates each click handler. Purchases fire events only when the state
 * matches the button and no transaction is running. DoDestroy undoes the listeners.
 */
using System.Collections;
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.View.PopUps.AvatarShopPopUp;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Providers.Store;
using Drarorel.SDK.Providers;
using UnityEngine;

namespace Assets.Scripts.Pool.View.PopUps.AvatarShopPopUp
{
    using Avatar = Drarorel.Multiplayer.Products.Avatar;
	public class AvatarShopItemMediator : MediatorWithView<AvatarShopItemView>
	{
		private Avatar avatar;
		private AvatarShopItemState itemState;
		private StoreProduct storeProduct;
		/// <summary>
		/// Mirrors the latest transaction event: true only after Started, cleared by any other
		/// state.
		/// </summary>
		private bool isBuyingInProgress;

		public AvatarShopItemState ItemState
		{
			get { return itemState; }
		}

		public void Init(Avatar avatar)
		{
			Debug.Log("Init " + avatar, this);
			this.avatar = avatar;

			storeProduct = avatar.GetStoreProduct();

			StartCoroutine(InitAvatarView());

			AttachButtonListener(View.ButtonSelect, OnButtonSelectClicked);
			AttachButtonListener(View.ButtonBuySC, OnButtonBuySCClicked);
			AttachButtonListener(View.ButtonBuyHC, OnButtonBuyHCClicked);
			AttachButtonListener(View.ButtonBuyRealMoney, OnButtonBuyRealMoneyClicked);

			Pool.Observer.AddListener<AvatarChangedEvent>(OnAvatarChanged);
			Pool.Observer.AddListener<TransactionStateChangeEvent>(OnTransactionStateChanged);

			Refresh();
		}

		protected override void DoDestroy()
		{
			base.DoDestroy();

			RemoveButtonListeners();

			Pool.Observer.RemoveListener<AvatarChangedEvent>(OnAvatarChanged);
			Pool.Observer.RemoveListener<TransactionStateChangeEvent>(OnTransactionStateChanged);
		}

		/// <summary>
		/// Reapplies the shop pose only once the renderer is ready; before that, InitAvatarView
		/// applies it.
		/// </summary>
		public override void SetEnable(bool val)
		{
			base.SetEnable(val);
			if (View.AvatarView.IsInited)
			{
				View.AvatarView.SetShopPose();
			}
		}

		/// <summary>
		/// Turns on one overlay per state, none for states not listed; price text is written only
		/// for the three purchasable states.
		/// </summary>
		private void Refresh()
		{
			itemState = avatar.GetShopItemState();

			View.PanelOverBought.gameObject.SetActive(IsOwned);
			View.PanelOverBuySC.gameObject.SetActive(itemState == AvatarShopItemState.BuyForCoins);
			View.PanelOverBuyHC.gameObject.SetActive(itemState == AvatarShopItemState.BuyForCash);
			View.PanelOverBuyRealMoney.gameObject.SetActive(itemState == AvatarShopItemState.BuyForReal);
			View.PanelOverSelected.gameObject.SetActive(itemState == AvatarShopItemState.Selected);

			switch (itemState)
			{
				case AvatarShopItemState.BuyForCash:
					View.ButtonBuyHCPriceText.text = avatar.GetCashBuyPrice().ToString();
					break;
				case AvatarShopItemState.BuyForCoins:
					View.ButtonBuySCPriceText.text = avatar.GetCoinsBuyPrice().ToString();
					break;
				case AvatarShopItemState.BuyForReal:
					View.ButtonBuyRealMoneyText.text = storeProduct.FormattedPrice;
					break;
			}

		}

		/// <summary>
		/// Polls once per frame until the renderer is initialized, then puts it on the item's layer
		/// before drawing the avatar.
		/// </summary>
		private IEnumerator InitAvatarView()
		{
			while (!View.AvatarView.IsInited)
			{
				yield return null;
			}

			View.AvatarView.RenderLayer = View.gameObject.layer;

			View.AvatarView.UpdateAvatar(avatar.AvatarProfile);
			View.AvatarView.SetShopPose();
		}

		/// <summary>
		/// Only Bought or Free avatars can be selected; one already Selected is ignored.
		/// </summary>
		private void OnButtonSelectClicked()
		{
			if (IsOwned)
			{
				Pool.Model.Owner.SetGameAvatar(avatar);
			}
		}

		private void OnButtonBuySCClicked()
		{
			if (IsReadyForBuying(AvatarShopItemState.BuyForCoins))
			{
				BuyForCoinsOrCash(View.ButtonBuySC.transform.position);
			}
		}

		private void OnButtonBuyHCClicked()
		{
			if (IsReadyForBuying(AvatarShopItemState.BuyForCash))
			{
				BuyForCoinsOrCash(View.ButtonBuyHC.transform.position);
			}
		}

		private void BuyForCoinsOrCash(Vector3 buyButtonPosition)
		{
			var textProvider = ProviderContainer.GetText();
			// Takes the part of the key after the first underscore: "avatar_12" gives "12" and
			// text key "Avatar/12"; with no underscore, IndexOf returns -1, so the whole key is
			// used.
			var seriesId = avatar.Key.Substring(avatar.Key.IndexOf("_") + 1);
			var name = textProvider.GetText("Avatar/" + seriesId, true);

			Pool.Observer.FireEvent(new ProductBuyButtonPressedEvent(name, avatar, buyButtonPosition));
		}

		private void OnButtonBuyRealMoneyClicked()
		{
			if (IsReadyForBuying(AvatarShopItemState.BuyForReal))
			{
				Pool.Observer.FireEvent(new CurrencyPackageButtonPressedEvent(storeProduct, CurrencyType.REAL_MONEY));
			}
		}

		private void OnAvatarChanged(AvatarChangedEvent evt)
		{
			Refresh();
		}

		private void OnTransactionStateChanged(TransactionStateChangeEvent evt)
		{
			isBuyingInProgress = evt.state == TransactionStateChangeEvent.State.Started;
		}

		/// <summary>
		/// The parameter shadows the field, so this compares the requested state with the stored
		/// one.
		/// </summary>
		private bool IsReadyForBuying(AvatarShopItemState itemState)
		{
			return this.itemState == itemState && !isBuyingInProgress;
		}

		private bool IsOwned
		{
			get { return itemState == AvatarShopItemState.Bought || itemState == AvatarShopItemState.Free; }
		}

	}
}
