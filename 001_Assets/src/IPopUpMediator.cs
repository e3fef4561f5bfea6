/// <summary>
/// Marks a menu popup; PoolUIManager.TopPopUp is the latest one still open.
/// </summary>
public interface IPopUpMediator
{
}
