/// <summary>
/// The resource that a flying particle animation stands for.
/// </summary>
public enum ResourceParticleType
{
    Cash,
    Coins,
    Xp,
    Stars,
    Attractivity
}
