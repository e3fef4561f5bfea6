/*
 * A transaction with a long ID that converts to and from bytes, using a state object.
 */
namespace Drarorel.Principal
{
    public interface ITransaction
    {
        long ID { get; }
        void FromBytes(object state, long transID, byte[] bytes, int offset, int count);
        byte[] ToBytes(object state);
    }
}
