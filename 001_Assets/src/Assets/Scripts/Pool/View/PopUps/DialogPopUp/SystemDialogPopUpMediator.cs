/*
 * Same dialog as DialogPopUpMediator, but it reports System severity.
 */
using Assets.Scripts.Common.View.Mediators;

namespace Assets.Scripts.Pool.View.PopUps.DialogPopUp
{
    class SystemDialogPopUpMediator : DialogPopUpMediator
    {
        public override ModalPopUpSeverity Severity { get { return ModalPopUpSeverity.System; } }
    }
}
