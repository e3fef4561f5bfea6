/*
 * How an instance is obtained: created new, taken from a pool, or shared as a singleton.
 */
namespace Drarorel.Runtime
{
    public enum CreationMode : byte
    {
        Create,
        Pool,
        Singleton
    }
}
