/*
 * Four count change kinds; Increment is zero and the default.
 */
namespace UniRx
{
    public enum CountChangedStatus
    {
        Increment,
        Decrement,
        Empty,
        Max
    }
} // namespace UniRx
