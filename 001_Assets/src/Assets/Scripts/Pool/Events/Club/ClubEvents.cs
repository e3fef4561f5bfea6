/*
 * Club and shop events, each a holder for the values passed to its constructor. Lists of unlocked
 * cues or collectibles come in two forms with the same field, one built on AbstractEvent and one
 * on AbstractControllerEvent. Other events carry a target club menu, a shown collectible, a
 * recharging cue's id or offer screen data. The like and rate prompt events carry nothing.
 */
using System.Collections.Generic;

using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Events;
using Assets.Scripts.Pool.Controller.AppFsm;
using ClubState = Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Common.Events;

namespace Assets.Scripts.Pool.Events.Club
{
    public class ClubMenuTriggeredEvent : AbstractEvent
    {
        /// <summary>
        /// ClubMenuState is nested in the AppFsm ClubState and is reached through the ClubState
        /// alias above.
        /// </summary>
        public ClubState.ClubMenuState TargetMenu;

        public ClubMenuTriggeredEvent(ClubState.ClubMenuState targetMenu)
        {
            this.TargetMenu = targetMenu;
        }
    }

    class CollectibleItemShownEvent : AbstractEvent
    {
        public Collectible Item;

        public CollectibleItemShownEvent(Collectible item)
        {
            this.Item = item;
        }
    }

    class UnlockedCollectiblesEvent : AbstractEvent
    {
        /// <summary>
        /// The list reference is stored, not copied, so later changes made by the sender are seen
        /// by handlers.
        /// </summary>
        public List<Collectible> NewCollectibles;

        public UnlockedCollectiblesEvent(List<Collectible> newCollectibles)
        {
            this.NewCollectibles = newCollectibles;
        }
    }

    class UnlockedCuesEvent : AbstractEvent
    {
        public List<Cue> NewCues;

        public UnlockedCuesEvent(List<Cue> newCues)
        {
            this.NewCues = newCues;
        }
    }

    class UnlockedCuesCtrlEvent : AbstractControllerEvent
    {
        /// <summary>
        /// Same payload as UnlockedCuesEvent, but on the controller event base.
        /// </summary>
        public List<Cue> NewCues;

        public UnlockedCuesCtrlEvent(List<Cue> newCues)
        {
            this.NewCues = newCues;
        }
    }

    class UnlockedCollectiblesCtrlEvent : AbstractControllerEvent
    {
        public List<Collectible> NewCollectibles;

        public UnlockedCollectiblesCtrlEvent(List<Collectible> newCollectibles)
        {
            this.NewCollectibles = newCollectibles;
        }
    }

    class CueRechargingStartedEvent : AbstractEvent
    {
        public long CueId;

        public CueRechargingStartedEvent(long cueId)
        {
            this.CueId = cueId;
        }
    }

    class NewOfferEvent : AbstractEvent
    {
        public OfferScreenEventData Data;

        public NewOfferEvent(OfferScreenEventData data)
        {
            this.Data = data;
        }
    }

    class ShowLikeMyAppCtrlEvent : AbstractControllerEvent
    {
    }

    class ShowRateMyAppCtrlEvent : AbstractControllerEvent
    {
    }
}
