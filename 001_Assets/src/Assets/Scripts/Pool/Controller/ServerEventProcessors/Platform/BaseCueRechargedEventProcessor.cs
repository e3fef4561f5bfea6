/*
 * Applies a successful cue recharge: the owned cue's Lifetime is reset to its OriginValue, then
 * listeners get CueChangedEvent followed by a successful TransactionStateChangeEvent.
 */
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.Platform;
using Drarorel.Multiplayer.Products;
using UnityEngine;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform
{
    /// <summary>
    /// CueRechargedEventProcessor and AfterMatchCueRechargedEventProcessor extend this and add
    /// their own FSM change around the base call.
    /// </summary>
    internal class BaseCueRechargedEventProcessor : SingleEventProcessor<CueRechargedServerEvent>
    {
        public BaseCueRechargedEventProcessor()
        {
        }

        public override void ProcessEvent(CueRechargedServerEvent e)
        {
            Cue cueOwned = Pool.Model.Inv.GetCue(e.CueId);
            cueOwned.Lifetime = cueOwned.OriginValue;

            Pool.Observer.FireEvent<CueChangedEvent>(new CueChangedEvent(cueOwned));

            Pool.Observer.FireEvent<TransactionStateChangeEvent>(new TransactionStateChangeEvent(TransactionStateChangeEvent.State.Successful));
        }
    }
}
