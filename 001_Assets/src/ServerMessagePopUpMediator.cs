/// <summary>
/// Its init only enables the dialog and does nothing else.
/// </summary>
class ServerMessagePopUpMediator : DialogPopUpMediator
{

    protected override void OnInit()
    {
        base.OnInit();
        SetEnable(true);
    }

}
