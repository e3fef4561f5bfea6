/*
 * Low-severity modal popup for a failed payment. The first error entry of the ResourceException
 * picks one of four message groups by reason (match bet or shop) and by currency (coin or other).
 * The shop button opens the matching coin or cash shop. Error may be assigned before or after
 * initialization, and both paths end in SetContent.
 */
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events.Club;
using Drarorel.Multiplayer;
using System;
using UnityEngine;

public class NotEnougthMoneyPopUpMediator : BaseMediator, IModalPopUp
{
	private ResourceException error;

	private GameObject noCashMatchGroup;

	private GameObject noCoinsMatchGroup;

	private GameObject noCashShopGroup;

	private GameObject noCoinsShopGroup;

	public ModalPopUpSeverity Severity
	{
		get
		{
			return ModalPopUpSeverity.Low;
		}
	}

	/// <summary>
	/// Before init the value is only stored and OnInit applies it; after init it is applied at
	/// once.
	/// </summary>
	public ResourceException Error
	{
		get
		{
			return error;
		}
		set
		{
			error = value;
			if (inited)
			{
				SetContent(value);
			}
		}
	}

	protected override void PreInit()
	{
		base.PreInit();
		UIParent = Pool.UI.SpecialPopUpParent.transform;
	}

	protected override void OnInit()
	{
		base.OnInit();
		noCoinsShopGroup = GetChildGameObject("NoCoinsShop");
		noCashShopGroup = GetChildGameObject("NoCashShop");
		noCashMatchGroup = GetChildGameObject("NoCashMatch");
		noCoinsMatchGroup = GetChildGameObject("NoCoinsMatch");
		// All four groups start hidden, so SetContent only has to activate one.
		noCoinsShopGroup.SetActive(false);
		noCashShopGroup.SetActive(false);
		noCashMatchGroup.SetActive(false);
		noCoinsMatchGroup.SetActive(false);
		if (Error != null)
		{
			SetContent(Error);
		}
		AttachButtonListener("OkButton", new Action(Destroy));
		AttachButtonListener("ShopButton", new Action(HandleShopButton));
	}

	/// <summary>
	/// Bet errors use the match groups and any other reason uses the shop groups; any currency
	/// other than Coin is shown as cash.
	/// </summary>
	private void SetContent(ResourceException exception)
	{
		if (exception.errors[0].Reason == PoolResourceController.Reason.Bet)
		{
			if (exception.errors[0].currency == CurrencyType.Coin)
			{
				noCoinsMatchGroup.SetActive(true);
			}
			else
			{
				noCashMatchGroup.SetActive(true);
			}
		}
		else if (exception.errors[0].currency == CurrencyType.Coin)
		{
			noCoinsShopGroup.SetActive(true);
		}
		else
		{
			noCashShopGroup.SetActive(true);
		}
	}

	/// <summary>
	/// Opens the coin shop for a coin error and the cash shop otherwise, then closes the popup.
	/// </summary>
	private void HandleShopButton()
	{
		if (error.errors[0].currency == CurrencyType.Coin)
		{
			Pool.Observer.FireEvent<ClubMenuTriggeredEvent>(new ClubMenuTriggeredEvent(ClubMenuState.CoinsShop));
		}
		else
		{
			Pool.Observer.FireEvent<ClubMenuTriggeredEvent>(new ClubMenuTriggeredEvent(ClubMenuState.CashShop));
		}
		Destroy();
	}

	public void CloseWithDefaultAction()
	{
		Destroy();
	}
}
