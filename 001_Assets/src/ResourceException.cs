/*
 * ResourceError pairs a currency, an amount change and a reason. ResourceException wraps a list of
 * these in an exception event, and its constructor sets the warning level to Low instead of the
 * inherited Critical.
 */
using Drarorel.Multiplayer;
using System.Collections.Generic;

public class ResourceError
{
    public CurrencyType currency;
    public long delta;

	public PoolResourceController.Reason Reason;

    public ResourceError(CurrencyType currency, long delta, PoolResourceController.Reason reason)
    {
        this.currency = currency;
        this.delta = delta;

        Reason = reason;
    }
}

public class ResourceException : ExceptionEventBase
{
    public List<ResourceError> errors;

    public ResourceException(List<ResourceError> errors)
    {
        this.errors = errors;
        this.Level = WarningLevel.Low;
        foreach (ResourceError er in errors)
        {
            WarningLevel level = WarningLevel.Low;
            if (level > this.Level)
            {
                this.Level = level;
            }
        }
    }
}
