/*
 * A transaction with an ID, converted to and from bytes using a caller's state object.
 */
namespace Drarorel.Principal {
    public interface ITransaction {
        long ID { get; }
        void FromBytes(object state, long transID, byte[] bytes, int offset, int count);
        byte[] ToBytes(object state);
    }
}
