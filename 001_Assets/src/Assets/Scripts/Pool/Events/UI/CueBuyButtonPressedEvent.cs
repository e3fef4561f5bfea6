/*
 * Event carrying the short id of the cue to buy and the Vector3 position of the pressed button.
 */
using UnityEngine;

namespace Assets.Scripts.Pool.Events.UI
{
    internal class CueBuyButtonPressedEvent : AbstractEvent
    {
        public short CueID;
        public Vector3 ButtonPosition;
    
        public CueBuyButtonPressedEvent(short cueID, Vector3 buttonPosition)
        {
            CueID = cueID;
            ButtonPosition = buttonPosition;
        }
    }
}
