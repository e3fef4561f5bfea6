/*
 * Drives the owner's and the opponent's 3D match cues from match events. OnInit builds both cues
 * under one parent object and subscribes to aiming, input, timeout, playback, cue ball and camera
 * events. The handlers mostly update shared target fields (position, yaw, scale) and flags, and
 * DoUpdate eases the current cue toward those targets each frame. Shoot runs a chain of pull-back,
 * strike and bounce-back tweens on the cue's inner model and fires CueShotAnimationFinishedEvent
 * partway through, while isShooting stops DoUpdate and the reset helpers from moving the cue. When
 * the owner is on turn but idle, a repeating knock animation plays, and DoDestroy kills the
 * coroutines, unsubscribes and destroys the cues.
 */
using MatchAppState = Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using System;
using System.Collections;
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Events.Camera;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Utils;
using Drarorel.ClientSDK.Core;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Products;
using Drarorel.SDK;
using UnityEngine;

public class MatchCueMediator : BaseMediator
{
    /// <summary>
    /// Per-second rate for DoUpdate's lerp; it is multiplied by frame time, so at 60 fps each frame
    /// closes about 18% of the remaining gap.
    /// </summary>
    public const float SPEED_TO_ADJUST_CUE_TRANSFORM = 11f;

    private GameObject cuesParentObject;
    private MatchCueView ownerCue;
    private MatchCueView opponentCue;
    /// <summary>
    /// Either ownerCue or opponentCue; only this cue is eased by DoUpdate and animated by shots.
    /// </summary>
    private MatchCueView currentCue;
    private GameObject cueBall;

    /// <summary>
    /// Shared target pose read by DoUpdate; SetCueDefaultPosition and HandleAimChanged overwrite
    /// it, so the last cue reset wins.
    /// </summary>
    private float targetCueAngle;
    private Vector3 targetCuePos;
    private Vector3 targetScale;
    /// <summary>
    /// Latest aim vector from the ball; its magnitude sets the model's offset, the pull-back and
    /// bounce-back distances, and the value sent with the shot event.
    /// </summary>
    private Vector3 dirFromBall;

    private bool isShooting;
    private float currentPitch;
    private float currentDisplacement;
    private Coroutine shotCoroutine;
    private Coroutine ownerOnTurnCueCoroutine;
    /// <summary>
    /// True while the owner has input; it selects the ready pose over the docked pose for the
    /// owner's cue and allows the knock animation.
    /// </summary>
    private bool isOwnerCueReady;
    private bool isAiming;
    private bool isCueBallMoving;
    /// <summary>
    /// Set when the camera cuts during a shot, so the shooting cue is hidden once the shot ends.
    /// </summary>
    private bool mustHideCueAfterShoot;

    private float lastAimStartTime;
    /// <summary>
    /// Length in seconds of the last finished aim; an aim at least cueKnockMinRequiredAimDuration
    /// long keeps the knock animation from starting.
    /// </summary>
    private float lastAimDuration;

    [SerializeField]
    private Vector3 ownerCueDockedPosition = Vector3.zero;
    [SerializeField]
    private Vector3 opponentCueDockedPosition = Vector3.zero;

    [SerializeField]
    private Vector3 cueDockedScale = new Vector3(0.7f, 0.7f, 0.7f);

    [Header("Animations")]
    [SerializeField]
    private float dockingDelay = 0.5f;

    [Header("Pull back")]
    [SerializeField]
    private float pullBackDuration = 0.5f;
    [SerializeField]
    private float pullBackDistance = 1f;
    [SerializeField]
    private iTween.EaseType pullBackEase = iTween.EaseType.easeInOutCubic;

    [Header("Shoot")]
    [SerializeField]
    private float shootDuration = 0.2f;
    [SerializeField]
    private iTween.EaseType shootEase = iTween.EaseType.easeOutQuint;

    [Header("Bounce back")]
    [SerializeField]
    private float bounceBackDuration = 0.2f;
    [SerializeField]
    private float bounceBackDistance = 1f;
    [SerializeField]
    private iTween.EaseType bounceBackEase = iTween.EaseType.easeOutQuint;

    [Header("Cue ready/knock")]
    [SerializeField]
    private Vector3 cueReadyPosition = new Vector3(17.24f, 11.10f, 4.64f);
    [SerializeField]
    private float cueReadyAngle = 279f;
    [SerializeField]
    private Vector3 cueReadyScale = new Vector3(0.8f, 0.8f, 0.8f);

    [SerializeField]
    private Vector3 cueKnockPosition = new Vector3(17.24f, 10.25f, 4.64f);
    [SerializeField]
    private float cueKnockAngle = 279f;
    [SerializeField]
    private Vector3 cueKnockScale = new Vector3(0.8f, 0.8f, 0.8f);

    /// <summary>
    /// The knock animation waits cueKnockDelay seconds before its first pair of knocks, then
    /// cueKnockInterval seconds between pairs.
    /// </summary>
    [SerializeField]
    private float cueKnockDelay = 7f;
    [SerializeField]
    private float cueKnockInterval = 4f;
    [SerializeField]
    private float cueKnockMinRequiredAimDuration = 2.5f;

    public GameObject CueBall
    {
        set
        {
            // Must be set before any AimDirectionChangedEvent arrives, since HandleAimChanged
            // reads this object's position.
            this.cueBall = value;
        }
    }

    public bool OpponentCueEnabled
    {
        set
        {
            this.opponentCue.gameObject.SetActive(value);
        }
        get
        {
            return this.opponentCue.gameObject.activeSelf;
        }
    }

    protected override void OnInit()
    {
        base.OnInit();

        // Starts from the docked pose; 270 is the same yaw that CreateCue gives new cues.
        this.targetScale = this.cueDockedScale;
        this.targetCueAngle = 270;

        this.cuesParentObject = new GameObject("MatchCues");
        this.ownerCue = this.CreateCue(Pool.Model.Owner.ActiveCue, this.ownerCueDockedPosition, this.cuesParentObject);
        // Needs a current match, because the opponent's cue is read from it.
        this.opponentCue = this.CreateCue(Pool.Model.Match.GetOpponent().Cue, this.opponentCueDockedPosition, this.cuesParentObject);

        Pool.Observer.AddListener<AimingStatusEvent>(this.HandleAimingStatusEvent);
        Pool.Observer.AddListener<AimStoppedEvent>(this.HandleStopAiming);
        Pool.Observer.AddListener<AimEndedEvent>(this.HandleAimEnded);
        Pool.Observer.AddListener<AimDirectionChangedEvent>(this.HandleAimChanged);
        Pool.Observer.AddListener<MatchInputChangedEvent>(this.HandleMatchInputChanged);
        Pool.Observer.AddListener<TimeOutEvent>(this.HandleTimeOutEvent);
        Pool.Observer.AddListener<StopPlaybackEvent>(this.HandleStopPlayback);
        Pool.Observer.AddListener<CueBallPlacingEvent>(this.HandleCueBallPlacing);
        Pool.Observer.AddListener<TableCamZoomInEvent>(this.HandleCameraBackOnTop);
        Pool.Observer.AddListener<TableCamZoomOutEvent>(this.HandleCameraBackOnTop);
        Pool.Observer.AddListener<CameraCutChangedEvent>(this.HandleCameraCutChanged);

        // isOwnerCueReady is still false here, so even the owner's cue targets its docked pose
        // until a MatchInputChangedEvent arrives.
        this.SetCurrentCue(this.IsOwnerOnTurn());
    }

    protected override void DoDestroy()
    {
        if (this.shotCoroutine != null)
        {
            SingletonMono<CoroutineManager>.Instance.KillCoroutine(this.shotCoroutine);
        }

        this.KillOwnerOnTurnCueAnimation();

        Pool.Observer.RemoveListener<AimingStatusEvent>(this.HandleAimingStatusEvent);
        Pool.Observer.RemoveListener<AimStoppedEvent>(this.HandleStopAiming);
        Pool.Observer.RemoveListener<AimEndedEvent>(this.HandleAimEnded);
        Pool.Observer.RemoveListener<AimDirectionChangedEvent>(this.HandleAimChanged);
        Pool.Observer.RemoveListener<MatchInputChangedEvent>(this.HandleMatchInputChanged);
        Pool.Observer.RemoveListener<TimeOutEvent>(this.HandleTimeOutEvent);
        Pool.Observer.RemoveListener<StopPlaybackEvent>(this.HandleStopPlayback);
        Pool.Observer.RemoveListener<CueBallPlacingEvent>(this.HandleCueBallPlacing);
        Pool.Observer.RemoveListener<TableCamZoomInEvent>(this.HandleCameraBackOnTop);
        Pool.Observer.RemoveListener<TableCamZoomOutEvent>(this.HandleCameraBackOnTop);
        Pool.Observer.RemoveListener<CameraCutChangedEvent>(this.HandleCameraCutChanged);

        // Destroying the shared parent removes both cues.
        GameObject.Destroy(this.cuesParentObject);
    }

    public void DoUpdate()
    {
        // During a shot the tweens own the cue, so easing is paused.
        if (this.isShooting || this.currentCue == null)
        {
            return;
        }

        var rot = new Quaternion();
        rot.eulerAngles = new Vector3(0, this.targetCueAngle, this.currentPitch);

        // The clamp keeps the lerp from overshooting; at frame times above about 0.09 s the factor
        // reaches 1 and the cue snaps to its target.
        var interpolationAmount = Mathf.Clamp01(SPEED_TO_ADJUST_CUE_TRANSFORM * Time.deltaTime);

        this.currentCue.transform.rotation = Quaternion.Lerp(this.currentCue.transform.rotation, rot, interpolationAmount);
        this.currentCue.transform.position = Vector3.Lerp(this.currentCue.transform.position, this.targetCuePos, interpolationAmount);
        this.currentCue.transform.localScale = Vector3.Lerp(this.currentCue.transform.localScale, this.targetScale, interpolationAmount);

        // The knock starts only if the owner's cue is ready, the owner isn't aiming, the cue ball
        // isn't being placed and the last aim was short; it stops as soon as any of the first
        // three conditions fails.
        if (this.ownerOnTurnCueCoroutine == null)
        {
            if (this.isOwnerCueReady && this.isAiming == false && this.isCueBallMoving == false &&
                this.lastAimDuration < this.cueKnockMinRequiredAimDuration)
            {
                this.ownerOnTurnCueCoroutine = SingletonMono<CoroutineManager>.Instance.RunCoroutine(this.OwnerOnTurnCueAnimation());
            }
        }
        else 
        {
            if (this.isOwnerCueReady == false || this.isAiming ||  this.isCueBallMoving)
            {
                this.KillOwnerOnTurnCueAnimation();
            }   
        }
    }

    public void Shoot(MatchPlayer currentPlayer)
    {
        // The handle is kept so DoDestroy and HandleStopPlayback can kill the shot.
        this.shotCoroutine = SingletonMono<CoroutineManager>.Instance.RunCoroutine(this.ShootBall(currentPlayer));
    }

    private void HandleMatchInputChanged(MatchInputChangedEvent e)
    {
        if (e.Input == MatchAppState.MatchInput.None)
            return;

        // Set before the resets, because SetCueDefaultPosition reads it to choose the ready pose.
        this.isOwnerCueReady = e.Input == MatchAppState.MatchInput.Owner;

        this.SetCueToDefaultPosition(this.ownerCue);
        this.SetCueToDefaultPosition(this.opponentCue);

        // Runs last, since each reset overwrites the shared targets and the current cue's targets
        // must be the ones left.
        this.SetCurrentCue(e.Input == MatchAppState.MatchInput.Owner);

        if (e.Input == MatchAppState.MatchInput.None)
        {
            this.lastAimDuration = 0;
        }
    }

    private void HandleAimingStatusEvent(AimingStatusEvent e)
    {
        isAiming = e.State == AimingStatusState.Started;

        if (e.State == AimingStatusState.Started)
        {
            this.lastAimStartTime = Time.time;
        }
        else
        {
            // Any state other than Started ends the aim; a start at 10.0 s and an end at 11.5 s
            // give 1.5 s, below the default 2.5 s, so the knock may resume.
            this.lastAimDuration = Time.time - lastAimStartTime;
        }
    }

    private void HandleStopAiming(AimStoppedEvent e)
    {
        // Cleared first, because SetCueToDefaultPosition does nothing while isShooting is set.
        isShooting = false;

        this.HandleAimEnded(null);
    }

    private void HandleAimChanged(AimDirectionChangedEvent e)
    {
        this.dirFromBall = e.dirFromBall;

        // Yaw comes from the aim vector's XZ components; (1,0,0) gives 0 degrees and (0,0,1) gives
        // -90.
        this.targetCueAngle = -Mathf.Atan2(e.dirFromBall.z, e.dirFromBall.x) * Mathf.Rad2Deg;
        this.targetCuePos = this.cueBall.transform.position;
        // Full scale while aiming, compared with the smaller docked and ready scales.
        this.targetScale = Vector3.one;

        this.PositionCueByForce(e.dirFromBall);
    }

    private void HandleStopPlayback(StopPlaybackEvent e)
    {
        iTween.Stop(this.currentCue.Cue);
        if (this.shotCoroutine != null)
        {
            // Killing the coroutine skips its own cleanup, so isShooting and the pose are reset
            // through HandleStopAiming.
            SingletonMono<CoroutineManager>.Instance.KillCoroutine(this.shotCoroutine);
            this.shotCoroutine = null;
            this.HandleStopAiming(null);
        }
    }

    private void HandleCueBallPlacing(CueBallPlacingEvent e)
    {
        // Statuses other than Started and Finished leave the flag unchanged.
        if (e.Status == CueBallPlacingStatus.Started)
        {
            this.isCueBallMoving = true;
        }
        else if (e.Status == CueBallPlacingStatus.Finished)
        {
            this.isCueBallMoving = false;
        }
    }

    private void HandleAimEnded(AimEndedEvent e)
    {
        this.SetCueToDefaultPosition(this.currentCue);
    }

    private void HandleTimeOutEvent(TimeOutEvent e)
    {
        // The owner loses readiness, so the cue returns to the docked pose rather than the ready
        // pose and the knock doesn't restart.
        this.isOwnerCueReady = false;
        this.KillOwnerOnTurnCueAnimation();
        this.SetCueToDefaultPosition(this.currentCue);
    }

    private void HandleCameraBackOnTop(AbstractEvent e)
    {
        // Shows the cue and shadow of both cues again and drops any pending hide after the shot.
        this.ownerCue.Cue.SetActive(true);
        this.opponentCue.Cue.SetActive(true);
        this.ownerCue.Shadow.SetActive(true);
        this.opponentCue.Shadow.SetActive(true);
        this.mustHideCueAfterShoot = false;
    }

    private void HandleCameraCutChanged(CameraCutChangedEvent e)
    {
        if (this.isShooting)
        {
            // During a shot only the idle cue is hidden now; the shooting cue stays visible until
            // ShootBall ends and hides it.
            this.mustHideCueAfterShoot = true;
            if (this.currentCue == this.ownerCue)
            {
                this.opponentCue.Cue.SetActive(false);
                this.opponentCue.Shadow.SetActive(false);
            }
            else
            {
                this.ownerCue.Cue.SetActive(false);
                this.ownerCue.Shadow.SetActive(false);
            }
        }
        else
        {
            this.ownerCue.Cue.SetActive(false);
            this.ownerCue.Shadow.SetActive(false);
            this.opponentCue.Cue.SetActive(false);
            this.opponentCue.Shadow.SetActive(false);
        }
    }

    /// ---------------------------------------------------------------
    /// Animations
    /// ---------------------------------------------------------------

    private IEnumerator ShootBall(MatchPlayer currentPlayer)
    {
        this.isShooting = true;
        this.isOwnerCueReady = false;
        // Snaps the cue root to its target pose with zero pitch, so the tweens start from the
        // exact aim pose rather than a half-eased one.
        this.currentCue.transform.position = this.targetCuePos;
        this.currentCue.transform.localScale = this.targetScale;
        this.currentCue.transform.rotation = new Quaternion { eulerAngles = new Vector3(0, this.targetCueAngle, 0) };

        // The steps run in order, each waiting its full duration.
        yield return this.StartCoroutine(this.PullBackAnimation(this.pullBackDuration));

        yield return this.StartCoroutine(this.ShootAnimation(this.shootDuration));

        // Fired after the strike and before the bounce back, carrying the aim vector's magnitude.
        Pool.Observer.FireEvent(new CueShotAnimationFinishedEvent(currentPlayer, this.dirFromBall.magnitude));

        yield return this.StartCoroutine(this.BounceBackAnimation(this.bounceBackDuration));

        yield return new WaitForSeconds(this.dockingDelay);

        if (this.mustHideCueAfterShoot)
        {
            this.currentCue.Cue.SetActive(false);
            this.currentCue.Shadow.SetActive(false);
        }

        // Cleared before HandleAimEnded, which would otherwise return early; the cue then eases
        // back to its default pose.
        this.isShooting = false;
        this.HandleAimEnded(null);
        this.shotCoroutine = null;
    }

    private IEnumerator PullBackAnimation(float duration)
    {
        // Puts the inner model back at its aim offset before tweening from there.
        this.PositionCueByForce(this.dirFromBall);
        var cue = this.currentCue.Cue;

        var ht = new Hashtable();
        // Dividing by 1/(d*m) multiplies by d*m, so the model moves d*m along local +x; with
        // distance 1 and magnitude 0.5 the target is 0.5 further out, and a zero magnitude gives
        // no move.
        ht.Add("position", this.currentCue.Cue.transform.localPosition - Vector3.left / (1 / (this.pullBackDistance * this.dirFromBall.magnitude)));
        ht.Add("time", duration);
        ht.Add("islocal", true);
        ht.Add("easetype", this.pullBackEase);

        iTween.MoveTo(cue, ht);
        yield return new WaitForSeconds(duration);
    }

    private IEnumerator ShootAnimation(float duration)
    {
        var cue = this.currentCue.Cue;

        var ht = new Hashtable();
        // Drives the model to its local origin, which is the strike position.
        ht.Add("position", Vector3.zero);
        ht.Add("time", duration);
        ht.Add("islocal", true);
        ht.Add("easetype", this.shootEase);

        iTween.MoveTo(cue, ht);
        yield return new WaitForSeconds(duration);
    }

    private IEnumerator BounceBackAnimation(float duration)
    {
        var cue = this.currentCue.Cue;

        var ht = new Hashtable();
        // Same offset formula as the pull-back, starting from where the strike left the model.
        ht.Add("position", this.currentCue.Cue.transform.localPosition - Vector3.left / (1 / (this.bounceBackDistance * this.dirFromBall.magnitude)));
        ht.Add("time", duration);
        ht.Add("islocal", true);
        ht.Add("easetype", this.bounceBackEase);

        iTween.MoveTo(cue, ht);
        yield return new WaitForSeconds(duration);
    }

    private IEnumerator OwnerOnTurnCueAnimation()
    {
        Action knock = () =>
        {
            // Snaps the cue to the knock pose; DoUpdate then eases it back toward its target,
            // which produces the knock motion.
            this.currentCue.transform.position = this.cueKnockPosition;
            this.currentCue.transform.rotation = new Quaternion { eulerAngles = new Vector3(0, this.cueKnockAngle, 0) };
            this.currentCue.transform.localScale = this.cueKnockScale;

            Pool.Sfx.PlaySoundOnCam(SfxType.MatchCollision.OwnerCueReady);
        };

        yield return new WaitForSeconds(this.cueKnockDelay);
        // Runs until killed: two knocks 0.3 s apart, then a pause of cueKnockInterval; with the
        // defaults the knocks come at 7 s and 7.3 s, then at 11.3 s and 11.6 s.
        while (true)
        {
            knock();
            yield return new WaitForSeconds(0.3f);
            knock();
            yield return new WaitForSeconds(this.cueKnockInterval);
        }
    }

    private void KillOwnerOnTurnCueAnimation()
    {
        SingletonMono<CoroutineManager>.Instance.KillCoroutine(this.ownerOnTurnCueCoroutine);
        // Clearing the field lets DoUpdate start a fresh animation later.
        this.ownerOnTurnCueCoroutine = null;
    }

    /// ---------------------------------------------------------------
    /// Utilities
    /// ---------------------------------------------------------------

    private MatchCueView CreateCue(Cue cue, Vector3 dockedPosition, GameObject parent)
    {
        var cueObject = (GameObject)Instantiate(Resources.Load("Prefabs/Cues/PrefabMatchCue"));
        var cueView = cueObject.GetComponent<MatchCueView>();


        // Replace the standard material of the prefab to the current skin
        GameObject cueModel = CueReplacer.Replace(cueView.Cue, cue, CueReplacer.CueRenderType.Match);
        // The replaced model becomes the view's Cue, which the tweens and visibility toggles use.
        cueView.Cue = cueModel;

        cueView.name = cue.Name;
        cueView.transform.SetParent(parent.transform);
        // SetCueDefaultPosition later reads this as the resting target.
        cueView.DockedPosition = dockedPosition;

        cueView.transform.position = dockedPosition;
        cueView.transform.localScale = this.cueDockedScale;
        cueView.transform.rotation = new Quaternion() { eulerAngles = new Vector3(0, 270, 0) };

        return cueView;
    }

    private void PositionCueByForce(Vector3 dirFromBall)
    {
        // Offsets the model and its shadow along local x by the aim magnitude minus 0.95, so a
        // magnitude of 1.2 puts them 0.25 out; z comes from currentDisplacement.
        this.currentCue.Cue.transform.localPosition = new Vector3(dirFromBall.magnitude + -0.95f, 0, this.currentDisplacement);
        this.currentCue.Shadow.transform.localPosition = new Vector3(dirFromBall.magnitude + -0.95f, 0, this.currentDisplacement);
    }

    private void SetCueToDefaultPosition(MatchCueView cue, bool force = false)
    {
        // Ignored during a shot, so resets triggered by events don't fight the shot tweens.
        if (this.isShooting)
        {
            return;
        }

        this.SetCueDefaultPosition(cue);

        if (force)
        {
            // With force set, the cue jumps to the new targets instead of easing there.
            cue.transform.position = this.targetCuePos;
            cue.transform.localScale = this.targetScale;
            cue.transform.rotation = new Quaternion { eulerAngles = new Vector3(0, this.targetCueAngle, 0) };
        }
    }

    private void SetCurrentCue(bool isOwners)
    {
        this.currentCue = isOwners ? this.ownerCue : this.opponentCue;
        this.SetCueDefaultPosition(this.currentCue);
    }

    private void SetCueDefaultPosition(MatchCueView cue)
    {
        if (cue == this.ownerCue && isOwnerCueReady)
        {
            this.targetCuePos = this.cueReadyPosition;
            this.targetScale = this.cueReadyScale;
            this.targetCueAngle = this.cueReadyAngle;

            this.isOwnerCueReady = true;
        }
        else
        {
            this.targetCuePos = cue.DockedPosition;
            this.targetCueAngle = 270f;
            this.targetScale = this.cueDockedScale;
        }

        // Also returns the inner model to its origin, undoing the aim offset and any tween.
        cue.Cue.transform.localPosition = Vector3.zero;
    }

    private bool IsOwnerOnTurn()
    {
        // Compares the on-turn user's id with the owner's.
        return Pool.Model.Match.GetUserOnTurn().UserID == Pool.Model.Owner.UserID;
    }
}
