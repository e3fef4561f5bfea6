/// <summary>
/// Receives the status changes of an event that it was set on with SetOnStatusChangeListener.
/// </summary>
public interface IEventStatusChangeListener
{
    void OnStatusChange(TrialpayEvent tpEvent, TPEventStatus status);
}
