/*
 * Runs the pool match screen: In subscribes to match, shot, camera and connection events, creates
 * the match GUI and queues MatchBeginCmd, and Out tears all of it down again. Balls, cue view and
 * the two aim shooters appear only when a DisplaceBallsEvent arrives, so Update does nothing until
 * then. A shot goes through three steps: PlayShotEvent stores the simulation data,
 * CueShotAnimationFinishedEvent replays it as a coroutine, and BallsStoppedMovingEvent clears the
 * shot flag. At match end the balls are removed and the after-match popup gets its camera close-up
 * once queued centred notifications have finished.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller.Commands;
using Assets.Scripts.Pool.Controller.Commands.Match;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Pool.Events.User;
using Assets.Scripts.Pool.Physics;
using Assets.Scripts.Pool.View.Aiming;
using Assets.Scripts.Utils;
using Drarorel.ClientSDK.Core;
using Drarorel.ClientSDK.Localization;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Users;
using Drarorel.Net;
using UnityEngine;
using Object = UnityEngine.Object;

public class MatchState : AbstractViewState
{
	[SerializeField]
	private GameObject SlotPrefab;

	[SerializeField]
	private GameObject CameraPrefab;

	public BallsAdapter ballsAdapter;

	private AimShooterBase shooter1;

	private AimShooterBase shooter2;

	private MatchCueMediator cueMediator;

	private MatchGUIMediator _matchGuiMediator;

	private RailsMediator _railsMediator;

	private AfterMatchPopUpMediator afterMatchPopup;

	private bool isZoomedIn = true;

	private bool zooming = true;

	/// <summary>
	/// Player whose turn it is; it decides which shooter is updated and is passed to the cue view
	/// each frame.
	/// </summary>
	private MatchPlayer currentPlayer;

	/// <summary>
	/// One command object reused every frame; only its shotStarted flag changes before it is queued
	/// again.
	/// </summary>
	private TimeUpdateCmd timeUpdateCmd;

	private bool isFirstZoom;

	/// <summary>
	/// True from BallShotEvent until BallsStoppedMovingEvent, so the turn timer counts a shot as
	/// started even before the physics reports moving balls.
	/// </summary>
	private bool isBallShot;

	private GameObject _afterMatchCameraParent;

	private Camera _afterMatchCamera;

	private PoolPhxPlayback playback;

	/// <summary>
	/// Running replay coroutine, or null when none is running; the playback finished callback
	/// resets it so HandleGiveUp only stops a live replay.
	/// </summary>
	private Coroutine playbackCoroutine;

	private bool physxModelNeedsUpdate;

	/// <summary>
	/// Holds the simulation data from HandlePlayShot until the cue animation ends and
	/// HandlePlayShotCueAnimFinished uses it and clears it.
	/// </summary>
	private PlayShotEvent lastPlayShotEvent;

	public override void In()
	{
		UnityEngine.Camera.main.gameObject.GetComponent<CameraAnimation>().ZoomIn();
		_matchGuiMediator = Pool.UI.CreateViewByID<MatchGUIMediator>();
		timeUpdateCmd = new TimeUpdateCmd(false);
		Pool.Observer.AddListener<MatchStartEvent>(OnMatchStart);
		Pool.Observer.AddListener<MatchEndEvent>(OnMatchEnd);
		Pool.Observer.AddListener<DisplaceBallsEvent>(OnBallDisplace);
		Pool.Observer.AddListener<ShotFailEvent>(OnFoul);
		Pool.Observer.AddListener<PlayerSwitchedEvent>(OnSwitchPlayer);
		Pool.Observer.AddListener<TableCamZoomEvent>(HandleTableCamZoom);
		Pool.Observer.AddListener<PointInUICheckEvent>(HandleCheckPointIsInUI);
		Pool.Observer.AddListener<BallShotEvent>(HandleBallShot);
		Pool.Observer.AddListener<AimingStatusEvent>(HandleAimerEvent);
		Pool.Observer.AddListener<MatchXpObtainedEvent>(HandleSkillShotAchieved);
		Pool.Observer.AddListener<PlayShotEvent>(HandlePlayShot);
		Pool.Observer.AddListener<StopPhysxPlaybackEvent>(HandleGiveUp);
		Pool.Observer.AddListener<CueShotAnimationFinishedEvent>(HandlePlayShotCueAnimFinished);
		Pool.Observer.AddListener<LevelUpEvent>(HandleLevelUp);
		Pool.Observer.AddListener<BallsStoppedMovingEvent>(HandleBallsStoppedMoving);
		Pool.Observer.AddListener<ConnectionStatusChangedEvent>(HandleConnectionStatusChanged);
		currentPlayer = Pool.Model.Match.GetUserOnTurn();
		_matchGuiMediator.SetActivePlayer(currentPlayer);
		Pool.CmdQueue.Add(new MatchBeginCmd());
		// Sets the screen to never sleep while the match is shown.
		Screen.sleepTimeout = -1;
	}

	private void HandleBallsStoppedMoving(BallsStoppedMovingEvent e)
	{
		isBallShot = false;
	}

	private void Update()
	{
		// ballsAdapter is null until OnBallDisplace and again after Out or the end of the match,
		// so per-frame work runs only while a table is set up.
		if (!(ballsAdapter == null))
		{
			ballsAdapter.Update();
			if (!(Pool.Model.Match == null))
			{
				// Aiming input is handled only while every ball is at rest.
				if (!ballsAdapter.AreBallsMoving)
				{
					if (currentPlayer == Pool.Model.Match.GetOwner())
					{
						shooter1.Update();
					}
					else if (currentPlayer == Pool.Model.Match.GetOpponent() || !global::Drarorel.Multiplayer.Users.AIPlayer.IsAI(Pool.Model.Opponent.UserID))
					{
						shooter2.Update();
					}
				}
				// Stays true from the moment of the shot until the balls stop, which covers the
				// gap before the physics starts moving them.
				timeUpdateCmd.shotStarted = ballsAdapter.AreBallsMoving || isBallShot;
				Pool.CmdQueue.Add(timeUpdateCmd);
				cueMediator.DoUpdate(currentPlayer);
			}
		}
	}

	public override void Out()
	{
		if (ballsAdapter != null)
		{
			// Fired while HandleGiveUp is still subscribed and ballsAdapter is still set, so the
			// replay and the pocketers stop before the balls are removed.
			Pool.Observer.FireEvent(new StopPhysxPlaybackEvent());
			ballsAdapter.RemoveBalls();
			ballsAdapter.Destroy();
			ballsAdapter = null;
		}
		Pool.Observer.RemoveListener<MatchStartEvent>(OnMatchStart);
		Pool.Observer.RemoveListener<MatchEndEvent>(OnMatchEnd);
		Pool.Observer.RemoveListener<DisplaceBallsEvent>(OnBallDisplace);
		Pool.Observer.RemoveListener<PlayerSwitchedEvent>(OnSwitchPlayer);
		Pool.Observer.RemoveListener<ShotFailEvent>(OnFoul);
		Pool.Observer.RemoveListener<TableCamZoomEvent>(HandleTableCamZoom);
		Pool.Observer.RemoveListener<PointInUICheckEvent>(HandleCheckPointIsInUI);
		Pool.Observer.RemoveListener<BallShotEvent>(HandleBallShot);
		Pool.Observer.RemoveListener<AimingStatusEvent>(HandleAimerEvent);
		Pool.Observer.RemoveListener<MatchXpObtainedEvent>(HandleSkillShotAchieved);
		Pool.Observer.RemoveListener<PlayShotEvent>(HandlePlayShot);
		Pool.Observer.RemoveListener<CueShotAnimationFinishedEvent>(HandlePlayShotCueAnimFinished);
		Pool.Observer.RemoveListener<LevelUpEvent>(HandleLevelUp);
		Pool.Observer.RemoveListener<BallsStoppedMovingEvent>(HandleBallsStoppedMoving);
		Pool.Observer.RemoveListener<StopPhysxPlaybackEvent>(HandleGiveUp);
		Pool.Observer.RemoveListener<ConnectionStatusChangedEvent>(HandleConnectionStatusChanged);
		cueMediator.Destroy();
		if (shooter1 != null)
		{
			shooter1.Destroy();
			shooter1 = null;
		}
		if (shooter2 != null)
		{
			shooter2.Destroy();
			shooter2 = null;
		}
		_matchGuiMediator.Destroy();
		Pool.Model.Physics.AimLineJob.Stop();
		// Passing a Ready status closes any connection error popup that is still open when leaving
		// the match.
		HandleConnectionStatusChanged(new ConnectionStatusChangedEvent(ConnectionStatus.Ready, ConnectionStatus.Ready));
	}

	private void HandleConnectionStatusChanged(ConnectionStatusChangedEvent e)
	{
		ConnectionErrorScreenPopUpMediator instance = Pool.UI.GetInstance<ConnectionErrorScreenPopUpMediator>(false);
		// On Error or Closed the popup is opened only if none is shown yet, so repeated failures
		// do not stack popups.
		if (e.NewStatus == ConnectionStatus.Error || e.NewStatus == ConnectionStatus.Closed)
		{
			if (instance == null)
			{
				instance = Pool.UI.ShowPopUp<ConnectionErrorScreenPopUpMediator>();
			}
		}
		if (e.NewStatus == ConnectionStatus.Ready && instance != null)
		{
			instance.Destroy();
		}
	}

	private void HandleGiveUp(StopPhysxPlaybackEvent e)
	{
		if (playbackCoroutine != null)
		{
			playbackCoroutine.Stop();
		}
		ballsAdapter.StopBallPocketers();
	}

	/// <summary>
	/// Shows a notification only for the owner's own fouls. A status with no case keeps the generic
	/// "None" text and the Info icon, and only OutOfTime gets its own icon.
	/// </summary>
	private void OnFoul(ShotFailEvent e)
	{
		if (!e.IsOwners)
		{
			return;
		}
		string key = "Notifications/Match/Foul/None";
		IconMessageNotificationData.IconType icon = IconMessageNotificationData.IconType.Info;
		switch (e.Type)
		{
		case ShotResultStatus.OpponentPocketed:
			key = "Notifications/Match/Foul/OpponentPocketed";
			break;
		case ShotResultStatus.CueBallPocketed:
			key = "Notifications/Match/Foul/CueBallPocketed";
			break;
		// The three black-ball statuses share one message.
		case ShotResultStatus.BlackIsPocketedInScoreRound:
		case ShotResultStatus.BlackIsPocketedOutOfScoreRound:
		case ShotResultStatus.BlackIsFalledOut:
			key = "Notifications/Match/Foul/BlackBallPocketed";
			break;
		case ShotResultStatus.BlackFirstTouch:
			key = "Notifications/Match/Foul/BlackFirstTouch";
			break;
		case ShotResultStatus.WrongBallFirstTouch:
			key = "Notifications/Match/Foul/WrongFirstTouch";
			break;
		case ShotResultStatus.NoCushionTouches:
			key = "Notifications/Match/Foul/NoCushionTouches";
			break;
		case ShotResultStatus.NoBallTouches:
			key = "Notifications/Match/Foul/NoBallTouches";
			break;
		case ShotResultStatus.OutOfTime:
			key = "Notifications/Match/Foul/OutOfTime";
			icon = IconMessageNotificationData.IconType.FoulOutOfTime;
			break;
		}
		Pool.Notifications.Show(new IconMessageNotificationData
		{
			Header = TextManager.Instance.GetText("Notifications/Match/Foul/Foul"),
			Text = TextManager.Instance.GetText(key),
			Icon = icon
		});
	}

	/// <summary>
	/// Only stores the shot data and starts the cue animation; the replay waits for
	/// CueShotAnimationFinishedEvent.
	/// </summary>
	private void HandlePlayShot(PlayShotEvent e)
	{
		lastPlayShotEvent = e;
		cueMediator.SetBallShot();
	}

	/// <summary>
	/// Needs a PlayShotEvent to have arrived first, because it reads frame count, simulation data
	/// and event data from lastPlayShotEvent. The replay drives BallUtil.BallTransforms, scaled by
	/// the physics world scale.
	/// </summary>
	protected virtual void HandlePlayShotCueAnimFinished(CueShotAnimationFinishedEvent e)
	{
		ballsAdapter.SetBallShot();
		playback = new PoolPhxPlayback(BallUtil.BallTransforms, lastPlayShotEvent.framesCount, lastPlayShotEvent.simData, lastPlayShotEvent.eventData, Pool.Model.Physics.WorldScale());
		playback.PlaybackFinishedAction += delegate
		{
			playbackCoroutine = null;
		};
		playbackCoroutine = SingletonMono<CoroutineManager>.Instance.RunCoroutine(playback.Play());
		lastPlayShotEvent = null;
	}

	private void OnMatchStart(MatchStartEvent e)
	{
		Pool.Notifications.Show(new MatchNotificationData
		{
			Text = TextManager.Instance.GetText(Pool.Model.Match.IsOwnerTurn() ? "Notifications/Match/OwnerBreaking" : "Notifications/Match/OpponentBreaking")
		});
	}

	private void OnSwitchPlayer(PlayerSwitchedEvent e)
	{
		currentPlayer = e.currentPlayer;
		_matchGuiMediator.SetActivePlayer(currentPlayer);
		if (currentPlayer == Pool.Model.Match.GetOwner())
		{
			Pool.Notifications.Show(new MatchNotificationData
			{
				Text = TextManager.Instance.GetText("Notifications/Match/OwnerOnTurn")
			});
		}
		// Both shooters lose their aim state whatever the new player is, and the camera returns to
		// the shooting position.
		shooter1.ResetAiming();
		shooter2.ResetAiming();
		ResetCameraForShooting();
	}

	/// <summary>
	/// Builds the table for the given placement. The owner always gets AimShooterOwner. A human
	/// opponent gets AimShooterOpponent, and an AI opponent gets AimShooterAI with its skill taken
	/// from the profile's "difficulty" value, falling back to 0.1. The first turn is queued only
	/// after both shooters are set up.
	/// </summary>
	private void OnBallDisplace(DisplaceBallsEvent e)
	{
		ballsAdapter = new BallsAdapter();
		ballsAdapter.Init(e.placementID);
		cueMediator = Pool.UI.CreateViewByID<MatchCueMediator>();
		cueMediator.CueBall = ballsAdapter.CueBall;
		shooter1 = new AimShooterOwner();
		shooter1.Init(ballsAdapter.CueBall, Pool.Model.Match.GetOwner(), false);
		if (!global::Drarorel.Multiplayer.Users.AIPlayer.IsAI(Pool.Model.Opponent.UserID))
		{
			shooter2 = new AimShooterOpponent();
		}
		else
		{
			shooter2 = new AimShooterAI();
			(shooter2 as AimShooterAI).SetAISkill(Pool.Model.Opponent.Profile.GetSingle("difficulty", 0.1f));
		}
		shooter2.Init(ballsAdapter.CueBall, Pool.Model.Match.GetOpponent(), false);
		Pool.CmdQueue.Add(new TurnStartCmd());
	}

	/// <summary>
	/// Unsubscribes from MatchEndEvent at once, so a second end event is ignored.
	/// </summary>
	private void OnMatchEnd(MatchEndEvent e)
	{
		Pool.Observer.RemoveListener<MatchEndEvent>(OnMatchEnd);
		if (shooter1 != null)
		{
			shooter1.Destroy();
			shooter1 = null;
		}
		if (shooter2 != null)
		{
			shooter2.Destroy();
			shooter2 = null;
		}
		DialogPopUpMediator instance = Pool.UI.GetInstance<DialogPopUpMediator>(false);
		if (instance != null)
		{
			instance.Destroy();
		}
		afterMatchPopup = Pool.UI.ShowPopUp<AfterMatchPopUpMediator>();
		// If centred match notifications are still queued, cleanup waits for the queue to empty;
		// otherwise it runs now with type 1.
		if (!Pool.Notifications.IsQueueEmpty(PoolNotifications.Type.MatchCentered))
		{
			Pool.Notifications.OnEmptyQueue += HandleNotificationShowingComplete;
		}
		else
		{
			HandleNotificationShowingComplete(1);
		}
	}

	/// <summary>
	/// Removes the balls on every call. Only type 1 unsubscribes from OnEmptyQueue and runs the
	/// close-up: it makes a camera from CameraPrefab, hands it to CameraCloseUpEvent, starts the
	/// popup animation and destroys the camera object straight away.
	/// </summary>
	private void HandleNotificationShowingComplete(int type)
	{
		if (ballsAdapter != null)
		{
			ballsAdapter.RemoveBalls();
			ballsAdapter.Destroy();
			ballsAdapter = null;
		}
		if (type == 1)
		{
			Pool.Notifications.OnEmptyQueue -= HandleNotificationShowingComplete;
			_afterMatchCameraParent = Object.Instantiate(CameraPrefab);
			_afterMatchCamera = _afterMatchCameraParent.GetComponentInChildren<Camera>();
			Pool.Observer.FireEvent(new CameraCloseUpEvent(false, _afterMatchCamera));
			afterMatchPopup.PlayAnim = true;
			Object.Destroy(_afterMatchCameraParent);
		}
	}

	private void HandleSkillShotAchieved(MatchXpObtainedEvent e)
	{
		// The stage's star XP thresholds go with the XP values so the notification can place its
		// stars.
		List<long> starXpLevels = Pool.Model.Match.GetStage().GetStarXpLevels();
		MatchXPNotificationData data = new MatchXPNotificationData
		{
			Text = e.skillShot,
			StarsPosition = starXpLevels,
			FromBoosted = e.fromBoosted,
			FromBase = e.fromBase,
			DeltaBase = e.deltaBase,
			DeltaBoosted = e.deltaBoosted
		};
		Pool.Notifications.Show(data);
	}

	private void HandleAimerEvent(AimingStatusEvent e)
	{
		_matchGuiMediator.SetAimBallVisibility(e.State == AimingStatusState.Started);
	}

	private void HandleBallShot(BallShotEvent e)
	{
		ballsAdapter.CheckAndRemoveCueBallPlacer();
		_matchGuiMediator.AimBall.ResetAim();
		isBallShot = true;
	}

	private void ResetCameraForShooting()
	{
		UnityEngine.Camera.main.GetComponent<CameraAnimation>().PositionCameraForShooting();
		Pool.Observer.FireEvent(new TableCamZoomEvent(TableCamZoomType.ZoomOut));
	}

	private void HandleCheckPointIsInUI(PointInUICheckEvent e)
	{
		bool isPositionInUiRects = _matchGuiMediator.GetIsPositionInUiRects(e.point);
		Pool.Observer.FireEvent(new PointInUiNotifyEvent(isPositionInUiRects, e.id));
	}

	private void HandleTableCamZoom(TableCamZoomEvent e)
	{
		if (e.zoomType == TableCamZoomType.ZoomIn)
		{
			_matchGuiMediator.ZoomUiIn();
		}
		else
		{
			_matchGuiMediator.ZoomUiOut();
		}
	}

	private void HandleLevelUp(LevelUpEvent e)
	{
		LevelUpPopUpMediator levelUpPopUpMediator = Pool.UI.ShowPopUp<LevelUpPopUpMediator>();
		levelUpPopUpMediator.CashReceived = e.rewardCash;
		levelUpPopUpMediator.CoinsReceived = e.rewardCoins;
		levelUpPopUpMediator.CueReceived = e.rewardCue;
		levelUpPopUpMediator.NextLevel = e.newLevel;
		// Assumes the player rose exactly one level; a newLevel of 5 shows a change from 4 to 5.
		levelUpPopUpMediator.PrevLevel = e.newLevel - 1;
	}

	/// <summary>
	/// Asks before giving up. Ok logs the choice, stops the physics replay and sends the give-up
	/// message to the server. Back, the default button, only logs the cancel.
	/// </summary>
	public void GiveUp()
	{
		DialogPopUpMediator dialogPopUpMediator = Pool.UI.ShowPopUp<DialogPopUpMediator>();
		dialogPopUpMediator.Header = Pool.Loc.Dialogs.GiveUp.Header();
		dialogPopUpMediator.Message = Pool.Loc.Dialogs.GiveUp.Message();
		dialogPopUpMediator.Buttons = new ButtonProperties[2]
		{
			new ButtonProperties
			{
				Label = Pool.Loc.ButtonOk,
				CallBack = delegate
				{
					PoolAnalitics.LogGameUiAction("give-up", "ok", 0L, Pool.Model.Match.GetStage().Key);
					Pool.Observer.FireEvent(new StopPhysxPlaybackEvent());
					Pool.Service.Platform.Context.User.MsgSender.SendGiveUp();
				}
			},
			new ButtonProperties
			{
				Label = Pool.Loc.ButtonBack,
				CallBack = delegate
				{
					PoolAnalitics.LogGameUiAction("give-up", "cancel", 0L, Pool.Model.Match.GetStage().Key);
				},
				IsDefault = true
			}
		};
	}
}
