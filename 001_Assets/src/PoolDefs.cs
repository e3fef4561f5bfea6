/*
 * Singleton-attributed registry of game definitions. Most fields point at each definition class's
 * shared Instance, while Settings and XpDef get new objects and AvatarViewDef stays null until
 * set. The lookup helpers search several definition sets in a fixed order and return the first
 * match; when no set has the id they log a warning and return null.
 */
using Drarorel;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Client;
using Drarorel.Collections;

using Drarorel.Multiplayer.Client.Definitions;

using Drarorel.Multiplayer.Content;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Providers;
using Drarorel.Multiplayer.Providers.Store;
using Drarorel.Multiplayer.Games;
using Assets.Scripts.Pool.Defs;
using Assets.Scripts.Pool.View.Avatar;

[Singleton]
public class PoolDefs
{
    #region Fields

    public Settings Settings = new Settings();

    public AvatarsDef Avatars = AvatarsDef.Instance;
    public AvatarViewDef AvatarViewDef;
    public CuesDef Cues = CuesDef.Instance;
    public CuePackagesDef CuePackages = CuePackagesDef.Instance;
    public StageDef Stages = StageDef.Instance;
    public AvatarPackagesDef AvatarPackages = AvatarPackagesDef.Instance;
    public CollectiblesDef Collectibles = CollectiblesDef.Instance;
    public CollectibleCollectionsDef CollectibleCollections = CollectibleCollectionsDef.Instance;
    public CoinsPackagesDef CoinsPackages = CoinsPackagesDef.Instance;
    public CashPackagesDef CashPackages = CashPackagesDef.Instance;
    public BundlePackagesDef BundlePackages = BundlePackagesDef.Instance;
    public UnlockProductsDef UnlockProducts = UnlockProductsDef.Instance;
    public SkillShotDef SkillShots = SkillShotDef.Instance;

    /// <summary>
    /// Created fresh rather than shared; its level and rank lists stay null until assigned.
    /// </summary>
    public XpDef XpValues = new XpDef();

    public MinigamesDef Minigames = MinigamesDef.Instance;

    #endregion

    /// <summary>
    /// The order is avatars, cues, collectibles, then unlock products, so an id present in two sets
    /// resolves to the earlier one.
    /// </summary>
    public GameProduct GetGameProduct(short id)
    {
        GameProduct item = Avatars.GetItemById(id);

        if (item != null)
            return item;

        item = Cues.GetItemById(id);

        if (item != null)
            return item;

        item = Collectibles.GetItemById(id);

        if (item != null)
            return item;

        item = UnlockProducts.GetItemById(id);

        if (item != null)
            return item;

        Logger.WriteWarning("PoolDefs GetGameProduct", "Can't find product: " + id);

        return null;
    }

    /// <summary>
    /// Searches avatar, cash, coin and bundle packages in that order, by string product id.
    /// </summary>
    public StoreProduct GetStoreProduct(string id)
    {
        StoreProduct item = null;

        item = AvatarPackages.GetItemById(id);
        if (item != null)
            return item;

        item = CashPackages.GetItemById(id);
        if (item != null)
            return item;

        item = CoinsPackages.GetItemById(id);
        if (item != null)
            return item;

        item = BundlePackages.GetItemById(id);
        if (item != null)
            return item;

        Logger.WriteWarning("PoolDefs GetStoreProductProduct", "Can't find product: " + id);

        return null;
    }

    /// <summary>
    /// True when any one of the four package sets is empty, not only when all of them are.
    /// </summary>
    public bool ArePackageDefinitionsEmpty()
    {
        return AvatarPackages.IsEmpty() || BundlePackages.IsEmpty() ||
                CashPackages.IsEmpty() || CoinsPackages.IsEmpty();
    }
}
