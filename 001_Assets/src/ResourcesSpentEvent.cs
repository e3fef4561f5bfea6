/*
 * Event carrying the currency type and the long amount of resources that were spent.
 */
using Drarorel.Multiplayer;

public class ResourcesSpentEvent : AbstractEvent
{
    public CurrencyType resourceType;
    public long amount;

    public ResourcesSpentEvent(CurrencyType resourceType, long amount)
    {
        this.resourceType = resourceType;
        this.amount = amount;
    }
}
