/*
 * After the lobby is left, moves the pre-match state machine either back to opponent choosing or
 * to LeftClouds. The choice comes from a predicate supplied at construction.
 */
using System;
using UnityEngine;

using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.PreMatch
{
    using Service.DrarorelPlatform;
    using Events.PreMatch;


    class LobbyLeftEventProcessor: SingleEventProcessor<LobbyLeftCtrlEvent>
    {
        private readonly PreMatchFsm preMatchFsm;
        /// <summary>
        /// Evaluated on each event, so its answer reflects conditions at processing time, not at
        /// construction.
        /// </summary>
        private readonly Func<bool> IsOpponentChoosingPossible;

        public LobbyLeftEventProcessor(PreMatchFsm preMatchFsm,  Func<bool> isOpponentChoosingPossible)
        {
            this.preMatchFsm = preMatchFsm;
            IsOpponentChoosingPossible = isOpponentChoosingPossible;
        }

        public override void ProcessEvent(LobbyLeftCtrlEvent e)
        {
			if(IsOpponentChoosingPossible())
				preMatchFsm.ChangeState(PreMatchState.OpponentChoosing, PreMatchImpulse.LobbyLeftEvent);
			else
				preMatchFsm.ChangeState(PreMatchState.LeftClouds, PreMatchImpulse.LobbyLeftEvent);
        }
    }
}
