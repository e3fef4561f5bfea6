/*
 * Pairs invite events with cancellations in list order. New invites wait in a queue, and a cancel
 * that arrives while any invite is queued moves them all, plus the cancel, into the result.
 */
using System.Collections.Generic;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Events.Friends;

namespace Assets.Scripts.Pool.Controller.ServerEventPreProcessor
{
    public class FriendInviteEventPreprocessor : AbstractControllerEventPreprocessor
    {
        public FriendInviteEventPreprocessor()
		{
		}

        public override System.Collections.Generic.List<AbstractControllerEvent> PreprocessEventList(System.Collections.Generic.List<AbstractControllerEvent> list)
	    {
			var result = new List<AbstractControllerEvent>();
			var queue = new List<AbstractControllerEvent>();

			foreach(var e in list)
			{
				var newEvent = e as NewInviteServerEvent;
				var removeEvent = e as InviteCanceledServerEvent;
				if(newEvent != null)
				{
					queue.Add(e);
				}
				// Invites are not matched by identity. Example: [N1, N2, C1, C2, N3] gives [N1,
				// N2, C1]. C2 meets an empty queue, and N3 has no later cancel.
				if(removeEvent != null && queue.Count > 0)
				{
					result.AddRange(queue);
					result.Add(removeEvent);
					queue.Clear();
				}
			}
			return result;
	    }
    } 
}
