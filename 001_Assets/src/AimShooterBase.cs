/*
 * Turns a drag vector into a pool shot for one player. Cue stats set the power and spin limits,
 * and recent drag directions are averaged. The result is drawn as a power line and handed to the
 * physics model for a first-collision simulation, whose callback draws the predicted path.
 * Observer events keep this state current: product changes and shot results recompute the cue
 * limits, spin events replace the spin, and input or turn changes stop aiming. Init must run
 * before any other member, since it creates the drawer and the direction list and registers the
 * listeners that Destroy removes. Shoot packs direction and spin into a ShotStartData and sends it
 * with PlayerShotEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Pool;
using Assets.Scripts.Utils;
using Assets.Scripts.Pool.View.Aiming;
using Assets.Scripts.Pool.Events.User;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.AI;
using Assets.Scripts.Pool.Controller.AppFsm;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Physics.Framework.Simulation;
using Drarorel.DPPE.events;
using Drarorel.Diagnostics;
using Drarorel.Physics.Framework.Impl;
using PhysicsEventType = Drarorel.DPPE.events.EventType;
using MatchAppState = Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;

public class AimShooterBase
{
    /// <summary>
    /// Every cue stat is read on a 0 to MAX_AIM scale, and power is interpolated between these two
    /// limits: a speed stat of 0 gives 5.2 and 10 gives 9.
    /// </summary>
    protected const float MAX_POWER_BEST_CUE = 9f;
    protected const float MAX_POWER_WORST_CUE = 5.2f;
    protected const float MAX_AIM = 10;
    protected const float MIN_AIMLINE_LENGTH = 1f;
    protected const float MAX_AIMLINE_LENGTH = 2.2f;

    /// <summary>
    /// Clamped drag length that maps to full power in ShootVecFromRawDir.
    /// </summary>
    protected float maxPowerLineSize = 4;
    /// <summary>
    /// Drags shorter than this cancel the aim, and a drag of exactly this length maps to minPower.
    /// </summary>
    protected float cancelPowerMagnitude = 1f;
    protected float minTimeBeforeShoot = 0.5f;
    /// <summary>
    /// RecalculatePower overwrites this from the stage settings and the cue aim stat.
    /// </summary>
    protected float bounceAimlineSize = 0.7f;

    protected float maxPower = MAX_POWER_BEST_CUE;
    /// <summary>
    /// Power ceiling at full spin; partial spin interpolates between this and maxPower.
    /// </summary>
    protected float maxSpinMaxPower = 3.5f;
    protected float minPower = 1f;

    protected float maxSpinPct = 25;
    protected float minSpinPct = 4;
    protected float spinMultiplier = 1f;
    /// <summary>
    /// These bound spinCorreletionKoef, which shrinks the shot direction and raises the spin factor
    /// in GetShotStartData.
    /// </summary>
    protected float spinCorreletionMax = 0.3f;
    protected float spinCorreletionMin = 0.15f;
    protected float spinCorreletionKoef = 0.15f;
    private bool spinUpdated = true;

    protected Vector3 shootVector;
    protected GameObject cueBall;
    protected float ballRadius;
    protected float ballScale;
    /// <summary>
    /// Sliding window of recent raw drag directions, at most numOfLastDirections long, averaged to
    /// steady the aim line.
    /// </summary>
    protected List<Vector3> lastDirections;
    protected int numOfLastDirections = 10;
    protected MatchPlayer player;

    protected Vector2 spin = new Vector2();
    protected AimingDraw draw;

    protected bool isShot = false;
    /// <summary>
    /// While set, lines from a simulation callback are not drawn; DrawAimLine clears it once a new
    /// drag passes the cancel length.
    /// </summary>
    protected bool alreadyShot = false;
    protected bool dragSuccess = false;

    public AimShooterBase() { }

    public virtual void Init(GameObject cueBall, MatchPlayer player)
    {
        this.cueBall = cueBall;
        this.player = player;
        this.ballRadius = cueBall.GetComponent<SphereCollider>().radius;
        this.ballScale = cueBall.transform.localScale.x;
        lastDirections = new List<Vector3>();
        draw = new AimingDraw();
        // The drawer gets the world radius, which is the collider radius times the x scale.
        draw.Init(ballRadius * ballScale);
        // Listeners are registered after draw exists, because a stop-aiming event calls
        // ResetAiming, which uses draw.
        RegisterListeners();
        RecalculatePower();
        // Subclasses may call this again after base Init to replace the window size.
        SetNumOfLastDirections(6);
    }

    /// <summary>
    /// Averages one sample for every framesPerSample frames of the target frame rate, at least
    /// one; an unset rate (-1) keeps the current count.
    /// </summary>
    protected void SetNumOfLastDirections(int framesPerSample)
    {
        // At a target rate of 60, base Init's 6 keeps 10 samples and the opponent's 2 keeps 30; a
        // rate of 5 with 6 gives 0, which is raised to 1.
        if (Application.targetFrameRate > 0)
            numOfLastDirections = Math.Max(1, Application.targetFrameRate / framesPerSample);
    }

    public virtual void RegisterListeners()
    {
        Pool.Observer.AddListener<UserProductChangedEvent>(HandleProductChange);
        Pool.Observer.AddListener<AimStoppedEvent>(HandleStopAiming);
        Pool.Observer.AddListener<CueSpinChangedEvent>(HandleCueSpinChanged);
        Pool.Observer.AddListener<CueShotAnimationFinishedEvent>(HandleCueAnimFinished);
        Pool.Observer.AddListener<MatchInputChangedEvent>(HandleMatchInputChanged);
        Pool.Observer.AddListener<ShotResultEvent>(HandleShotResult);
    }

    public virtual void Destroy()
    {
        // The null check lets a second Destroy skip the drawer, and nulling it makes a later
        // DrawSpinLine callback return early.
        if (draw != null)
        {
            draw.Destroy();
            draw = null;
        }
        UnregisterListeners();
    }

    public virtual void UnregisterListeners()
    {
        Pool.Observer.RemoveListener<UserProductChangedEvent>(HandleProductChange);
        Pool.Observer.RemoveListener<MatchInputChangedEvent>(HandleMatchInputChanged);
        Pool.Observer.RemoveListener<AimStoppedEvent>(HandleStopAiming);
        Pool.Observer.RemoveListener<CueSpinChangedEvent>(HandleCueSpinChanged);
        Pool.Observer.RemoveListener<CueShotAnimationFinishedEvent>(HandleCueAnimFinished);
        Pool.Observer.RemoveListener<ShotResultEvent>(HandleShotResult);
    }

    public virtual void Update() { }

    protected virtual void ResetAiming()
    {
        // A fresh list drops every averaged sample, and the zero shootVector keeps the next
        // direction from being skipped as unchanged in DrawAimLine.
        lastDirections = new List<Vector3>(numOfLastDirections);
        Pool.Model.Physics.StopAimLine();
        draw.HideAimlines();
        shootVector = Vector3.zero;
    }

    protected virtual void OnAimCanceled()
    {
        Pool.Observer.FireEvent(new AimEndedEvent());
        Pool.Model.Physics.StopAimLine();
    }

    private void HandleShotResult(ShotResultEvent e)
    {
        // maxPower depends on whether the coming shot is a break, so it is recomputed after every
        // shot result.
        RecalculatePower();
    }

    private void HandleProductChange(UserProductChangedEvent productChangeEvent)
    {
        if (productChangeEvent.UserID == player.UserID)
        {
            RecalculatePower();
        }
    }

    protected virtual void HandleMatchInputChanged(MatchInputChangedEvent e)
    {
        Drarorel.Diagnostics.Logger.WriteDebug("AimShooterBase.HandleMatchInputChanged", e.Input.ToString());
        // The flag is set before stopping so that a simulation callback arriving later draws
        // nothing for a player who no longer has input.
        if (e.Input == MatchAppState.MatchInput.None || Pool.Model.Match.GetUserOnTurn().UserID != player.UserID)
        {
            this.alreadyShot = true;
            HandleStopAiming(null);
        }
    }

    protected virtual void HandleCueSpinChanged(CueSpinChangedEvent e)
    {
        spin = new Vector2(e.x, e.y);
    }

    protected void HandleStopAiming(AimStoppedEvent e)
    {
        ResetAiming();
    }

    protected virtual void HandleCueAnimFinished(CueShotAnimationFinishedEvent e)
    {
        isShot = false;
    }

    private void RecalculatePower()
    {
        Cue cue;
        // Uses the owner's cue when this player is the owner, and the opponent's cue in every
        // other case.
        if (player.UserID == Pool.Model.Match.GetOwner().UserID)
        {
            cue = Pool.Model.Match.GetOwner().Cue;
        }
        else
        {
            cue = Pool.Model.Match.GetOpponent().Cue;
        }

        bounceAimlineSize = Pool.Model.Match.GetStage().Settings.AimLineLength;
        // An aim stat of 5 stretches the stage length by 1 + 1.2 × 0.5 = 1.6 times, and 10
        // stretches it 2.2 times.
        bounceAimlineSize *= 1f + (1.2f * cue.CurrentAim / MAX_AIM);

        // A speed stat of 5 gives 5.2 + 3.8 × 0.5 = 7.1.
        maxPower = MAX_POWER_WORST_CUE + (MAX_POWER_BEST_CUE - MAX_POWER_WORST_CUE) * ((float)cue.CurrentSpeed / MAX_AIM);

        if (Pool.Model.Match.IsBreakShot())
            maxPower *= 1f + (Pool.Defs.Settings.BreakshotAmplifier - 1f) * ((1f - (float)cue.CurrentSpeed / MAX_AIM));

        // A spin stat of 0 gives (4 + 0) / 100 = 0.04, and 10 gives 25 / 100 = 0.25.
        spinMultiplier = ((minSpinPct + (maxSpinPct - minSpinPct) * ((float)cue.CurrentSpin / MAX_AIM))) / 100f;

        // Ranges from 0.15 at spin stat 0 to 0.3 at spin stat 10.
        spinCorreletionKoef = spinCorreletionMin + (spinCorreletionMax - spinCorreletionMin) * (float)cue.CurrentSpin / MAX_AIM;
    }

    /// <summary>
    /// Maps a shot vector back to a drag vector by scaling it with maxPowerLineSize over the usable
    /// power range: with maxPower 9 and no spin the factor is 4 / 8 = 0.5, so a shot of length 9
    /// becomes a drag of 4.5.
    /// </summary>
    protected Vector3 RawDirFromShootVec(Vector3 shVec)
    {
        float phxMax = maxPower;
        // Any spin lowers the ceiling: full spin caps it at maxSpinMaxPower, and spin of magnitude
        // 0.5 with maxPower 9 gives 3.5 + 0.5 × 5.5 = 6.25.
        if (spin.SqrMagnitude() != 0)
        {
            phxMax = maxSpinMaxPower;
            phxMax += (1f - spin.magnitude) * (maxPower - maxSpinMaxPower);
        }
        float koef = maxPowerLineSize / (phxMax - minPower);

        return shVec * koef;
    }

    protected Vector3 ShootVecFromRawDir(Vector3 v, float powerMagnitude)
    {
        Vector3 dir = v.normalized;

        float phxMax = maxPower;
        if (spin.SqrMagnitude() != 0)
        {
            phxMax = maxSpinMaxPower;
            phxMax += (1f - spin.magnitude) * (maxPower - maxSpinMaxPower);
        }
        // Linear map where cancelPowerMagnitude gives minPower and maxPowerLineSize gives phxMax:
        // with phxMax 9, a drag of 2.5 gives 1 + 1.5 / 3 × 8 = 5.
        float koef = minPower + (powerMagnitude - cancelPowerMagnitude) / (maxPowerLineSize - cancelPowerMagnitude) * (phxMax - minPower);
        dir *= koef;

        float magnitude = dir.magnitude;
        // Caps the length at phxMax when powerMagnitude is above maxPowerLineSize.
        if (magnitude > phxMax)
        {
            dir.Scale(new Vector3(phxMax / magnitude, phxMax / magnitude, phxMax / magnitude));
        }

        return dir;
    }

    private Vector3 GetAveragedAimVector(Vector3 v)
    {
        // Once the window is full the oldest entry is dropped, so the mean covers only the latest
        // numOfLastDirections drags.
        if (lastDirections.Count < numOfLastDirections)
        {
            lastDirections.Add(v);
        }
        else
        {
            lastDirections.Remove(lastDirections.First());
            lastDirections.Add(v);
        }
        Vector3 sum = lastDirections.Aggregate(Vector3.zero, (current, dir) => current + dir);
        return sum / lastDirections.Count;
    }

    protected virtual void DrawAimLine(Vector3 rawDirection)
    {
        // Drag length is clamped to maxPowerLineSize, and this clamped length sets both the power
        // line and the shot strength.
        float power = Math.Min(rawDirection.magnitude, maxPowerLineSize);
        if (power < cancelPowerMagnitude)
        {
            draw.HideAimlines();
            OnAimCanceled();
            return;
        }
        else
        {
            dragSuccess = true;
            alreadyShot = false;
        }

        var shootVec = ShootVecFromRawDir(GetAveragedAimVector(rawDirection), power);

        // An unchanged vector starts no new simulation or event, so a steady drag does not repeat
        // work every frame.
        if (shootVec == this.shootVector)
        {
            return;
        }
        this.shootVector = shootVec;

        var ray = new Ray(cueBall.transform.position, this.shootVector);
        // The power line runs from the cue ball along shootVector for the clamped drag length.
        var end = ray.GetPoint(power);
        draw.DrawPower(cueBall.transform.position, end);

        Pool.Observer.FireEvent(new AimDirectionChangedEvent(shootVector.normalized * power));

        // shootVector points against the ball's travel, since the opponent class negates the
        // received shot direction to build it, so the simulation gets its negation.
        UpdateSpinLine(cueBall.transform.position, -shootVector);
    }

    protected void UpdateSpinLine(Vector3 start, Vector3 dir)
    {
        spinUpdated = false;
        Pool.Model.Physics.SimulateAimLine(GetShotStartData(dir), DrawSpinLine);
    }

    /// <summary>
    /// Callback given to SimulateAimLine; it redraws every predicted line from the first-collision
    /// result.
    /// </summary>
    protected void DrawSpinLine(IFirstCollisionSimulationData motionData)
    {
        spinUpdated = true;

        if (draw == null)
            return;

        // Old lines are cleared before the alreadyShot check, so after a shot the screen is left
        // empty.
        draw.HideAimlines();

        if (alreadyShot)
            return;

        draw.ShowPower();

        Vector3 d = new Vector3(MAX_AIM, MAX_AIM, MAX_AIM);
        BallSpinData spinPath = SpinHelper.GetSpinTrajectory(motionData as ShotSimulationData, d);

        // With no trajectory only the power line stays visible.
        if (spinPath == null)
            return;

        if (spinPath.collisionEvent != null)
        {
            if (spinPath.collisionEvent.EventType == PhysicsEventType.ET_BALL || spinPath.collisionEvent.EventType == PhysicsEventType.ET_POCKET)
            {
                BallDirectionsData directionsAfterCollision = PhysicsHelper.GetDirectionsAfterBallCollision(spinPath.collisionEvent, d, shootVector);
                // The last argument is false only for a pocket collision.
                draw.DrawAimDirections(directionsAfterCollision, bounceAimlineSize, !(spinPath.collisionEvent.EventType == PhysicsEventType.ET_POCKET));

                // Without spin a straight line runs from the first path point to the cue ball's
                // hit position; with spin the curved simulated path is drawn instead.
                if (spin.SqrMagnitude() == 0)
                {
                    draw.DrawAimLine(spinPath.trajectoryPositions[0], directionsAfterCollision.cueHitPosition, false);
                }
                else
                {
                    draw.DrawAimLine(spinPath, false);
                }
            }
            else if (spinPath.collisionEvent.EventType == PhysicsEventType.ET_CUSHION)
            {
                CushionDirectionsData directionsAfterCollision = PhysicsHelper.GetDirectionsAfterCushionCollision(spinPath.collisionEvent, d);
                draw.DrawAimDirections(directionsAfterCollision, bounceAimlineSize);

                if (spin.SqrMagnitude() == 0)
                {
                    draw.DrawAimLine(spinPath.trajectoryPositions[0], directionsAfterCollision.cueHitPosition, false);
                }
                else
                {
                    draw.DrawAimLine(spinPath, false);
                }
            }
            // Runs for a collision of any type, after its lines are drawn.
            draw.UpdateWrongBallGui(spinPath.collisionEvent.EventType, spinPath.collisionEvent.OtherID, player.BallType);
        }
        else if (spin.SqrMagnitude() == 0)
        {
            // With no collision the whole path is drawn, and the flag is true here, unlike the
            // collision cases.
            draw.DrawAimLine(spinPath.trajectoryPositions[0], spinPath.trajectoryPositions[spinPath.trajectoryPositions.Count - 1], true);
        }
        else
        {
            draw.DrawAimLine(spinPath, true);
        }
    }

    public virtual void Shoot(Vector3 direction, Rigidbody rb = null)
    {
        ResetAiming();
        // The flag is set after the reset so that any pending simulation callback draws nothing.
        this.alreadyShot = true;

        ShotStartData data = GetShotStartData(direction);
        Pool.Observer.FireEvent(new PlayerShotEvent(data));
    }

    protected ShotStartData GetShotStartData(Vector3 direction)
    {
        var cuePhxSpin = Pool.Model.Physics.GetPhxSpin(2 * spin * spinMultiplier);
        // Stronger spin shrinks the direction vector slightly, and spinCorreletionKoef sets how
        // much.
        float directionScale = 1f - spinCorreletionKoef * (cuePhxSpin.X * cuePhxSpin.X + cuePhxSpin.Y * cuePhxSpin.Y) / 250000f;

        float magnitude = direction.magnitude;
        float impulse;
        // The length is forced into minPower..maxPower, and impulse is 0 or 1 at the clamped ends.
        if (magnitude < minPower)
        {
            direction *= minPower / magnitude;
            impulse = 0;
        }
        else if (magnitude > maxPower)
        {
            direction *= maxPower / magnitude;
            impulse = 1;
        }
        else
        {
            // With maxPower 9, a length of 4 gives 4 / 8 = 0.5.
            impulse = magnitude / (maxPower - minPower);
        }

        float spinLerp = impulse + spinCorreletionKoef;
        // With impulse 0.5 and koef 0.3, spinLerp is 0.8 and overForce is 0.64 + 0.3 × 2 = 1.24,
        // which scales both spin components before they are cut to int.
        float overForce = ((spinLerp * spinLerp) + (impulse - 0.2f) * 2);

        return new ShotStartData()
        {
            SpinX = (int)(overForce * cuePhxSpin.X),
            SpinY = (int)(overForce * cuePhxSpin.Y),
            Direction = Pool.Model.Physics.GetPhxDirection(direction * directionScale),
            ForcePower = 0,
            SpinPower = 0
        };
    }
}
