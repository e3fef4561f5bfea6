/*
 * Narrows bundle products to the single highest-priority bundle a user may buy, judged by level
 * limits and ownership.
 */
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Drarorel.Collections;
using Drarorel.Multiplayer.Providers.Store;
namespace Drarorel.Multiplayer.Client.Definitions
{
  public class BundlePackagesDef : ProductDefBase
  {

    static BundlePackagesDef instance;

    public BundlePackagesDef()
    {

    }

    public static BundlePackagesDef Instance
    {
      get { return instance ?? (instance = new BundlePackagesDef()); }
    }

    public Collection<StoreProduct> GetBuyableBundles(PoolGameUser user, Inventory inv)
    {
      var items = GetAllItems();
      // Removes a bundle when the user's level falls outside its minLevel to maxLevel profile
      // range (defaults 0 and the maximum level), or when it is unique and the inventory already
      // holds the product whose id is the purchase amount.
      items.RemoveAll(product =>
      {
        var minLevel = product.PayableProduct.Profile.GetInt32("minLevel", 0);
        if (user.Level < minLevel)
          return true;
        var maxLevel = product.PayableProduct.Profile.GetInt32("maxLevel", Assets.Scripts.Pool.Pool.Defs.XpValues.MaxLevel);
        if (user.Level > maxLevel)
          return true;
        var unique = product.PayableProduct.Profile.GetBoolean("unique", false);
        if (inv.GetSystemProduct((short)product.PayableProduct.Purchase.Amount) != null)
        {
          if (unique == true)
            return true;
        }
        return false;
      }
      );

      StoreProduct highPP = null;
      foreach (var item in items)
      {
        // Strict greater-than keeps the first of equal priorities, so priorities 3, 5, 5 pick the
        // first 5.
        if (highPP == null || item.PayableProduct.Priority > highPP.PayableProduct.Priority)
          highPP = item;
      }
      if (highPP != null)
      {
        var theItem = new Collection<StoreProduct>();
        theItem.Add(highPP);
        return theItem;
      }

      // Reached only when no bundle is left, so the list is empty.
      return items;
    }

  }

}
