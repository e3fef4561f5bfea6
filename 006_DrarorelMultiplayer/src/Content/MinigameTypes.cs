namespace Drarorel.Multiplayer.Content
{
    public enum MinigameTypes
    {
        Unknown = 0,

        WheelOfFortune = 1,
        /// <summary>
        /// Cards takes the value 2, following WheelOfFortune.
        /// </summary>
        Cards,
    }
}
