namespace Drarorel.Multiplayer.Content
{
    /// <summary>
    /// QuickText is 0, Smilie 1, CustomText 2; reordering changes stored values. Server (3) marks
    /// a message the server sends in the players' chat; the other names are the game's names for
    /// the same types.
    /// </summary>
    public enum ChatMessageTypes { QuickText=0,Smilie, CustomText, Server,
        QuickPhrase = QuickText, Text = QuickText, Emoticon = Smilie, Icon = Smilie, TextMessage = CustomText, Custom = CustomText }
}
