namespace Assets.Scripts.Pool.Events.Tutorial
{
    /// <summary>
    /// Payload-free event signalling that the skip tutorial button was pressed.
    /// </summary>
    internal class SkipTutorialButtonPressedEvent : AbstractEvent
    {
    }
}
