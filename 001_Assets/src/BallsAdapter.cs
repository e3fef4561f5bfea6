/*
 * Builds the ball GameObjects from the match model and physics state, then keeps them in step with
 * game events through listeners on Pool.Observer. Init must run before Update and the handlers,
 * because it fills the ball list and registers listeners; Destroy removes the same listeners and
 * destroys the balls. Each frame, Update advances active pocketing animations and any cue-ball
 * placer. After a shot it fires BallsStoppedMovingEvent; between shots it eases a remotely moved
 * cue ball toward its target. The flags ballsAreMoving, shotBegan and isPlaybackFinished link
 * physics playback events, pocketing completion and that stop check.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Physics;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Users;

public class BallsAdapter {

	/// <summary>
	/// Local Y given to every ball; model X/Z values are in thousandths and divided by 1000, so X
	/// 1250 becomes 1.25.
	/// </summary>
	private const float startingYPos = 0.25f;

	/// <summary>
	/// Index i holds ball number i, and index 0 is the cue ball.
	/// </summary>
	private List<GameObject> balls;
	/// <summary>
	/// Pocketing animations still running; ballsAreMoving cannot clear until this is empty.
	/// </summary>
	private List<BallPocketer> ballPocketers;
	/// <summary>
	/// Null while no cue-ball placement is active.
	/// </summary>
	private IBallPlacer ballPlacer;

	private BallHighlighter ballHighLighter;

	/// <summary>
	/// Set by SetBallShot; cleared once playback has finished and no pocketer remains.
	/// </summary>
	private bool ballsAreMoving;
	private bool isPlaybackFinished;
	private bool shotBegan;
	private float shotBeganTime;

	/// <summary>
	/// Target of a remote cue-ball move; tweenCueBall stays true while the ball eases toward it.
	/// </summary>
	private Vector3 newCueBallPosition;
	private bool tweenCueBall;
	/// <summary>
	/// Starts as Finished, so the moving-hand indicator is not shown before any aiming status
	/// arrives.
	/// </summary>
	AimingStatusState currentAimingState = AimingStatusState.Finished;

	public BallsAdapter() {
	}

	public void Init() {
		ballPocketers = new List<BallPocketer>();

		// Must come first, since the placer below needs the filled ball list.
		InitBallPlacement();
		if (Pool.Model.Match.IsOwnerTurn()) {
			ballPlacer = new MatchStartCueBallPlacer(balls);
		}
		shotBegan = false;
		Pool.Observer.AddListener<BallPocketingStartedEvent>(HandleBallPocketingStarted);
		Pool.Observer.AddListener<BallPocketedEvent>(HandleBallPocketed);
		Pool.Observer.AddListener<RoomMoveBallEvent>(HandleRoomMoveBall);
		Pool.Observer.AddListener<PhysxAnimationFinishedEvent>(HandlePhysxAnimationFinishedEvent);
		Pool.Observer.AddListener<PhysxAnimationStartedEvent>(HandlePhysxAnimationStarted);
		Pool.Observer.AddListener<BallPositionsForcedEvent>(HandleBallPositionsForced);
		Pool.Observer.AddListener<AimingStatusEvent>(HandleAimingStatusEvent);
		Pool.Observer.AddListener<PlaceCueBallEvent>(HandleCueBallPlacement);
		Pool.Observer.AddListener<PlayShotEvent>(HandleConditionToDestroyPlacer);
		Pool.Observer.AddListener<TimeOutEvent>(HandleConditionToDestroyPlacer);
		Pool.Observer.AddListener<TurnEndedEvent>(HandleConditionToDestroyPlacer);
		Pool.Observer.AddListener<RoomAimChangedEvent>(HandleOpponentAiming);
		Pool.Observer.AddListener<Assets.Scripts.Pool.Events.Tutorial.TutorialStepStartedEvent>(HandleConditionToDestroyPlacer);
		// TurnEndedEvent reaches both this handler and HandleConditionToDestroyPlacer.
		Pool.Observer.AddListener<TurnEndedEvent>(HandleTurnEnded);
	}
	public GameObject CueBall {
		get {
			// Null before Init or after RemoveBalls has cleared the list.
			return (balls != null && balls.Count > 0) ? balls [0] : null;
		}
	}

	public void Update() {
		if (ballPocketers != null) {
			for (int i = 0; i < ballPocketers.Count; i++) {
				ballPocketers [i].Update();
			}
		}
		if (ballPlacer != null) {
			ballPlacer.Update();
		}
		if (shotBegan) {
			// Example: shot at t=10 and playback done at t=12; the event fires on the first frame
			// after t=13.5 with no ball pocketing. Clearing shotBegan makes it fire once per shot.
			if (!ballsAreMoving && !CheckAreBallsPocketing() && Time.time - shotBeganTime > 3.5f) {
				shotBegan = false;
				if (Pool.Model.Match != null) {
					Pool.Observer.FireEvent(new BallsStoppedMovingEvent(Pool.Model.Match.GetUserOnTurn()));
				}
			}
		} else if (tweenCueBall && CueBall != null) {
			// Each frame covers a deltaTime*4 share of the remaining gap, so the ball slows as it
			// nears the target and snaps once within 0.01.
			CueBall.transform.localPosition = Vector3.Lerp(CueBall.transform.localPosition, newCueBallPosition, Time.deltaTime * 4f);
			if (Vector3.Distance(CueBall.transform.localPosition, newCueBallPosition) < 0.01) {
				EndCueBallTween();
			}
		}
	}
		
	public void RemoveBalls() {
		if (balls != null) {
			for (int i = 0; i < balls.Count; i++) {
				GameObject ball = balls [i];
				Object.Destroy(ball);
			}
			// Clearing the list makes CueBall return null afterwards.
			balls.Clear();
		}
	}

	public void SetBallShot() {
		shotBeganTime = Time.time;
		shotBegan = true;
		ballsAreMoving = true;
		// Snaps any unfinished remote move, so the cue ball is not tweening when the shot starts.
		EndCueBallTween();
	}

	public void Destroy() {
		// Mirrors every registration made in Init.
		Pool.Observer.RemoveListener<BallPocketingStartedEvent>(HandleBallPocketingStarted);
		Pool.Observer.RemoveListener<BallPocketedEvent>(HandleBallPocketed);
		Pool.Observer.RemoveListener<RoomMoveBallEvent>(HandleRoomMoveBall);
		Pool.Observer.RemoveListener<PhysxAnimationFinishedEvent>(HandlePhysxAnimationFinishedEvent);
		Pool.Observer.RemoveListener<PhysxAnimationStartedEvent>(HandlePhysxAnimationStarted);
		Pool.Observer.RemoveListener<BallPositionsForcedEvent>(HandleBallPositionsForced);
		Pool.Observer.RemoveListener<AimingStatusEvent>(HandleAimingStatusEvent);
		Pool.Observer.RemoveListener<PlaceCueBallEvent>(HandleCueBallPlacement);
		Pool.Observer.RemoveListener<PlayShotEvent>(HandleConditionToDestroyPlacer);
		Pool.Observer.RemoveListener<TimeOutEvent>(HandleConditionToDestroyPlacer);
		Pool.Observer.RemoveListener<TurnEndedEvent>(HandleConditionToDestroyPlacer);
		Pool.Observer.RemoveListener<RoomAimChangedEvent>(HandleOpponentAiming);
		Pool.Observer.RemoveListener<Assets.Scripts.Pool.Events.Tutorial.TutorialStepStartedEvent>(HandleConditionToDestroyPlacer);
		Pool.Observer.RemoveListener<TurnEndedEvent>(HandleTurnEnded);

		RemoveBalls();
		ballHighLighter.Destroy();
		CheckAndRemoveCueBallPlacer();
	}

	void HandleRoomMoveBall(RoomMoveBallEvent e) {
		if (!shotBegan) {
			// Room coordinates are in thousandths: x=500, z=-250 gives (0.5, 0.25, -0.25).
			newCueBallPosition = new Vector3(e.x / 1000f, startingYPos, e.z / 1000f);
			tweenCueBall = true;
			if (CueBall != null)
			{
				CueBall.GetComponent<Ball>().PickUpCueBall();
				// The hand shows only while the opponent moves the ball and is still aiming.
				if(!Pool.Model.Match.IsOwnerTurn() && currentAimingState != AimingStatusState.Finished)
				{
					CueBall.GetComponent<Ball>().SetHandMovingBallActive(true);
				}
			}
		}
	}

	void HandleTurnEnded(TurnEndedEvent e)
	{
		EndCueBallTween();
		if(!Pool.Model.Match.IsOwnerTurn())
		{
			CueBall.GetComponent<Ball>().SetHandMovingBallActive(false);
		}
	}

	void EndCueBallTween()
	{
		if(tweenCueBall)
		{
			// Snaps to the final target before dropping the ball.
			CueBall.transform.localPosition = newCueBallPosition;
			tweenCueBall = false;
			CueBall.GetComponent<Ball>().DropCueBall();
		}
		// Against an AI opponent, the hand is hidden whenever a tween ends.
		if(Drarorel.Multiplayer.Users.AIPlayer.IsAI(Pool.Model.Match.GetOpponent().UserID))
		{
			CueBall.GetComponent<Ball>().SetHandMovingBallActive(false);
		}
	}

	void HandleOpponentAiming(RoomAimChangedEvent e)
	{
		if(!Pool.Model.Match.IsOwnerTurn())
		{
			CueBall.GetComponent<Ball>().SetHandMovingBallActive(false);
		}
	}

	void HandleAimingStatusEvent(AimingStatusEvent e)
	{
		currentAimingState = e.State;
		if(currentAimingState == AimingStatusState.Finished)
		{
			CueBall.GetComponent<Ball>().SetHandMovingBallActive(false);
		}
	}

	void HandleBallPositionsForced(BallPositionsForcedEvent e) {
		for (int i = 0; i < balls.Count; i++) {
			Ball ball = balls [i].GetComponent<Ball>();
			// Model balls are indexed the same way as the balls list.
			if (Pool.Model.Match.Balls[i].State == Drarorel.Multiplayer.Simulation.BallState.Pocketed) {
				if (!ball.IsPocketed) {
					// Fires only for balls the view had not yet marked pocketed, so a ball is not
					// reported twice.
					Pool.Observer.FireEvent(new BallPocketedEvent(ball.BallNum, false));
				}
				ball.SetBallPocketed();
			}
			else if(Pool.Model.Match.Balls[i].State == Drarorel.Multiplayer.Simulation.BallState.OnTable) {
				ball.ResetBall();
				// A ball the model has back on the table must not keep a running pocketing
				// animation.
				ballPocketers.RemoveAll(pocketer => pocketer.Ball.BallNum == ball.BallNum);
			}
		}
		PoolPhxPlayback.ShowCurrentBallPositions(BallUtil.BallTransforms);
	}

	void HandlePhysxAnimationStarted(PhysxAnimationStartedEvent e) {
		isPlaybackFinished = false;
	}

	void HandlePhysxAnimationFinishedEvent(PhysxAnimationFinishedEvent e) {
		// If pocketers remain, HandleBallPocketingFinished clears the flag when the last one ends.
		if (ballPocketers.Count == 0) {
			ballsAreMoving = false;
		}
		isPlaybackFinished = true;
	}

	void CheckAndRemoveCueBallPlacer() {
		if (ballPlacer != null) {
			ballPlacer.Destroy();
			ballPlacer = null;
		}
	}

	/// <summary>
	/// Update depends on this; null entries are skipped.
	/// </summary>
	public bool CheckAreBallsPocketing() {
		bool ret = false;
		for (int i = 0; i < balls.Count; i++) {
			GameObject ballObj = balls [i];
			if (ballObj != null && ballObj.GetComponent<Ball> ().IsPocketing) {
				ret = true;
				break;
			}
		}
		return ret;
	}

	void InitBallPlacement() {
		Drarorel.Multiplayer.Simulation.Ball[] ballsData = Pool.Model.Match.Balls;
		Drarorel.Multiplayer.Maths.Vector2i[] ballsPositions = Pool.Model.Physics.GetCurrentBallsPositions();
		Drarorel.Multiplayer.Maths.Quaternion[] ballsRotations = Pool.Model.Physics.GetCurrentBallsRotations();

		GameObject ballPrefab = (GameObject)Resources.Load("Prefabs/Balls/Ball_Basic_2");
		GameObject balls = GameObject.Find("Balls");
		// Clears balls left from an earlier layout; Unity destroys them at the end of the frame.
		for(int i = 0; i < balls.transform.childCount; i++)
		{
			Object.Destroy(balls.transform.GetChild(i).gameObject);
		}
		this.balls = new List<GameObject>();
		for (int i = 0; i < ballsData.Length; i++) {
			GameObject ballObject = (GameObject)Object.Instantiate(ballPrefab);
			Ball ball = ballObject.GetComponent<Ball>();
			// BallNum equals the list index, which HandleBallPositionsForced relies on when it
			// pairs balls[i] with model ball i.
			ball.BallNum = i;
			this.balls.Add(ballObject);
			// With worldPositionStays false, the local position set below is relative to the Balls
			// parent.
			ballObject.transform.SetParent(balls.transform, false);
			ballObject.GetComponent<BallGaffer>().Init();
			// Model Y maps to Unity Z, since the table plane is X/Z.
			ballObject.transform.localPosition = new Vector3(ballsPositions[i].X / 1000f, startingYPos, ballsPositions[i].Y / 1000f);
			ballObject.transform.rotation = ballsRotations[i].DrarorelToUnityQuaternion();
			if (ballsData[i].State == Drarorel.Multiplayer.Simulation.BallState.Pocketed) {
				ball.SetBallPocketed();
			}
		}
		BallUtil.SetBalls(this.balls);
		ballHighLighter = new BallHighlighter(this.balls);
		ballHighLighter.Init();
	}

	/// <summary>
	/// The placer ends on a shot, a timeout, a turn end or a tutorial step.
	/// </summary>
	void HandleConditionToDestroyPlacer(AbstractEvent e) {
		CheckAndRemoveCueBallPlacer();
	}

	void HandleCueBallPlacement(PlaceCueBallEvent e) {
		if (Pool.Model.Match.IsOwnerTurn()) {
			// Replaces any existing placer so only one updates at a time.
			CheckAndRemoveCueBallPlacer();
			ballPlacer = new CueBallPocketedBallPlacer (balls);
		}
	}

	void HandleBallPocketingStarted(BallPocketingStartedEvent e) {
		Ball ball = e.b;
		BallPocketer currentBallPocketer = new BallPocketer (ball, e.pocketNumber, e.velocity);
		ballPocketers.Add (currentBallPocketer);
		// Unsubscribed in HandleBallPocketingFinished.
		currentBallPocketer.PocketingFinished += HandleBallPocketingFinished;
	}

	void HandleBallPocketed(BallPocketedEvent e) {
		Ball ball = BallUtil.GetBallByNum(e.BallNum).GetComponent<Ball>();
		ball.gameObject.SetActive(false);
	}

	void HandleBallPocketingFinished(BallPocketer bp) {
		bp.PocketingFinished -= HandleBallPocketingFinished;
		bp.Ball.IsPocketing = false;
		ballPocketers.Remove(bp);
		// HandleBallPocketed also receives this event and hides the ball.
		Pool.Observer.FireEvent(new BallPocketedEvent(bp.Ball.BallNum, false));
		// The stop is recorded here only if playback already finished; otherwise
		// HandlePhysxAnimationFinishedEvent records it.
		if (ballPocketers.Count == 0 && ballsAreMoving && isPlaybackFinished) {
			ballsAreMoving = false;
		}
	}
}
