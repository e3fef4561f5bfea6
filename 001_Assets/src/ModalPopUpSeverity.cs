/// <summary>
/// Stacking order of modal popups: the highest severity is shown on top.
/// </summary>
public enum ModalPopUpSeverity
{
    Low,
    Hi,
    System
}
