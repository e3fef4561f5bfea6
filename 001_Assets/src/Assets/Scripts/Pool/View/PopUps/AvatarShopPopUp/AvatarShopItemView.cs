/*
 * Holds the Inspector references for one avatar shop tile: the avatar renderer, one overlay panel
 * per item state, and the buy and select buttons with their price texts. The mediator toggles and
 * fills them.
 */
using Assets.Scripts.Common.View.Mediators;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps.AvatarShopPopUp
{
	public class AvatarShopItemView : Assets.Scripts.Common.View.Mediators.View
	{
		public AvatarView AvatarView;

		[Header("Panels")]
		public Transform PanelOverSelected;
		public Transform PanelOverBuySC;
		public Transform PanelOverBuyHC;
		public Transform PanelOverBuyRealMoney;
		public Transform PanelOverBought;

		public GameObject ButtonBuySC;
		public Text ButtonBuySCPriceText;

		public GameObject ButtonBuyHC;
		public Text ButtonBuyHCPriceText;

		public GameObject ButtonBuyRealMoney;
		public Text ButtonBuyRealMoneyText;

		public GameObject ButtonSelect;
	}
}
