/*
 * Registry of unlockable game products keyed by short ID, shared through one lazily created
 * instance.
 */
using Drarorel.Collections;
using Drarorel.Multiplayer.Games;
namespace Drarorel.Multiplayer.Client.Definitions
{
  public class UnlockProductsDef
  {
    private static UnlockProductsDef instance;
    SyncTable<short, GameProduct> items;
    private UnlockProductsDef()
    {
      items = new SyncTable<short, GameProduct>();
    }

    public static UnlockProductsDef Instance
    {
      get { return instance ?? (instance = new UnlockProductsDef()); }
    }

    public void Add(GameProduct item)
    {
      // A repeated ID is ignored, so the first product added for an ID is kept.
      if (!items.ContainsKey(item.ID))
      {
        items.Add(item.ID, item);
      }
    }

    public GameProduct GetItemById(short id)
    {
      return items.GetValue(id);
    }

    public ReadOnlyCollection<GameProduct> GetAllItems()
    {
      // Hands back the table's value collection directly.
      return items.Values;
    }
  }
}
