namespace Drarorel
{
    /// <summary>
    /// Standart game server types.
    /// </summary>
    public enum GameServerType
    {
        /// <summary>
        /// Zero is the default value of an unassigned field of this type.
        /// </summary>
        None = 0,
        Dev = 1,
        Test = 2, 
        Live = 3
    }
}
