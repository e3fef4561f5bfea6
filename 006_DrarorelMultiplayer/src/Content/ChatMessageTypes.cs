namespace Drarorel.Multiplayer.Content
{
    /// <summary>
    /// QuickText is 0, Smilie 1, CustomText 2; reordering changes stored values.
    /// </summary>
    public enum ChatMessageTypes { QuickText=0,Smilie, CustomText }
}
