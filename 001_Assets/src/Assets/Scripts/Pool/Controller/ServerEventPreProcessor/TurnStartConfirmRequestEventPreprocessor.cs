/*
 * Returns the turn-start confirm requests, newest first, that are followed later in the list by
 * another confirm request or by a still-valid turn start or shot result.
 */
using System.Collections.Generic;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Events.Match;

namespace Assets.Scripts.Pool.Controller.ServerEventPreProcessor
{
    class TurnStartConfirmRequestEventPreprocessor : AbstractControllerEventPreprocessor
    {
        public TurnStartConfirmRequestEventPreprocessor()
		{
		}

        public override List<AbstractControllerEvent> PreprocessEventList(List<AbstractControllerEvent> list)
		{
			var result = new List<AbstractControllerEvent>();
			bool actionApproved = false;

			for(int i = list.Count - 1; i >= 0; i--)
			{
				var questionMarkEvent = list[i] as TurnStartConfirmRequestCtrlEvent;
				if(questionMarkEvent != null)
				{
					if(actionApproved)
						result.Add(questionMarkEvent);
				}

				var turnStart = list[i] as TurnStartServerEvent;
				var shotResult = list[i] as ShotResultServerEvent;
				// This check runs after the add, so a request never approves itself. Example: [Q1,
				// Q2] gives [Q1], because nothing after Q2 approves it.
				if(questionMarkEvent != null || (turnStart != null && turnStart.IsStillValid()) || (shotResult != null && shotResult.IsStillValid()))
					actionApproved = true;
			}
			return result;
		}
    }
}
