/*
 * Locator lifetime choices: default, singleton or pooling.
 */
namespace Drarorel.Runtime
{
    public enum LocatorMode : byte
    {
        Default,
        Singleton,
        Pooling
    }
}
