/*
 * View state for the collectible-cards minigame: In hides avatar icons, enables the shared top bar
 * and opens a new cards canvas, and Out disables the bar and destroys that canvas.
 */
using Assets.Scripts.Pool;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Users;
using Drarorel.Multiplayer.Users.Rewards;
using Player;
using UnityEngine;


public class CardsState : AbstractViewState
{

    /// <summary>
    /// View instances
    /// </summary>
    private CollectibleCardsMinigameMediator cardsView;
    private TopBarMediator topBarMed;

    public CardsState()
    {

    }

    public override void In()
    {
        Pool.UI.IsVisibleAvatarIcons = false;

        // The result is used without a null check, so this state relies on a top bar already
        // existing, unlike GameMenuState.In, which creates one when it is missing.
        topBarMed = Pool.UI.GetInstance<TopBarMediator>(false);
        topBarMed.SetEnable(true);

        cardsView = Pool.UI.ShowNewCanvas<CollectibleCardsMinigameMediator>();

    }

    public override void Out()
    {
        topBarMed.SetEnable(false);

        if (cardsView != null)
        {
            Object.Destroy(cardsView.gameObject);
            // Clearing the field makes a repeated Out skip the destroy.
            cardsView = null;
        }
    }


}
