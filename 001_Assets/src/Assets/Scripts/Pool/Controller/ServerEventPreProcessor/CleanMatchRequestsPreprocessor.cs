/*
 * Selects the shot, move-ball and place-ball request events that come before a still-valid shot
 * result in the list. The list is walked from the end, so the returned list is newest first, and
 * the input list is left unchanged.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Events.Match;

namespace Assets.Scripts.Pool.Controller.ServerEventPreProcessor
{
    class CleanMatchRequestsPreprocessor : AbstractControllerEventPreprocessor
    {
		private HashSet<Type> cleanedEventTypes;

        public CleanMatchRequestsPreprocessor()
		{
			cleanedEventTypes = new HashSet<Type>();
            cleanedEventTypes.Add(typeof(SendShotRequestCtrlEvent));
            cleanedEventTypes.Add(typeof(MoveBallRequestCtrlEvent));
            cleanedEventTypes.Add(typeof(PlaceBallRequestCtrlEvent));
		}

        public override List<AbstractControllerEvent> PreprocessEventList(List<AbstractControllerEvent> list)
		{
			var result = new List<AbstractControllerEvent>();
			bool actionApproved = false;

			// Example: [shot request A, valid shot result, move request B] gives [A]. B is visited
			// before any valid result has been seen.
			for(int i = list.Count - 1; i >= 0; i--)
			{
				var shotResult = list[i] as ShotResultServerEvent;
				if(shotResult != null && shotResult.IsStillValid())
					actionApproved = true;

				if(cleanedEventTypes.Contains(list[i].GetType()))
				{
					if(actionApproved)
						result.Add(list[i]);
				}
			}
			return result;
		}
    }
}
