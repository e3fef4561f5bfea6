/*
 * Runs the pre-match app state: it wires server-event processors to a PreMatchFsm, handles the
 * screen's back, random-opponent and friend buttons, and reacts to FSM changes. After the entry
 * animation it either shows opponent choosing or, for a random opponent, requests a search at
 * once. Each FSM change updates the screen, switches the app to the match once the handshake is
 * done or back to the club when the clouds are left, and then processes queued events. Leaving
 * animates into the match only after a completed handshake.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Controller.ServerEventInterpret;
using Assets.Scripts.Pool.Controller.ServerEventInterpret.User;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Application;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Friends;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Friends.MatchInvite;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Match.Connect;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform.Room;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.PreMatch;
using Assets.Scripts.Pool.Defs;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Application;
using Assets.Scripts.Pool.Events.Friends;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.PreMatch;
using Assets.Scripts.Pool.Events.Tutorial;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.View.Screen;
using Drarorel.ClientSDK.Core;
using Drarorel.Data.Persisted;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Events;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Rooms;
using Drarorel.Multiplayer.Users;
using UnityEngine;
using Action = System.Action;

namespace Assets.Scripts.Pool.Controller.AppFsm.PreMatchState
{
	class PreMatchStateCtrl : DeferringStateCtrl<PreMatchScreen>
	{
		private Stage stage;

		private PreMatchFsm preMatchFsm;
		
		/// <summary>
		/// Random or Friends; with Friends, opponent choosing is shown only when
		/// IsOpponentChoosingPossible holds.
		/// </summary>
		private PreMatchOpponentType type;
		
		/// <summary>
		/// A plain SyncController, handed to the resume and connection-status processors.
		/// </summary>
		protected SyncController syncController;
		
		public PreMatchStateCtrl(Stage stage, PreMatchOpponentType type = PreMatchOpponentType.Random)
		{
		    this.type = type;
			this.stage = stage;
			
			preMatchFsm = new PreMatchFsm();
			preMatchFsm.OnStateChange += HandleStateChanged;
			
			syncController = new SyncController(screen);
		}
		
		/// <summary>
		/// Every processor that changes pre-match state gets the same preMatchFsm, so its
		/// transitions are checked against PreMatchFsm's table.
		/// </summary>
		protected override void InitProcessors()
		{
			base.InitProcessors();
			
			eventProcessors.Add(new SearchOpponentRequestEventProcessor(preMatchFsm));
			eventProcessors.Add(new RoomJoinedEventProcessor(preMatchFsm));
			eventProcessors.Add(new MatchStartEventProcessor(preMatchFsm));
			eventProcessors.Add(new PlayerConnectEventProcessor(preMatchFsm));
			eventProcessors.Add(new HandshakeDoneEventProcessor(preMatchFsm));
			eventProcessors.Add(new LobbyJoinedEventProcessor());
			eventProcessors.Add(new LobbyLeftEventProcessor(preMatchFsm, IsOpponentChoosingPossible));
			eventProcessors.Add(new LobbyJoinFailedEventProcessor(preMatchFsm, stage));	
			eventProcessors.Add(new LeaveLobbyRequestEventProcessor());
			eventProcessors.Add(new PreMatchServerControlEventProcessor(preMatchFsm, stage, IsOpponentChoosingPossible));

			// Friend-invite processors are registered only for PvP stages.
			if (stage.Type == StageType.PvP)
			{
				eventProcessors.Add(new InviteStatusChangedEventProcessor());
				eventProcessors.Add(new PreMatchNewInviteEventProcessor(preMatchFsm, Pool.Controller.Friends));
				eventProcessors.Add(new PreMatchCanceledInviteEventProcessor(Pool.Controller.Friends, preMatchFsm));
				eventProcessors.Add(new SendInviteRequestEventProcessor(preMatchFsm));
				eventProcessors.Add(new CancelInviteRequestEventProcessor(preMatchFsm));
			}
			
			eventProcessors.Add(new PreMatchResumeStartedEventProcessor(preMatchFsm, syncController));
			eventProcessors.Add(new PreMatchResumeFinishedEventProcessor(preMatchFsm, syncController));
			eventProcessors.Add(new PreMatchConnectionStatusChangedEventProcessor(preMatchFsm, syncController));
			
			
			eventProcessors.Add(new CurrencyChangedEventProcessor(new HashSet<PoolResourceController.Reason>
			{
				PoolResourceController.Reason.Bet,
				PoolResourceController.Reason.Buying
			}));

			eventProcessors.Add(new CurrencyPackageBoughtEventProcessor());
			eventProcessors.Add(new CurrencyPackageBuyingFailedEventProcessor());
		}
		
		protected override void RegisterViewEventHandlers()
		{
			base.RegisterViewEventHandlers();
			// Listeners added here are removed in UnregisterViewEventHandlers; both lists must
			// stay in step or a handler outlives this state.
			Pool.Observer.AddListener<BackButtonPressedEvent>(HandleBackButtonPressed);
			Pool.Observer.AddListener<RandomOpponentButtonPressedEvent>(HandleRandomOpponentPressed);
			Pool.Observer.AddListener<FriendButtonPressedEvent>(HandleFriendOpponentPressed);
		}
		
		protected override void UnregisterViewEventHandlers()
		{
			base.UnregisterViewEventHandlers();
			Pool.Observer.RemoveListener<BackButtonPressedEvent>(HandleBackButtonPressed);
			Pool.Observer.RemoveListener<RandomOpponentButtonPressedEvent>(HandleRandomOpponentPressed);
			Pool.Observer.RemoveListener<FriendButtonPressedEvent>(HandleFriendOpponentPressed);
		}
		
		public override void TransitionIn()
		{
			screen.In();
			screen.StartTransitionIn(HandleViewTransitionInFinished);
		}

		public override void TransitionOut()
		{
			// Only a finished handshake plays the transition into the match; any other exit
			// completes at once without animation.
			if (preMatchFsm.State == PreMatchState.HandShakeDone)
			{
				screen.StartTransitionToMatch(HandleViewTransitionOutFinished);
			}
			else
			{
				HandleViewTransitionOutFinished();
			}
		}

		private void HandleViewTransitionInFinished()
		{
			TransitionInFinished();
			
			// The chooser screen is only shown when friends can be picked; a random match searches at
			// once, and an accepted invite's match already searches with its invitation.
			if (IsOpponentChoosingPossible())
			{
				preMatchFsm.ChangeState(PreMatchState.OpponentChoosing, PreMatchImpulse.EnteringAnimationDone);
			}
			else if (type == PreMatchOpponentType.Random)
			{
				Pool.Controller.EventRouter.DispatchEvent(new SearchOpponentRequestCtrlEvent(stage, null));	
			}
		}
		
		private void HandleStateChanged(PreMatchState oldState, PreMatchState newState)
		{
			screen.HandlePreMatchStageChanged(newState);
			
			// HandShakeDone and LeftClouds each replace this app state; the queued events are
			// still processed afterwards in this method.
			if (newState == PreMatchState.HandShakeDone)
			{
				fsm.SwitchState(new MatchStateCtrl());
			}

			if (newState == PreMatchState.LeftClouds)
			{
				fsm.SwitchState(new ClubStateCtrl(ClubMenuState.StageSelectionPvP));
			}
			
			ProcessQueuedEvents();
		}

		private void HandleViewTransitionOutFinished()
		{
			screen.Out();
			TransitionOutFinished();
		}

		private void HandleRandomOpponentPressed(RandomOpponentButtonPressedEvent e)
		{
			// Same request as the automatic random-opponent search after the entry animation.
			Pool.Controller.EventRouter.DispatchEvent(new SearchOpponentRequestCtrlEvent(stage, null));
		}

		private void HandleFriendOpponentPressed(FriendButtonPressedEvent e)
		{
			Pool.Controller.EventRouter.DispatchEvent(new SendInviteRequestCtrlEvent(e.Friend, stage));
		}
		
		private void HandleBackButtonPressed(BackButtonPressedEvent e)
		{
			// Back acts only in OpponentChoosing (return to club), FriendRespondWaitingCanExit
			// (cancel invite) and LobbyPvPEnteredCanExit (leave lobby); in the non-CanExit wait
			// states it is ignored until a TimedAction advances them.
			if (preMatchFsm.State == PreMatchState.OpponentChoosing)
			{
				fsm.SwitchState(new ClubStateCtrl(ClubMenuState.None));
			}

			if (preMatchFsm.State == PreMatchState.FriendRespondWaitingCanExit)
			{
				Pool.Controller.EventRouter.DispatchEvent(new CancelInviteRequestCtrlEvent());
			}
			
			if (preMatchFsm.State == PreMatchState.LobbyPvPEnteredCanExit)
			{
				Pool.Controller.EventRouter.DispatchEvent(new LeaveLobbyRequestCtrlEvent());
			}
		}
		
		private bool IsOpponentChoosingPossible()
		{
			// Needs both the login manager's Facebook flag and a persisted Facebook-auth network;
			// e.g. a Facebook login on a PvE stage, or with type Random, still returns false.
			bool isFacebook = Pool.Service.Platform.LoginManager.IsFacebook && PreferencesBase.Nid.Network == NetworkType.FacebookAuth;
			return isFacebook && stage.Type == StageType.PvP  && type == PreMatchOpponentType.Friends; 
		}
	}
}
