/*
 * Coin package definitions built on PaymentProductsDef, shared through one instance created on
 * first Instance access.
 */
namespace Drarorel.Multiplayer.Client.Definitions
{
  public class CoinsPackagesDef : PaymentProductsDef
  {

    static CoinsPackagesDef instance;

    public CoinsPackagesDef()
    {

    }

    public static CoinsPackagesDef Instance
    {
      get { return instance ?? (instance = new CoinsPackagesDef()); }


    }

  }
}
