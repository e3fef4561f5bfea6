namespace Drarorel.Multiplayer.Products
{
    public enum AvatarCategory
    {
        Unknown = 0,

        Male = 1,

        Female = 2,

        /// <summary>
        /// Values are explicit so that stored categories keep their meaning if entries are added.
        /// </summary>
        Premium = 3,
        /// <summary>
        /// An avatar sold inside a store package.
        /// </summary>
        Package = 4,
        /// <summary>
        /// An avatar that is not sold (it has no prices).
        /// </summary>
        SPECIAL = 5
    }
    public enum CollectibleCategory
    {
        Unknown = 0,
        Standard = 1,
        Premium = 2
    }
    public enum CueCategory
    {
        Unknown = 0,
        Standard = 1,
        Premium = 2,
        National = 3,
        Special = 4,
    }
}
