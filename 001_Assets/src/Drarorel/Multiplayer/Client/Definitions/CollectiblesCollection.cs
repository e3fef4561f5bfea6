namespace Drarorel.Multiplayer.Game
{
    /// <summary>
    /// A set of collectibles that a stage rewards (Stage.RewardCollectionID). Key names its art;
    /// Order lists the IDs of its collectibles in display order.
    /// </summary>
    public class CollectiblesCollection
    {
        public short ID { get; set; }
        public string Key { get; set; }
        public short[] Order { get; set; }
    }
}
