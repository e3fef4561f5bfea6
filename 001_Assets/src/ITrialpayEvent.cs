/// <summary>
/// Marks an offer-wall event (TrialpayEvent and its platform forms).
/// </summary>
public interface ITrialpayEvent
{
}
