/*
 * Cash package definitions built on PaymentProductsDef, shared through one instance created on
 * first Instance access.
 */
namespace Drarorel.Multiplayer.Client.Definitions
{
  public class CashPackagesDef : PaymentProductsDef
  {

    static CashPackagesDef instance;

    public CashPackagesDef()
    {

    }

    public static CashPackagesDef Instance
    {
      get
      {
        return instance ?? (instance = new CashPackagesDef());

      }
    }
  }
}
