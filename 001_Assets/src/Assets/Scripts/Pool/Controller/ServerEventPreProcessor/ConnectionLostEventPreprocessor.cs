/*
 * Finds the latest Connected status event in the list and returns every connection status event
 * before it, newest first. That Connected event and everything after it are left out, and without
 * a Connected event the result is empty.
 */
using System.Collections.Generic;
using Assets.Scripts.Common.Events;
using Drarorel.Net;
using Assets.Scripts.Pool.Events.Platform;

namespace Assets.Scripts.Pool.Controller.ServerEventPreProcessor
{
    public class ConnectionLostEventPreprocessor : AbstractControllerEventPreprocessor
    {
        public ConnectionLostEventPreprocessor()
		{
		}

        public override System.Collections.Generic.List<AbstractControllerEvent> PreprocessEventList(System.Collections.Generic.List<AbstractControllerEvent> list)
	    {
			var result = new List<AbstractControllerEvent>();

            ConnectionStatusChangedServerEvent goodEvent = null;
            // Example: [lost A, Connected B, lost C, Connected D] gives [C, B, A].
            for(int i = list.Count - 1; i >= 0; i--)
			{
                var current = list[i] as ConnectionStatusChangedServerEvent;
                if (current == null) continue;

                if (goodEvent == null && current.NewStatus == ConnectionStatus.Connected)
                    goodEvent = current;

                if (goodEvent != null && !object.ReferenceEquals(current, goodEvent))
                    result.Add(current);
			}
			return result;
	    }
    }
}
