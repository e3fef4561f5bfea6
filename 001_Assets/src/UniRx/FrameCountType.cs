/*
 * Three frame timing kinds; Update is zero and the default.
 */
namespace UniRx
{
    public enum FrameCountType
    {
        Update,
        FixedUpdate,
        EndOfFrame
    }
} // namespace UniRx
