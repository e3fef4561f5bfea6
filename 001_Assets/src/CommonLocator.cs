/// <summary>
/// Holds one shared global observer and one shared AssetManager in static fields.
/// </summary>
public class CommonLocator 
{
    public static IGlobalObserver Observer = new Observer();
    public static IAssetManager Assets = new AssetManager();
}
