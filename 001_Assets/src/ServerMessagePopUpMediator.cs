/// <summary>
/// Activation only enables the dialog and does nothing else.
/// </summary>
class ServerMessagePopUpMediator : DialogPopUpMediator
{

    public override void OnActivate()
    {
        SetEnable(true);
    }

}
