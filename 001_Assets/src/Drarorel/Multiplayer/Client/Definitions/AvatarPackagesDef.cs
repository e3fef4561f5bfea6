/*
 * Avatar package product definitions from ProductDefBase, shared through one instance created on
 * first Instance access.
 */
namespace Drarorel.Multiplayer.Client.Definitions
{
  public class AvatarPackagesDef : ProductDefBase
  {

    static AvatarPackagesDef instance;

    public AvatarPackagesDef()
    {

    }

    public static AvatarPackagesDef Instance
    {
      get { return instance ?? (instance = new AvatarPackagesDef()); }
    }
  }
}
