/// <summary>
/// Runs Execute only when CheckConditions returns null; otherwise TryToExecute sends the returned
/// exception to the observer and returns false, and CanExecute runs the same check without
/// executing.
/// </summary>
public abstract class AbstractCommand
{
    public bool TryToExecute()
    {
        ExceptionEventBase exception;
        if ((exception = CheckConditions()) != null)
        {
            CommonLocator.Observer.ThrowException(exception);
            return false;
        }

        Execute();
        return true;
    }

    public bool CanExecute()
    {
        return CheckConditions() == null;
    }

    protected abstract void Execute();

    protected virtual ExceptionEventBase CheckConditions()
    {
        return null;
    }
}
