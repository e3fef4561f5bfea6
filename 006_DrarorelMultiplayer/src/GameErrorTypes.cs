/*
 * Holds one integer error code constant, PluginNotRegistered, valued 1.
 */
namespace Drarorel.Multiplayer
{
    public class GameErrorTypes
    {
        public const int PluginNotRegistered = 1;
    }
}
