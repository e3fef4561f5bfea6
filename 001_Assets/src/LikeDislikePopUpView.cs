/*
 * Holds the like and dislike buttons wired by LikeDislikePopUpMediator.
 */
using UnityEngine;
using UnityEngine.UI;

public class LikeDislikePopUpView : MonoBehaviour
{
	public Button LikeButton;

	public Button DislikeButton;
}
