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

        Wheel = WheelOfFortune,

        Standard = WheelOfFortune,

        /// <summary>
        /// The collectible-cards minigames (Drop, Collectible1) are the cards game.
        /// </summary>
        Drop = Cards,

        Collectible1 = Cards,
    }
}
