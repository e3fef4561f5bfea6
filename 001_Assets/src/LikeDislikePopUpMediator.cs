/*
 * Forwards the popup's like and dislike clicks as LikeButtonPressedEvent and
 * DislikeButtonPressedEvent on the shared observer.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.UI;

public class LikeDislikePopUpMediator : BaseMediator
{
	/// <summary>
	/// Looks up the view component on every access instead of caching it.
	/// </summary>
	public LikeDislikePopUpView View
	{
		get
		{
			return base.UI.GetComponent<LikeDislikePopUpView>();
		}
	}

	protected override void OnInit()
	{
		base.OnInit();
		base.AttachButtonListener(View.LikeButton.gameObject, OnLikeButtonClick);
		base.AttachButtonListener(View.DislikeButton.gameObject, OnDisLikeButtonClick);
	}

	private void OnLikeButtonClick()
	{
		Pool.Observer.FireEvent<LikeButtonPressedEvent>(new LikeButtonPressedEvent());
	}

	private void OnDisLikeButtonClick()
	{
		Pool.Observer.FireEvent<DislikeButtonPressedEvent>(new DislikeButtonPressedEvent());
	}
}
