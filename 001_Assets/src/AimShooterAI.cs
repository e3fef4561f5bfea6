using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Pool.Events.Match;
using Drarorel.DPPE.ai;
using Drarorel.Diagnostics;
using UnityEngine;
using Logger = Drarorel.Diagnostics.Logger;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Utils;
using MatchAppState = Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;

/// <summary>
/// AI opponent: Update only drives aiming while aimingStarted is set and aimingFinished is not.
/// </summary>
public class AimShooterAI : AimShooterBase {
    private bool aimingStarted;
    private bool aimingFinished;
    private Vector2 wantedDirection;
    private float startTime;
    private float requiredTime;
    private List<Vector3> aimDirections;
    private bool isShooting;
    private Vector3 currentTargetDirection = Vector3.zero;
    private Vector3 startDirection = Vector3.zero;

    public override void RegisterListeners() {
        base.RegisterListeners();
        Pool.Observer.AddListener<BallPositionsForcedEvent>(HandleBallPositionsForcedEvent);
    }

    public override void UnregisterListeners() {
        base.UnregisterListeners();
        Pool.Observer.RemoveListener<BallPositionsForcedEvent>(HandleBallPositionsForcedEvent);
    }

    protected override void HandleMatchInputChanged(MatchInputChangedEvent e) {
        Logger.WriteDebug("AimShooterAI.HandleMatchInputChanged");
        // Acts only when input is enabled and the AI's player is the one on turn.
        if (e.Input != MatchAppState.MatchInput.None && Pool.Model.Match.GetUserOnTurn().UserID == player.UserID) {
            if (Pool.Model.Match.ShotCount != 0) {
                StartAiming(false);
                return;
            }
            // The break shot waits 2.78s so aiming begins after the match start.
            CoroutineRunner.Instance.RunCoroutine(WaitOnMatchStartToStartAiming(2.78f));
        }
    }

    protected override void HandleCueAnimFinished(CueShotAnimationFinishedEvent e) {
        // if it is not ai, skip, because it is handled by human aim handler
        if (e.currentPlayer.UserID != player.UserID)
            return;
        base.HandleCueAnimFinished(e);
        // cue animation finished, reset aiming so it can restart
        isShooting = false;
        aimingStarted = false;
    }

    /// <summary>
    /// Forced ball positions mid-aim rebuild the queue; isRestart suppresses a second Started
    /// event.
    /// </summary>
    protected void HandleBallPositionsForcedEvent(BallPositionsForcedEvent e) {
        if (aimingFinished || !aimingStarted)
            return;
        StartAiming(true);
    }

    public override void Update() {
        if (aimingFinished || !aimingStarted)
            return;
        UpdateAiming();
    }

    /// <summary>
    /// called every frame to gradually change aiming vector to desired direction
    /// </summary>
    private void UpdateAiming() {
        // get new direction if current is reached
        if (currentTargetDirection == Vector3.zero) {
            // this is next aiming step
            // gets new direction, rolls new time
            // and gradually changes aiming from old to new

            if (aimDirections.Count > 0) {
                currentTargetDirection = aimDirections[0];
                aimDirections.Remove(aimDirections[0]);

                startTime = Time.time;
                // Random.value is 0..1, so each sway takes 0.3 to 1.3s; the final one takes 1.8 to
                // 2.8s.
                requiredTime = UnityEngine.Random.value + 0.3f; // 0.3s > 1.3s

                // last aiming has extra time
                if (aimDirections.Count == 0) {
                    requiredTime += 1.5f;
                }

                startDirection = shootVector; // start lerp from current
                return;
            } else {
                // end of aimings, start shooting
                StopAiming();
            }
        }

        if (!isShooting) {
            // Vector3.Lerp clamps t to 1, so an overrun frame holds the target instead of
            // overshooting.
            DrawAimLine(Vector3.Lerp(startDirection, currentTargetDirection, (Time.time - startTime) / requiredTime));
        }

        shootVector.Normalize();
        // Only the direction sways; the length stays the shot force.
        shootVector *= wantedDirection.magnitude; // the same force needed to shoot ball

        // aiming on this vector is done
        if ((Time.time - startTime) / requiredTime > 1) {
            // Zero marks "no current target", so the next frame pulls the next queued direction.
            currentTargetDirection = Vector3.zero;
        }
    }

    private IEnumerator WaitOnMatchStartToStartAiming(float seconds) {
        yield return new WaitForSeconds(seconds);
        StartAiming(false);
    }

    #region Aiming control

    /// <summary>
    /// calculates wanted direction and set up aiming positions
    /// </summary>
    private void StartAiming(bool isRestart = false) {
        Logger.WriteDebug("AimShooterAI.StartAiming");

        if (Pool.Controller.AIPlayer == null) {
            return; // just to avoid some unity issues
        }

        // set up aimDirections so there are several justified pauses
        aimDirections = new List<Vector3>();

        // start update loop
        aimingStarted = true;
        aimingFinished = false;
        isShooting = false;
        isShot = false;
        
        // reset data
        ResetAiming();

        List<int> ballsLeft = new List<int>();
        // get target balls
        ballsLeft = BallUtil.GetBallsByType(player.BallType);

        if (ballsLeft.Count == 0) {
            return; // no balls left?!
        }

        // get all shots for balls in player field
        IList<Drarorel.DPPE.ai.AIShot> allShots = null;

        GamePhase phase = GamePhase.Default;

        // No shots taken yet means this is the break.
        if (Pool.Model.Match.ShotCount == 0) {
            phase = GamePhase.Break;
        }

        allShots = Pool.Controller.AIPlayer.GetFilteredShots(ballsLeft, 0, null, phase);

        wantedDirection = Vector2.right; // just to start
        startDirection = Vector3.zero; // use current

        if (allShots.Count > 0) {
            // have shots available! YEEY
            // randomly pick any of the available shots or the next possible one (if there is one)

            if (Random.value > 0.2f && allShots.Count > 1 && allShots[1].ExpectedType == ShotType.DirectBall) {
                // if we have multiple shots, let's grab the next one... if it is direct (shall we try cushion? :D)
                RegisterPositions(allShots[1]);
            } else if (Random.value > 0.7f && allShots.Count > 1) {
                // let's try firing the same shot twice
                RegisterPositions(allShots[1]);
            }

            // fire the first shot
            Drarorel.DPPE.ai.AIShot shot = allShots[0];

            // Registered last so its sways end the queue and the final aim is this shot.
            RegisterPositions(shot);

            // setup the right part
            // rotate by wanted direction
            wantedDirection = new Vector2(shot.Direction.X, shot.Direction.Y); // this is the vector you want to shoot with
            wantedDirection.Normalize();
            wantedDirection *= Drarorel.DPPE.ai.AIShot.Forces.ConvertToUnityWorld(shot.Force);

            // Negated and mapped from 2D (x, y) to world (x, z); StopAiming negates again when
            // shooting.
            aimDirections.Add(new Vector3(-wantedDirection.x, 0, -wantedDirection.y)); // 3d is y, swap z

            // Added twice so the true direction is held, and the last entry gets the extra 1.5s.
            aimDirections.Add(new Vector3(-wantedDirection.x, 0, -wantedDirection.y));
        } else {
            Logger.WriteError("AimShooterAI.StartAiming", "No shots found");
        }

        requiredTime = 0.5f;

        startTime = Time.time;

        if (!isRestart)
            Pool.Observer.FireEvent(new AimingStatusEvent(AimingStatusState.Started));
    }

    /// <summary>
    /// set up aim line movements so aim looks realistic (human like)
    /// </summary>
    /// <param name="shot"></param>
    private void RegisterPositions(Drarorel.DPPE.ai.AIShot shot) {
        Vector3 wantedDir = new Vector3(shot.Direction.X/1000f, 0, shot.Direction.Y/1000f); // this is the vector you want to shoot with

        wantedDir *= Drarorel.DPPE.ai.AIShot.Forces.ConvertToUnityWorld(shot.Force);

        // adds random variable to how much close are control aim directions to wanted direction
        // which could branch to something diferent = shot miss
        float variation = Random.value - 0.2f;
        if (variation < 0.1f) {
            variation = 0.1f;
        }

        // Only the first registered shot sets where the line starts.
        if (aimDirections.Count == 0) {
            startDirection = Vector3.RotateTowards(-wantedDir, wantedDir, 0.2f, 0); // lets start 10degs away
        }

        // tweak is added sway value
        // random variable previously breaks some limit
        // and adds more swaying around wanted direction to affect this swaying

        // swaying around wanted direction to preview direct path
        for (float tweak = -0.01f; Random.value > tweak;) {
            aimDirections.Add(GetRandomCloseVector(-wantedDir, Random.value));

            tweak += variation; // add more sways

            if (Random.value > 0.5f) {

                // aims one more time
                aimDirections.Add(aimDirections[aimDirections.Count - 1]);
                tweak += variation; // add more sways
            }
        }
    }

    /// <summary>
    /// returns random vector in specified range from vector v
    /// </summary>
    /// <param name="v"></param>
    /// <param name="r">randomness</param>
    /// <returns></returns>
    private Vector3 GetRandomCloseVector(Vector3 v, float r = 0.5f) {
        Vector3 result = new Vector3();
        // Offsets are within ±r/2 per axis.
        result.x = v.x + ((Random.value - 0.5f) * r);
        result.z = v.z + ((Random.value - 0.5f) * r);
        result.y = v.y; // same y

        result.Normalize();
        // Rescaled to v's length so only the angle varies.
        result *= v.magnitude;

        return result;
    }

    /// <summary>
    /// stop aiming (stop update) and shoot
    /// </summary>
    private void StopAiming() {
        isShooting = true;
        aimingFinished = true;
        shootVector.Normalize();
        shootVector *= wantedDirection.magnitude;

        Pool.Observer.FireEvent(new AimingStatusEvent(AimingStatusState.Finished, isShooting));
        // Aim vectors are stored reversed, so the shot goes along -shootVector.
        Shoot(-shootVector);
    }

    #endregion
}
