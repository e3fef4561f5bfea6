/// <summary>
/// Lets the player place the cue ball; BallsAdapter updates it each frame and destroys it when
/// placing ends.
/// </summary>
public interface IBallPlacer
{
    void Update();
    void Destroy();
}
