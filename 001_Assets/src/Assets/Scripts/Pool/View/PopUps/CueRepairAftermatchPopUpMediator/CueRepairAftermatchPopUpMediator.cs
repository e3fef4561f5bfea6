/*
 * Plays the after-match cue repair pop-up. It shows the active cue in repair mode and starts the
 * show and repair animations. After 3 it redraws the panel, and after 4 it fires the repaired
 * event. When the cue's definition has a recharge price, it also fires a negative money transfer.
 * Update refits the cue to its panel every frame.
 */
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool.Events.AfterMatch;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.View.Cue;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Products;
using UnityEngine;

namespace Assets.Scripts.Pool.View.PopUps.CueRepairAftermatchPopUpMediator
{
    public class CueRepairAftermatchPopUpMediator : MediatorWithView<CueRepairAftermatchPopUpView>
    {
        protected override void OnInit()
        {
            base.OnInit();

            View.CuePanel.SetCue(Pool.Model.Owner.ActiveCue, CuePanelView.CuePanelType.Repair);

            View.ShowingAnimator.SetTrigger("show");
            View.CuePanel.RepairAnimator.SetTrigger("Repair");

            // The same cue is set again once the repair animation has had time to play, so the
            // panel picks up any change to the active cue made in the meantime.
            DelayedActions.WaitFor(3, delegate 
            {
                View.CuePanel.SetCue(Pool.Model.Owner.ActiveCue, CuePanelView.CuePanelType.Repair);
            });
            
            DelayedActions.WaitFor(4, delegate
            {
                Pool.Observer.FireEvent(new AfterMatchCueRepairedEvent());
            });

            Drarorel.Multiplayer.Products.Cue cue = Pool.Defs.Cues.GetItemById(Pool.Model.Owner.ActiveCue.ID);
            GameProductPrice rechargePrice = cue.GetPrice("recharge");

            // Only cues whose definition has a "recharge" price are charged. The amount comes from
            // the owned cue's GetRechargePrice, and the definition's price supplies only the
            // currency.
            if (rechargePrice != null)
            {
                int amount = Pool.Model.Owner.ActiveCue.GetRechargePrice();            
                // The amount is negated so the transfer is a deduction: a recharge price of 50
                // becomes Money(-50, currency).
                var receivedResources = new Money(-amount, rechargePrice.Value.Currency);
                Pool.Observer.FireEvent(new TransferMoneyEvent(receivedResources, Vector3.zero, 1, null, null));
            }
        }

        void Update()
        {
            View.CuePanel.FitCueToPanel();
        }
    }

}
