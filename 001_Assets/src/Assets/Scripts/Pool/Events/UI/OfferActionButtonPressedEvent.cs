/*
 * Event raised from an offer screen button. It carries the action type to perform, a CustomTable
 * of extra data for that action, and the Vector3 position of the pressed button.
 */
using Drarorel.Collections;
using Drarorel.Multiplayer.OfferScreens;
using UnityEngine;

namespace Assets.Scripts.Pool.Events.UI
{
    internal class OfferActionButtonPressedEvent : AbstractEvent
    {
        public OfferScreenButtonActionTypes Action;
        public CustomTable AdditionalData;
        public Vector3 ButtonPosition;

        public OfferActionButtonPressedEvent(OfferScreenButtonActionTypes action, CustomTable additionalData, Vector3 buttonPosition)
        {
            Action = action;
            AdditionalData = additionalData;
            ButtonPosition = buttonPosition;
        }
    }
}
