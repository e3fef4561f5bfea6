/*
 * Three internal room camera states; Idle is zero and therefore the default.
 */
namespace Assets.Scripts.Pool.View.Camera
{
    internal enum RoomCameraState
    {
        Idle,
        InPosition,
        LookingAround
    }
}
