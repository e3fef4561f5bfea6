/// <summary>
/// A popup that PoolUIManager stacks by severity; only the top one is enabled.
/// </summary>
public interface IModalPopUp
{
    ModalPopUpSeverity Severity { get; }
    void SetEnable(bool val);
    void CloseWithDefaultAction();
}
