/// <summary>
/// Receives the offer-wall events that TrialpayDelegate routes by name to the object given to
/// Trialpay.SetEventsDelegate.
/// </summary>
public interface ITrialpayEventsDelegate
{
    void DidOpenEvent(TrialpayEvent tpEvent);

    void DidCloseEvent(TrialpayEvent tpEvent);

    void EventIsUnavailable(TrialpayEvent tpEvent);

    void OpenFlow(TrialpayEvent tpEvent, string flowId);
}
