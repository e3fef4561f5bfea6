namespace Assets.Scripts.Pool.Events.UI
{
    /// <summary>
    /// Payload-free event signalling a touch in the scene; its constructor does nothing.
    /// </summary>
    internal class TouchedIntoSceneEvent : AbstractEvent
    {
        public TouchedIntoSceneEvent()
        {
        }
    }
}
