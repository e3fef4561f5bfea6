/*
 * Declares a mediator that adds nothing to BaseMediator.
 */
using Drarorel.Multiplayer;

namespace Assets.Scripts.Pool.View.PopUps.IntroductionDialogPopUp
{
    class IntroductionDialogPopUpMediator : BaseMediator
    {
    }
}
