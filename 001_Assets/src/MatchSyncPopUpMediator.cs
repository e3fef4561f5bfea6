/*
 * High-severity modal popup shown while a match resyncs; it displays a restoring message and keeps
 * the retry button hidden.
 */
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool;
using Drarorel.ClientSDK.Localization;
using UnityEngine;
using UnityEngine.UI;

internal class MatchSyncPopUpMediator : BaseMediator, IModalPopUp
{
	private BaseMediator matchGui;

	private Button retryButton;

	private GameObject loadingText;

	public ModalPopUpSeverity Severity
	{
		get
		{
			return ModalPopUpSeverity.Hi;
		}
	}

	/// <summary>
	/// Moves the popup under the special popup parent when one exists; otherwise the parent is left
	/// unchanged.
	/// </summary>
	protected override void PreInit()
	{
		if (Pool.UI == null || Pool.UI.SpecialPopUpParent == null)
		{
			return;
		}
		UIParent = Pool.UI.SpecialPopUpParent.transform;
	}

	protected override void OnInit()
	{
		base.OnInit();
		retryButton = GetComponentFromChildWithName<Button>("ButtonRetry");
		retryButton.gameObject.SetActive(false);
		loadingText = GetChildGameObject("TextLoading");
		loadingText.GetComponent<LocalizableText>().text = "PopUps/LoadingScreenPopUp/LoadingScreenPopUp/TextRestoring";
	}

	public void CloseWithDefaultAction()
	{
	}
}
