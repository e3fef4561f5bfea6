/*
 * Empty event with no payload, derived from AbstractEvent.
 */
using Drarorel.Multiplayer.Products;
using UnityEngine;

namespace Assets.Scripts.Pool.Events.Platform
{
    public class GameDataModifiedEvent : AbstractEvent
    {
    }
}
