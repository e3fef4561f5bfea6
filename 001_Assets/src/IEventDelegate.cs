/// <summary>
/// Receives the answer to TrialpayEvent.IsAvailable.
/// </summary>
public interface IEventDelegate
{
    void IsAvailable(TrialpayEvent tpEvent, bool isAvailable);
}
