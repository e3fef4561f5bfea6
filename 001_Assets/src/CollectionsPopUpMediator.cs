/*
 * Popup mediator whose own behaviour is closing itself when CloseButton is clicked; that handler
 * is registered before the base listeners.
 */
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Games;

public class CollectionsPopUpMediator : BaseMediator, IPopUpMediator
{


    protected override void SetListeners()
    {
        OnClickHandlers.Add("CloseButton", Destroy);
        base.SetListeners();
    }
}
