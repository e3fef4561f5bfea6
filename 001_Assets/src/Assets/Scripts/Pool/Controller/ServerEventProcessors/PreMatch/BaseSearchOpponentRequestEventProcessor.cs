/*
 * Handles a request to search for an opponent. The base processor records analytics, meaning
 * friend or random opponent and the lobby entry time, then asks the platform to join the lobby for
 * the requested stage. It passes the invitation token when there is an invitation. The derived
 * processor then moves the pre-match state machine into the matching lobby state. For random PvP
 * it also starts a timer coroutine that later moves to the state in which exit is allowed.
 * ProcessEvent, AllowExit and Destroy share the coroutine handle, so only one timer runs and
 * teardown stops it.
 */
using System.Collections;
using UnityEngine;
using Assets.Scripts.Pool.Defs;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Model;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using PoolEvents = Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Friends;
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using System;
using Assets.Scripts.Utils;
using Assets.Scripts.Pool.Events.Platform.Room;
using Drarorel.SDK;
using Drarorel.ClientSDK.Core;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.PreMatch
{
    using Assets.Scripts.Pool.Events.PreMatch;

    class BaseSearchOpponentRequestEventProcessor: SingleEventProcessor<SearchOpponentRequestCtrlEvent>
    {
		public BaseSearchOpponentRequestEventProcessor()
        {
        }

        public override void ProcessEvent(SearchOpponentRequestCtrlEvent e)
        {   
            // No invitation means a random opponent; any invitation marks the match as against a
            // friend.
            Pool.Model.MatchAnaliticsData.OpponentType = e.Invitation == null ? MatchAnaliticsData.PlayerType.Random : MatchAnaliticsData.PlayerType.Friend;
			Pool.Model.MatchAnaliticsData.EnterMatchLobby = DateTime.Now;

			string invitationToken = e.Invitation != null ? e.Invitation.InvitationToken : null;

			Pool.Service.Platform.GameMsgProvider.JoinLobby(e.Stage, invitationToken);
		}
	}

    class SearchOpponentRequestEventProcessor: BaseSearchOpponentRequestEventProcessor
    {
		private UnityEngine.Coroutine stateChangeCoroutine;

		private PreMatchFsm preMatchFsm;


        public SearchOpponentRequestEventProcessor(PreMatchFsm preMatchFsm)
        {
            this.preMatchFsm = preMatchFsm;
        }

		public override void Destroy()
		{
			base.Destroy();

            // Stops a pending exit timer so it cannot change the state machine after teardown.
            if(stateChangeCoroutine != null)
			    SingletonMono<CoroutineManager>.Instance.KillCoroutine(stateChangeCoroutine);
		}
		public override void ProcessEvent(SearchOpponentRequestCtrlEvent e)
        {
            base.ProcessEvent(e);
            if(e.Invitation == null)
            {
                if(e.Stage.Type == Drarorel.Multiplayer.Game.StageType.PvP)
				{
					preMatchFsm.ChangeState(PreMatchState.LobbyPvPEntered, PreMatchImpulse.SearchOpponentRequestEvent);

                    // A repeated PvP request restarts the timer instead of running a second one
                    // alongside it.
                    if(stateChangeCoroutine != null)
                        SingletonMono<CoroutineManager>.Instance.KillCoroutine(stateChangeCoroutine);
                    stateChangeCoroutine = SingletonMono<CoroutineManager>.Instance.RunCoroutine(AllowExit(Pool.Defs.Settings.LobbyExitAllowedTime));
                }
                else
					preMatchFsm.ChangeState(PreMatchState.LobbyPvEEntered, PreMatchImpulse.SearchOpponentRequestEvent);
			}
			else
			{
				preMatchFsm.ChangeState(PreMatchState.LobbyWithFriendEntered, PreMatchImpulse.SearchOpponentRequestEvent);
				Pool.Observer.FireEvent(new InviteStatusChangedEvent(FriendInviteMessageType.StartMatch, e.Invitation.GetOpponent()));
			}
        }

        IEnumerator AllowExit(float seconds)
		{
			yield return new WaitForSeconds(seconds);
			// If the state has moved on during the wait, for example because the lobby was left,
			// no change is made.
			if(preMatchFsm.State == PreMatchState.LobbyPvPEntered)
			{
				preMatchFsm.ChangeState(PreMatchState.LobbyPvPEnteredCanExit, PreMatchImpulse.TimedAction);
			}
            // Clearing the handle tells Destroy and later requests there is nothing left to kill.
            stateChangeCoroutine = null;
        }
	}
}
