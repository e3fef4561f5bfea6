/*
 * Room scene mediator that places avatars and collectible items. It creates the owner avatar on
 * login, an opponent avatar on the match handshake, and a number of random visitor avatars set by
 * the owner's attractivity. It reacts to match end with emotions, removes the opponent on
 * disconnect or when leaving the match state, and regenerates visitors when returning from the
 * wheel-of-fortune or cards state. Collectible objects are loaded from Resources prefabs and kept
 * by item ID, so GameMenuState can point the camera at a won item. Camera movement is updated each
 * frame once the owner has logged in.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.Room;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Users;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Game;

public class RoomMediator : BaseMediator
{
    [SerializeField]
    private GameObject _lighting;

    private List<GameObject> OnlineUsersPlaceHolders;

    private List<GameObject> OfflineUsersPlaceHolders;

    /// <summary>
    /// Online placeholders come first, then offline ones; GenerateVisitors picks visitor spots from
    /// this combined list.
    /// </summary>
    private List<GameObject> AllPlaceHolders;

    private GameObject OpponentPlaceHoler;

    private GameObject OwnerPlaceHolder;

    private CameraRoomMovement cameraMovement;

    public AvatarView OwnerAvatar;

    public AvatarView OpponentAvatar;

    public IList<AvatarView> OnLineFriends;

    public IList<AvatarView> OffLineFriends;

    private int _maxOnlineUsers = 4;

    private int _maxOffloneUsers = 4;

    /// <summary>
    /// Maps an item ID to its instantiated object in the room; each ID can hold only one object,
    /// since Dictionary.Add throws on a repeated key.
    /// </summary>
    private Dictionary<short,GameObject> CollectableItems = new Dictionary<short, GameObject>();

    protected override void OnInit()
    {
        GameObject lighting = InstantiateChild(_lighting, UI.transform);

        OnlineUsersPlaceHolders = new List<GameObject>(_maxOnlineUsers);

        AllPlaceHolders = new List<GameObject>(_maxOnlineUsers + _maxOffloneUsers);

        // Placeholders are found by the child names AvatarOnline1 to AvatarOnline4 and
        // AvatarOffline1 to AvatarOffline4; the loops count from 1, hence the i - 1 index.
        for (int i = 1; i <= _maxOnlineUsers; i++)
        {
            OnlineUsersPlaceHolders.Add(GetChildGameObject("AvatarOnline" + i));
            AllPlaceHolders.Add(OnlineUsersPlaceHolders[i - 1]);
        }

        OfflineUsersPlaceHolders = new List<GameObject>(_maxOffloneUsers);

        for (int i = 1; i <= _maxOffloneUsers; i++)
        {
            OfflineUsersPlaceHolders.Add(GetChildGameObject("AvatarOffline" + i));
            AllPlaceHolders.Add(OfflineUsersPlaceHolders[i-1]);
        }

        OpponentPlaceHoler = GetChildGameObject("AvatarOpponent");

        OwnerPlaceHolder = GetChildGameObject("AvatarOwner");

        OnLineFriends = new List<AvatarView>();
        OffLineFriends = new List<AvatarView>();

        Pool.Observer.AddListener<MatchEndEvent>(OnMatchEndEvent);
        Pool.Observer.AddListener<MatchDisconnectedEvent>(OnMatchDisconnected);
        Pool.Observer.AddListener<CollectibleObtainedEvent>(OnCollectibleObtained);
        Pool.Observer.AddListener<OwnerLoggedInEvent>(HandleUserLogged);
        Pool.Observer.AddListener<MatchHandshakeDoneEvent>(HandleHandShake);
        Pool.UI.OnStateChange += OnViewStateChanged;

        base.OnInit();
    }

    private void OnMatchDisconnected(MatchDisconnectedEvent obj)
    {
        if (OpponentAvatar != null)
        {
            OpponentAvatar.Destroy();
        }
    }

    private void OnViewStateChanged(AbstractViewState from, AbstractViewState to)
    {
        if (from is MatchState)//This one occures when match is ended, players are in the result state
        {
            if (OpponentAvatar != null)
                WaitFor(1f, OpponentAvatar.Destroy);
        }else if (from is WheelOfFortuneState || from is CardsState)
        {
            GenerateVisitors();
        }
    }

    private void HandleHandShake(MatchHandshakeDoneEvent obj)
    {
        // The stage ID modulo 6 indexes the default presets for an opponent without its own
        // avatar; for example, stage 8 maps to preset 2.
        int stage = Pool.Model.Match.GetStage().ID % 6;

        PoolAvatar avatar = Pool.Model.Opponent.GameAvatar == null ? Pool.Defs.Avatar.Presets[stage] : Pool.Model.Opponent.GameAvatar;

        OpponentAvatar = Pool.UI.Avatars.CreateAvatar(avatar, OpponentPlaceHoler);
    }


    void HandleUserLogged(OwnerLoggedInEvent obj)
    {
        // Camera movement is created on the first login only, and Update does nothing before that.
        if (cameraMovement == null)
            cameraMovement = new CameraRoomMovement();

        if (Pool.Model.Owner.GameAvatar == null)
        {
            Pool.Model.Owner.GameAvatar = Pool.UI.Avatars.GetRandomAvatar();
          
        }

        // On a repeat login, the previous owner avatar and all visitors are removed before
        // everything is rebuilt.
        if (OwnerAvatar != null)
        {
            OwnerAvatar.Destroy();

            foreach (AvatarView avatarView in OnLineFriends)
            {
                avatarView.Destroy();
            }
            OnLineFriends.Clear();

            foreach (AvatarView avatarView in OffLineFriends)
            {
                avatarView.Destroy();
            }
            OffLineFriends.Clear();
        }

        OwnerAvatar = Pool.UI.Avatars.CreateAvatar(Pool.Model.Owner.GameAvatar, OwnerPlaceHolder);
        OwnerAvatar.IsOwner = true;
        Pool.UI.OwnerAvatar = OwnerAvatar;

        GenerateVisitors();



        // Collectible objects are rebuilt from the current inventory, so items from a previous
        // login do not remain in the room.
        foreach (KeyValuePair<short, GameObject> collectible in CollectableItems)
        {
            Destroy(collectible.Value);
        }

        CollectableItems.Clear();

        foreach(KeyValuePair<short,Collectible> collectible in Pool.Model.Inv.GetCollectibles())
        {
            AddCollectableInRoom(collectible.Value.ID);
        }
    }

    private void GenerateVisitors()
    {
        //First cleaning of our owner apartment
        foreach (AvatarView avatarView in OnLineFriends)
        {
            avatarView.Destroy();
        }
        OnLineFriends.Clear();

        foreach (AvatarView avatarView in OffLineFriends)
        {
            avatarView.Destroy();
        }
        OffLineFriends.Clear();

        // Each visitor takes a random free placeholder, which is then removed from the pool so no
        // two visitors share one. For example, attractivity 450 fills four of the eight spots. All
        // visitors go into OnLineFriends, with IsOnline set from whether the placeholder name
        // contains Online.
        int amountOfUsers = GetAmountOfUsers(Pool.Model.Owner.Attractivity);
        Debug.Log("Adding visitor : " + amountOfUsers);
        //Now we created the cleaning friends array
        List<GameObject> cleanFriends = new List<GameObject>();

        cleanFriends.AddRange(AllPlaceHolders);

        for (int i = 0; i < amountOfUsers; i++)
        {
            int randomInd = Pool.Random.Next(cleanFriends.Count);
            OnLineFriends.Add(Pool.UI.Avatars.CreateRandomAvatar(cleanFriends[randomInd]));
            OnLineFriends[i].IsOnline = cleanFriends[randomInd].name.Contains("Online");
            cleanFriends.RemoveAt(randomInd);
        }

    }

    /// <summary>
    /// Thresholds are inclusive: 300 gives 3, 301 gives 4, and anything above 2000 gives 8, which
    /// equals the total number of placeholders.
    /// </summary>
    private int GetAmountOfUsers(long attractivity)
    {
        if (attractivity <= 300)
            return 3;

        if (attractivity <= 600)
            return 4;

        if (attractivity <= 1000)
            return 5;

        if (attractivity <= 1500)
            return 6;

        if (attractivity <= 2000)
            return 7;

        return 8;

    }

    /// <summary>
    /// Requires both OwnerAvatar and OpponentAvatar to be set, as neither is null-checked.
    /// </summary>
    public void ShowGreetings()
    {
        OwnerAvatar.ShowEmotions(AvatarView.Emotions.Greetings);
        OpponentAvatar.ShowEmotions(AvatarView.Emotions.Greetings);
    }

    public GameObject GetCollectibleGameObject(short id)
    {
        if (CollectableItems.ContainsKey(id))
        {
            return CollectableItems[id];
        }

        return null;
    }

    private void OnCollectibleObtained(CollectibleObtainedEvent e)
    {
        if(e.Collectible != null)
        {

            AddCollectableInRoom(e.Collectible.ID);
        }
    }

    private void AddCollectableInRoom(short itemID)
    {
        Collectible coll = Pool.Defs.Collectibles.GetItemById(itemID);
        // The collection ID is read from the item profile as an int and converted to short through
        // its string form, so a value outside the short range makes Parse throw.
        CollectiblesCollection coll_coll = Pool.Defs.CollectibleCollections.GetItemById(short.Parse(coll.Profile.GetValue<int>("collectionID").ToString()));
        // Prefabs are looked up under a Resources folder at Prefabs/ItemsCollectible/, then the
        // collection key, then the item key.
        GameObject prefabItem = Resources.Load<GameObject>("Prefabs/ItemsCollectible/" + coll_coll.Key + "/" + coll.Key);
        if (prefabItem == null)
        {
            Debug.LogError("There is no expected prefab " + coll.Key + " in folder Prefabs/ItemsCollectible/" + coll_coll.Key);
        }

        CollectableItems.Add(itemID, Instantiate<GameObject>(prefabItem));
    }

    private void OnMatchEndEvent(MatchEndEvent e)
    {
        // No emotions are shown when there is no recorded match or it has no winner.
        if (Pool.Model.LastMatch == null || Pool.Model.LastMatch.Winner == null)
        {
            return;
        }
        // The emotions are mirrored: the owner applauds on a win and facepalms otherwise, the
        // opponent does the reverse, and visitors applaud only when the owner wins.
        bool ownerWon = Pool.Model.LastMatch.Winner.UserID == Pool.Model.Owner.UserID;

        OwnerAvatar.ShowEmotions(ownerWon ? AvatarView.Emotions.Applause : AvatarView.Emotions.Facepalm);
        OpponentAvatar.ShowEmotions(!ownerWon ? AvatarView.Emotions.Applause : AvatarView.Emotions.Facepalm);
        if (ownerWon)
            foreach (AvatarView avatarView in OnLineFriends)
            {
                avatarView.ShowEmotions(AvatarView.Emotions.Applause);
            }
    }

    private void Update()
    {
        if(cameraMovement != null)
             cameraMovement.Update();
    }
}
