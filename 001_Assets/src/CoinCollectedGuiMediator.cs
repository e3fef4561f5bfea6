/*
 * Shows a short-lived "+ amount" label at a viewport-relative spot and destroys itself after
 * lifetime seconds.
 */
using UnityEngine;
using UnityEngine.UI;


internal class CoinCollectedGuiMediator : BaseMediator
{
	public Vector3 viewportPosition = new Vector3();
	public int amount;
	private Text _amountText;

	[SerializeField]
	private float lifetime = 2.0f;

	protected override void OnInit()
	{
		base.OnInit();
		this._amountText = GetComponentFromChildWithName<Text>("TextAmountOfCoins 1");
		// amount and viewportPosition are read only here, so they must be set before OnInit runs.
		this._amountText.text = "+ " + this.amount.ToString();

		var safearea = Assets.Scripts.Pool.Pool.UI.MainCanvas.GetComponent<RectTransform>();

		var parent = UI.GetComponent<RectTransform>();
		// Scales the viewport fraction by the main canvas size; e.g. (0.5, 0.25) on a 1000×800
		// canvas gives (500, 200).
		parent.anchoredPosition = new Vector2(viewportPosition.x*safearea.rect.width, viewportPosition.y*safearea.rect.height);

		WaitFor(lifetime, Destroy);
	}
}
