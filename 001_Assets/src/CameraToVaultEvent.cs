/// <summary>
/// Event carrying one flag, toVault, set by its constructor.
/// </summary>
public class CameraToVaultEvent : AbstractEvent 
{
    public bool toVault;

    public CameraToVaultEvent(bool toVault) 
    {
        this.toVault = toVault;
    }
}
