using Drarorel.Multiplayer.Maths;
using UnityEngine;

/// <summary>
/// Carries the aim direction, pointing away from the cue ball.
/// </summary>
public class AimDirectionChangedEvent : AbstractEvent
{
    public Vector3 dirFromBall;

    /// <summary>
    /// Creates aim changed event.
    /// </summary>
    public AimDirectionChangedEvent(Vector3 dirFromBall)
    {
        this.dirFromBall = dirFromBall;
    }

    /// <summary>
    /// Constructor from phx direction.
    /// </summary>
    public AimDirectionChangedEvent(Vector2i phxDirection)
    {
        // Without a physics model dirFromBall stays at its default zero vector.
        if (Assets.Scripts.Pool.Pool.Model.Physics == null) return;

        // The phx direction of the cue ball is the opposite of the aim direction, which points from the cue ball.
        this.dirFromBall = -Assets.Scripts.Pool.Pool.Model.Physics.GetDirectionFromPhx(phxDirection);
    }

}
