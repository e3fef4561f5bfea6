namespace Drarorel.Net
{
    /// <summary>
    /// The setup of one connection attempt as the game context and the social providers pass it
    /// around; ConnectionSetup is the implementation they work with.
    /// </summary>
    public interface IConnectionSetup
    {
    }
}
