/*
 * Builds and maintains the 3D club room around the pool table: the owner and opponent avatars, a
 * random crowd of visitor avatars, collectible trophies and the scene fog. Everything is driven by
 * observer events that OnInit registers, so OnInit must run before any handler can fire. Login and
 * tutorial end rebuild the owner and the visitors. Leaving the match screen rebuilds both players
 * at their after-match spots and plays win or loss emotions, while entering it removes them. The
 * visitor count follows owner attractivity, and collectibles are kept in a dictionary keyed by id
 * so each one is spawned only once.
 */
using AppFsm = Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller;
using Assets.Scripts.Pool.Events.Application;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.PreMatch;
using Assets.Scripts.Pool.Events.Room;
using Assets.Scripts.Pool.Events.TutorialEnd;
using Assets.Scripts.Pool.Events.User;
using Assets.Scripts.Utils;
using Drarorel;
using Drarorel.ClientSDK.Core.Tweener;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Products;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AppScreen = Assets.Scripts.Pool.Events.Application.ScreenTransitionFinishedEvent.ScreenType;

public class ClubMediator : BaseMediator
{
	/// <summary>
	/// Cue definition id given to every visitor; GenerateVisitors falls back to the first defined
	/// cue when no definition has this id.
	/// </summary>
	private const int VISITOR_CUE_ID = 47;

    [SerializeField]
    private GameObject _lighting;
    
	/// <summary>
	/// Captured in OnInit; SetFogEnabled treats fog density as a fraction of this value, from 0 to
	/// 1.
	/// </summary>
	private float defaultFogDensity;

	/// <summary>
	/// The running fade, if any; it is set to null when a fade completes and halted when a new fade
	/// is requested.
	/// </summary>
	private Drarorel.ClientSDK.Core.Tweener.Tweener fogTweener;

	private List<GameObject> OnlineUsersPlaceHolders;

	private List<GameObject> OfflineUsersPlaceHolders;

	/// <summary>
	/// Holds the online placeholders first, then the offline ones; GenerateVisitors copies this
	/// list and draws seats from the copy.
	/// </summary>
	private List<GameObject> AllPlaceHolders;

	private GameObject OpponentAfterMatchPlaceHolder;
        
	private GameObject OpponentPlaceHoler;

	private GameObject OwnerPlaceHolder;

	private GameObject TableLamp;

	public AvatarView OwnerAvatar;

	public AvatarView OpponentAvatar;

	public IList<AvatarView> OnLineFriends;

	public IList<AvatarView> OffLineFriends;

	private int maxOnlineUsers = 4;

	private int maxOfflineUsers = 4;

	/// <summary>
	/// Spawned collectible objects keyed by collectible id.
	/// </summary>
	private Dictionary<short, GameObject> CollectableItems = new Dictionary<short, GameObject>();

	protected override void OnInit()
	{
		// Read before any fade has touched the density, so it holds the scene's configured value.
		defaultFogDensity = RenderSettings.fogDensity;
		InstantiateChild (_lighting, this.UI.transform);

		OnlineUsersPlaceHolders = new List<GameObject>(maxOnlineUsers);
		AllPlaceHolders = new List<GameObject>(maxOnlineUsers + maxOfflineUsers);
		// Placeholders are found by child name, e.g. AvatarOnline1 through AvatarOnline4 when
		// maxOnlineUsers is 4.
		for(int i = 1; i <= maxOnlineUsers; i++)
		{
			OnlineUsersPlaceHolders.Add(GetChildGameObject("AvatarOnline" + i));
			AllPlaceHolders.Add(OnlineUsersPlaceHolders[i - 1]);
		}

		OfflineUsersPlaceHolders = new List<GameObject>(maxOfflineUsers);
		for(int i = 1; i <= maxOfflineUsers; i++)
		{
			OfflineUsersPlaceHolders.Add(GetChildGameObject("AvatarOffline" + i));
			AllPlaceHolders.Add(OfflineUsersPlaceHolders[i - 1]);
		}

		OpponentPlaceHoler = GetChildGameObject("AvatarOpponent");
		OwnerPlaceHolder = GetChildGameObject("AvatarOwner");
		OpponentAfterMatchPlaceHolder = GetChildGameObject("AvatarOpponentAfterMatch");

		TableLamp = GetChildGameObject ("TableLamp01");

		OnLineFriends = new List<AvatarView>();
		OffLineFriends = new List<AvatarView>();

		// All handlers are registered before base.OnInit runs.
		Pool.Observer.AddListener<ScreenTransitionFinishedEvent>(this.OnMatchScreenOutEvent);
		Pool.Observer.AddListener<CollectibleObtainedEvent>(this.OnCollectibleObtained);
		Pool.Observer.AddListener<OwnerLoggedInEvent>(HandleUserLogged);
		Pool.Observer.AddListener<NewOpponentAssignedEvent>(this.HandleNewOpponentAssigned);
		Pool.Observer.AddListener<ActiveCueChangedEvent>(this.HandleActiveCueChange);
		Pool.Observer.AddListener<AttractivityChangedEvent>(this.HandleAttractivityChanged);
		Pool.Observer.AddListener<TutorialEndedEvent>(this.OnTutorialEndedEvent);
        Pool.Observer.AddListener<ToggleLampVisibleEvent>(OnToggleLampVisibleEvent);
		Pool.Observer.AddListener<CueChangedEvent>(this.HandleCueChanged);

		base.OnInit();
	}

    private void OnToggleLampVisibleEvent(ToggleLampVisibleEvent e)
    {
        TableLamp.SetActive(e.visible);
    }

	private void HandleActiveCueChange(ActiveCueChangedEvent e)
	{
		this.OwnerAvatar.SetCue(Pool.Model.Inv.GetCue(e.NewCueId));
	}

	private void HandleCueChanged(CueChangedEvent e)
	{
		// A changed cue with the same user product id as the owner's active cue belongs to the
		// owner.
		if(e.ChangedCue.UserProductID == Pool.Model.Owner.ActiveCue.UserProductID) // Owner
		{
			if(this.OwnerAvatar != null)
			{
				this.OwnerAvatar.SetCue(Pool.Model.Owner.ActiveCue);
			}
		}
		else // Opponent
		{	
			// Cues found in the owner's inventory are skipped, so an owner cue that is not the
			// active one is never put on the opponent.
			var isOwnerCue = Pool.Model.Inv.GetCue(e.ChangedCue.UserProductID) != null;

			if(!isOwnerCue && this.OpponentAvatar != null)
			{
				this.OpponentAvatar.SetCue(e.ChangedCue);
			}
		}
	}

	private void HandleNewOpponentAssigned(NewOpponentAssignedEvent e)
	{
		if(this.OpponentAvatar != null)
		{
			this.OpponentAvatar.Destroy();
		}

		this.CreateOpponentAvatar();

	}

	private void HandleAttractivityChanged(AttractivityChangedEvent e)
	{
		this.GenerateVisitors ();
	}

	/// <summary>
	/// Resets the room for the logged-in owner. It makes sure the owner has a game avatar and
	/// rebuilds the owner and the visitors. It then destroys every spawned collectible and re-adds
	/// one for each collectible in the inventory.
	/// </summary>
	private void HandleUserLogged(OwnerLoggedInEvent obj)
	{

		if (Pool.Model.Owner.GameAvatar == null)
		{
			Pool.Model.Owner.GameAvatar = Pool.UI.Avatars.GetRandomAvatar();
		}
		
		
		if(this.OwnerAvatar != null)
		{
			this.OwnerAvatar.Destroy();
			this.ClearVisitors();
		}

		this.CreateOwnerAvatar();

		this.GenerateVisitors ();

		foreach(var item in this.CollectableItems)
		{			
			Destroy(item.Value);
		}
		
		this.CollectableItems.Clear();

		foreach (var item in Pool.Model.Inv.GetCollectibles())
		{
			this.AddCollectableInRoom(item.Value.ID);
		}
	}

	/// <summary>
	/// Destroys every visitor avatar in both lists and then empties the lists.
	/// </summary>
	private void ClearVisitors()
	{
		foreach (var item in this.OnLineFriends)
		{
			item.Destroy();
		}

		this.OnLineFriends.Clear();

		foreach(var item in this.OffLineFriends)
		{
			item.Destroy();
		}

		this.OffLineFriends.Clear();
	}

	private void GenerateVisitors()
	{
		//clear
		this.ClearVisitors();

		// For example, attractivity 450 gives 4 visitors. The maximum of 8 equals the total number
		// of placeholders, so there is always a free seat.
		int amountOfUsers = GetAmountOfUsers(Pool.Model.Owner.Attractivity);
		
		//create new around "table"
		List<GameObject> listOfUsers = new List<GameObject>(AllPlaceHolders);

		for(int i = 0; i < amountOfUsers; ++i)
		{
			// Draws a random free seat; the RemoveAt below takes it out of the copy, so no two
			// visitors share a placeholder.
			int index = Pool.Random.Next(listOfUsers.Count);

			var avatar = Pool.UI.Avatars.CreateRandomAvatar(listOfUsers[index]);

			var cue = Pool.Defs.Cues.GetItemById(VISITOR_CUE_ID) ?? Pool.Defs.Cues.GetAllItems()[0];

			avatar.SetCue(cue);

			// Every visitor goes into OnLineFriends; IsOnline records whether its seat is an
			// online or an offline placeholder, judged by the placeholder's name.
			OnLineFriends.Add(avatar);

			OnLineFriends[i].IsOnline = listOfUsers[index].name.Contains("Online");

			listOfUsers.RemoveAt(index);
		}
	}

	/// <summary>
	/// Maps attractivity to a visitor count using inclusive upper bounds: up to 300 gives 3, 301 to
	/// 600 gives 4, and so on, with anything above 2000 giving 8.
	/// </summary>
	private int GetAmountOfUsers(long attractivity)
	{
		if(attractivity <= 300)
			return 3;

		if(attractivity <= 600)
			return 4;

		if(attractivity <= 1000)
			return 5;

		if(attractivity <= 1500)
			return 6;

		if(attractivity <= 2000)
			return 7;

		return 8;
	}

	public void ShowGreetings()
	{
		this.OwnerAvatar.ShowEmotions (AvatarView.Emotions.Greetings);

		if(this.OpponentAvatar != null)
		{
			this.OpponentAvatar.ShowEmotions (AvatarView.Emotions.Greetings);
		}
	}


	/// <summary>
	/// The avatar is destroyed after delay seconds through WaitFor, even when delay is 0. The field
	/// is then cleared so later null checks find no opponent.
	/// </summary>
	public void HideOpponent(float delay = 1F)
	{
		WaitFor (delay, new Action(() => {
			if(this.OpponentAvatar != null)
			{
				this.OpponentAvatar.Destroy ();
				this.OpponentAvatar = null;
			}	
		}));
	}

	public GameObject GetCollectibleGameObject(short id)
	{
		if(CollectableItems.ContainsKey(id))
		{
			return CollectableItems[id];
		}

		return null;
	}

	/// <summary>
	/// Fades fog density between 0 and defaultFogDensity over fadeDuration seconds; the tweener
	/// takes the duration in milliseconds, so 0.5 becomes 500.
	/// </summary>
	public void SetFogEnabled(bool value, float fadeDuration = 0f)
	{
		if (this.fogTweener != null)
		{
			// Halts any earlier fade first so that two tweens never write the density at the same
			// time.
			this.fogTweener.StopAllCoroutines();
		}

		// RenderSettings.fog is switched on when a fade in starts and off when a fade out ends, so
		// a repeat request while already in that state does nothing.
		if (RenderSettings.fog == value)
		{
			return;
		}

		float target = value ? 1 : 0;
		// Starting from the current fraction keeps an interrupted fade smooth; for example, a
		// density at half the default starts the new fade at 0.5.
		float start = RenderSettings.fogDensity / defaultFogDensity;

		if (value)
		{
			RenderSettings.fog = true;
		}

		this.fogTweener = TweenerHelper.CustomUpdate(gameObject,  f => 
			{
				RenderSettings.fogDensity = f * this.defaultFogDensity; 
			},
			start, target, (int)(fadeDuration * 1000),  (o) => 
			{
				fogTweener = null;
				RenderSettings.fog = value;
			}, Easing.Linear);
	}

	private void OnCollectibleObtained(CollectibleObtainedEvent e)
	{
		if (e.Collectible != null)
		{
			AddCollectableInRoom(e.Collectible.ID);

			var col = GetCollectibleGameObject(e.Collectible.ID);

			
		}
	}

	/// <summary>
	/// Looks up the collectible definition, loads its prefab by key and spawns it unless the id is
	/// already in the dictionary. When the prefab is missing, the error is logged and nothing is
	/// added.
	/// </summary>
	private void AddCollectableInRoom(short itemID)
	{
		var collectible = Pool.Defs.Collectibles.GetItemById(itemID);
		
		GameObject resource = Pool.Assets.GetCollectibleItem(collectible.Key);
		
		if(resource == null)
		{
			Logger.WriteError ("ClubMediator.AddCollectableInRoom", "There is no expected prefab "+collectible.Key+" in folder Prefabs/ItemsCollectible/" );
			return;
		}
		
		// Skips ids that are already present, since Dictionary.Add throws on a duplicate key.
		if(GetCollectibleGameObject(itemID) == null)
		{
			CollectableItems.Add(itemID, GameObject.Instantiate(resource));
		}
	}
        
	/// <summary>
	/// Reacts only to the match screen. Entering it removes the owner and the opponent from the
	/// club; leaving it rebuilds them at their after-match spots and shows their reactions.
	/// </summary>
	private void OnMatchScreenOutEvent(ScreenTransitionFinishedEvent e)
	{
		if(e.Screen == AppScreen.Match)
		{
			if(e.Type == AppFsm.TransitionType.TransitionIn)
			{
				if(this.OwnerAvatar != null)
				{
					this.OwnerAvatar.Destroy();
					this.OwnerAvatar = null;
				}
								
				// A delay of 0 still schedules the removal through WaitFor instead of destroying
				// the opponent at once.
				this.HideOpponent(0);

            }
            else if(e.Type == AppFsm.TransitionType.TransitionOut)
            {
                // Without match data there is no winner or opponent to show, so no players are
                // rebuilt.
                if (Pool.Model.Match == null)
                {
                    return;
                }

				// A match with no winner counts as a loss, so the owner complains.
				var isWinner = Pool.Model.Match.Winner != null ? Pool.Model.Match.IsOwnerWinner () : false;
				
				if(this.OwnerAvatar == null)
				{
					this.CreateOwnerAvatar();
				}

				if(this.OpponentAvatar != null)
				{
					this.OpponentAvatar.Destroy();
				}
								
				// Passing true selects the after-match placeholder.
				this.CreateOpponentAvatar(true);

				this.GenerateVisitors();

				// A winning owner applauds and the losing opponent complains.
				this.OwnerAvatar.ShowEmotions( isWinner ? AvatarView.Emotions.Applause : AvatarView.Emotions.Complain );

				this.OpponentAvatar.ShowEmotions(isWinner ? AvatarView.Emotions.Complain : AvatarView.Emotions.Applause );

				// Visitors applaud only when the owner wins.
				if(isWinner)
				{
					foreach(var item in this.OnLineFriends)
					{
						item.ShowEmotions(AvatarView.Emotions.Applause);
					}
				}
            }
        }
    }


	private void OnTutorialEndedEvent(TutorialEndedEvent e)
	{
		if(this.OwnerAvatar == null)
		{
			this.CreateOwnerAvatar();
		}

		this.GenerateVisitors();
	}

	/// <summary>
	/// Spawns the owner at its placeholder holding the active cue, or the first inventory cue when
	/// the active id is not found. It then publishes the avatar as Pool.UI.OwnerAvatar.
	/// </summary>
	private void CreateOwnerAvatar()
	{
		this.OwnerAvatar = Pool.UI.Avatars.CreateAvatar(Pool.Model.Owner.GameAvatar, OwnerPlaceHolder);
		
		var cue =  Pool.Model.Inv.GetCue(Pool.Model.Owner.ActiveCueID);

		this.OwnerAvatar.SetCue(cue ?? Pool.Model.Inv.GetCues()[0]);

		this.OwnerAvatar.IsOwner = true;
				
		Pool.UI.OwnerAvatar = this.OwnerAvatar;
	}

	/// <summary>
	/// Spawns the opponent with its model avatar or a random one, and aftermatch picks the
	/// after-match placeholder. Its cue comes from the current match, so Pool.Model.Match must be
	/// set.
	/// </summary>
	private void CreateOpponentAvatar(bool aftermatch = false)
	{
		var avatar = Pool.Model.Opponent.GameAvatar ?? Pool.UI.Avatars.GetRandomAvatar();

		this.OpponentAvatar = Pool.UI.Avatars.CreateAvatar(avatar, aftermatch == false ? OpponentPlaceHoler : OpponentAfterMatchPlaceHolder);
		
		this.OpponentAvatar.SetCue(Pool.Model.Match.GetOpponent().Cue);
	}
}
