/*
 * Byte-backed threading choices; ThreadPool is 0, the default.
 */
namespace Drarorel.Threading.Configuration {
    public enum ThreadModel : byte {
        ThreadPool,
        Worker,
        OrderedWorker,
    }
}
