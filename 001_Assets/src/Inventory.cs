/*
 * Holds owned avatars, cues, collectibles and system products, plus quick chat messages indexed
 * both by ID and by type. Adding an avatar, a cue or a new collectible announces it through
 * Pool.Observer with a matching event, while system products and messages are stored silently.
 * Getters hand out the live lists and dictionaries, so callers see later additions and can change
 * them. Chat lookups work only after SetQuickMessages has built both message maps.
 */
using System;
using System.Collections.Generic;

using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.Room;

using Drarorel.Multiplayer.Content;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Users;

public class Inventory
{
    private List<Avatar> avatars;
    private List<Cue> cues;
    private Dictionary<short, Collectible> collectibles;

    private Dictionary<short, UserProduct> systemProducts;
    /// <summary>
    /// Null until SetQuickMessages runs, and Clear leaves both message maps as they are.
    /// </summary>
    private Dictionary<short, ChatMessage> chatMessagesById;
    private Dictionary<ChatMessageTypes, IList<ChatMessage>> chatMessagesByType;

    public Inventory()
    {
        this.avatars = new List<Avatar>();
        this.cues = new List<Cue>();
        this.collectibles = new Dictionary<short, Collectible>();

        this.systemProducts = new Dictionary<short, UserProduct>();
    }

    public void Clear()
    {
        // Swaps in fresh collections instead of emptying the old ones, so lists handed out earlier
        // keep their contents. No events fire.
        this.avatars = new List<Avatar>();
        this.cues = new List<Cue>();
        this.collectibles = new Dictionary<short, Collectible>();

        this.systemProducts = new Dictionary<short, UserProduct>();

        this.avatars = new List<Avatar>();
    }

    // Avatars
    public void AddAvatar(Avatar avatar)
    {
        // Duplicates are not checked, and the event fires on every add.
        avatars.Add(avatar);

        Pool.Observer.FireEvent(new AvatarAddedEvent(avatar));
    }

    public Avatar GetAvatarByID(short id)
    {
        for (int i = 0, l = this.avatars.Count; i < l; i++)
        {
            Avatar avatar = this.avatars[i];

            // A linear search that returns the first avatar with this ID.
            if (avatar.ID == id) return avatar;
        }

        return null;
    }

    public bool HasAvatar(short id)
    {
        return this.GetAvatarByID(id) != null;
    }

    public Avatar GetAvatarByUserProductID(long id)
    {
        for (int i = 0, l = this.avatars.Count; i < l; i++)
        {
            Avatar avatar = this.avatars[i];

            // Matches on the long UserProductID, not on the short ID.
            if (avatar.UserProductID == id) return avatar;
        }

        return null;
    }

    public List<Avatar> GetAvatars()
    {
        return this.avatars;
    }

    public void AddCue(Cue c)
    {
        int i = 0;
        for (i = 0; i < cues.Count; i++)
        {
            // Keeps cues sorted by XpBoost, highest first. A new cue goes before the first cue
            // whose boost is equal or lower, so among equal boosts the newest comes first. For
            // example, boosts [30, 20, 10] with a new 20 give index 1, which yields [30, new 20,
            // 20, 10].
            if (cues[i].XpBoost <= c.XpBoost) break;
        }

        cues.Insert(i, c);

        Pool.Observer.FireEvent(new CueAddedEvent(c));
    }

    public Cue GetCue(long cueID)
    {
        for (int i = 0; i < this.cues.Count; i++)
        {
            Cue cue = this.cues[i];
            if (cue.UserProductID == cueID) return cue;
        }

        return null;
    }

    public List<Cue> GetCues()
    {
        return this.cues;
    }

    public void UpdateCue(Cue newCue)
    {
        for (int i = 0; i < this.cues.Count; i++)
        {
            Cue cue = this.cues[i];
            // Replaces in place by UserProductID without re-sorting, so the slot keeps its
            // position even if XpBoost changed. An unknown cue is ignored.
            if (cue.UserProductID == newCue.UserProductID)
            {
                this.cues[i] = newCue;
                break;
            }
        }
    }


    public void AddCollectible(Collectible c)
    {
        // Only the first collectible with a given ID is kept and announced; repeats are ignored
        // silently.
        if (!this.collectibles.ContainsKey(c.ID))
        {
            this.collectibles.Add(c.ID, c);

            Pool.Observer.FireEvent(new CollectibleObtainedEvent(c));
        }
    }

    public Collectible GetCollectible(short collectibleID)
    {
        if (this.collectibles.ContainsKey(collectibleID)) return this.collectibles[collectibleID];
        return null;
    }

    public Dictionary<short, Collectible> GetCollectibles()
    {
        return this.collectibles;
    }

    /// <summary>
    /// True when the owner has every collectible of the collection; false for an unknown one.
    /// </summary>
    public bool HaveAllItemsFromCollection(short collectionID)
    {
        var collection = Pool.Defs.CollectibleCollections.GetItemById(collectionID);
        // Array.TrueForAll returns true for an empty Order.
        return collection != null && Array.TrueForAll(collection.Order, id => GetCollectible(id) != null);
    }

    /// <summary>
    /// The highest coin amount that a collectible of the collection is substituted with, at least
    /// min and at most max (-1: no upper bound).
    /// </summary>
    public int HighestValueOfCollection(short collectionID, int min, int max)
    {
        // Starting at min means the result is never below it. For example, min 100, max 500 and
        // substitutes of 50 and 800 coins give 800, which is then capped to 500. An unknown
        // collection returns min, capped the same way.
        int highest = min;
        var collection = Pool.Defs.CollectibleCollections.GetItemById(collectionID);
        foreach (short id in collection == null ? new short[0] : collection.Order)
        {
            // A null Substitutes list counts as empty, and substitutes in other currencies are
            // skipped.
            foreach (var money in Pool.Defs.Collectibles.GetItemById(id).Substitutes ?? new List<Drarorel.Multiplayer.Money>())
            {
                if (money.Currency == Drarorel.Multiplayer.CurrencyType.Coins) highest = Math.Max(highest, money.Amount);
            }
        }
        return max < 0 ? highest : Math.Min(highest, max);
    }


    public void AddSystemProduct(UserProduct systemProduct)
    {
        // Dictionary.Add throws ArgumentException for a second product with the same ProductID.
        this.systemProducts.Add(systemProduct.ProductID, systemProduct);
    }

    public UserProduct GetSystemProduct(short productId)
    {
        UserProduct systemProduct;
        // For an unknown ID this returns the type's default value instead of throwing.
        this.systemProducts.TryGetValue(productId, out systemProduct);
        return systemProduct;
    }

    public IList<ChatMessage> GetMessagesByType(ChatMessageTypes type)
    {
        // Throws KeyNotFoundException for a type with no messages, and NullReferenceException
        // before SetQuickMessages has run.
        return this.chatMessagesByType[type];
    }

    public ChatMessage GetMessageById(short id)
    {
        if (!this.chatMessagesById.ContainsKey(id)) return null;
        return this.chatMessagesById[id];
    }

    public void SetQuickMessages(IList<ChatMessage> chatMessages)
    {
        // Rebuilt from scratch on each call. A duplicate message ID makes Add throw, which leaves
        // the maps partly filled.
        this.chatMessagesById = new Dictionary<short, ChatMessage>();
        this.chatMessagesByType = new Dictionary<ChatMessageTypes, IList<ChatMessage>>();

        foreach (ChatMessage chatMessage in chatMessages)
        {
            this.chatMessagesById.Add(chatMessage.ID, chatMessage);
            // Groups messages by type, keeping their input order within each group.
            if (!this.chatMessagesByType.ContainsKey(chatMessage.Type))
                this.chatMessagesByType.Add(chatMessage.Type, new List<ChatMessage>());

            this.chatMessagesByType[chatMessage.Type].Add(chatMessage);
        }
    }
}
