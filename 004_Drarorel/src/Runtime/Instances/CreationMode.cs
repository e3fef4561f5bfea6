/*
 * Byte-backed creation strategies; Create is 0, the default.
 */
namespace Drarorel.Runtime.Instances {
    public enum CreationMode : byte {
        Create,
        Pool,
        Singleton
    }
}
