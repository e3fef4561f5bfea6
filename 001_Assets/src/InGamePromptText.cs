/*
 * Shows a "your turn" sign when the owner has not interacted for a set number of seconds during
 * the owner's turn. Aiming and cue-ball placing events reset the idle clock and hide the sign.
 * Finishing either without a shot schedules a new idle check through Unity's `Invoke` by method
 * name. A countdown start or a turn end hides the sign and cancels any pending check.
 */
using Pool = Assets.Scripts.Pool;
using MatchAppState = Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Model;
using Assets.Scripts.Utils;
using UnityEngine;

public class InGamePromptText : MonoBehaviour
{
    /// <summary>
    /// Must match the method's name exactly, because Invoke and CancelInvoke look it up by string.
    /// </summary>
    readonly string CHECK_METHOD = "CheckLastInteraction";
    readonly string SHOW_TRIGGER = "Show";
    readonly string HIDE_TRIGGER = "Hide";
    [SerializeField]
    Animator yourTurnSign;
    bool isShowingSign;
    float timeOfLastInteraction;
    [SerializeField]
    float secondsToDisplaySign = 7f;

    void Awake()
    {
        Pool.Pool.Observer.AddListener<MatchInputChangedEvent>(HandleMatchInputChangedEvent);
        Pool.Pool.Observer.AddListener<AimingStatusEvent>(HandleAimingStatusEvent);
        Pool.Pool.Observer.AddListener<CueBallPlacingEvent>(HandleCueBallPlacingEvent);
        Pool.Pool.Observer.AddListener<InGameCountDownEvent>(HandleInGameCountDownEvent);
        Pool.Pool.Observer.AddListener<TurnEndedEvent>(HandleTurnEndedEvent);
    }

    void OnDestroy()
    {
        Pool.Pool.Observer.RemoveListener<MatchInputChangedEvent>(HandleMatchInputChangedEvent);
        Pool.Pool.Observer.RemoveListener<AimingStatusEvent>(HandleAimingStatusEvent);
        Pool.Pool.Observer.RemoveListener<CueBallPlacingEvent>(HandleCueBallPlacingEvent);
        Pool.Pool.Observer.RemoveListener<InGameCountDownEvent>(HandleInGameCountDownEvent);
        Pool.Pool.Observer.RemoveListener<TurnEndedEvent>(HandleTurnEndedEvent);
    }

    void CheckLastInteraction()
    {
        // Does nothing while the sign is already up or when it is not the owner's turn; in both
        // cases no further check is scheduled.
        if (!isShowingSign && MatchExt.IsOwnerTurn(Pool.Pool.Model.Match))
        {
            var unInteractedTime = Time.time - timeOfLastInteraction;
            if (unInteractedTime >= secondsToDisplaySign)
            {
                ShowSign();
            }
            else
            {
                // Reschedules for the remaining idle time. With 7 seconds required and 3 already
                // idle, the next check runs in 4 seconds.
                Invoke(CHECK_METHOD, secondsToDisplaySign - unInteractedTime);
            }
        }
    }
    void InteractionNow()
    {
        timeOfLastInteraction = Time.time;
        HideSign();
    }
    void HideSign()
    {
        // The hide trigger is set only if the sign was shown, but pending checks are cancelled in
        // every case.
        if (isShowingSign)
        {
            yourTurnSign.SetTrigger(HIDE_TRIGGER);
        }
        isShowingSign = false;
        CancelInvoke(CHECK_METHOD);
    }
    void ShowSign()
    {
        isShowingSign = true;
        yourTurnSign.SetTrigger(SHOW_TRIGGER);
    }

    void HandleMatchInputChangedEvent(MatchInputChangedEvent e)
    {
        if (e.Input == MatchAppState.MatchInput.Owner)
        {
            // The timer starts when the owner gains input, and the timestamp marks that moment as
            // the last interaction.
            Invoke(CHECK_METHOD, secondsToDisplaySign);
            timeOfLastInteraction = Time.time;
        }
    }
    void HandleAimingStatusEvent(AimingStatusEvent e)
    {
        if (e.State == AimingStatusState.Active)
        {
            InteractionNow();
        }
        else if (e.State == AimingStatusState.Finished && !e.IsShot)
        {
            Invoke(CHECK_METHOD, secondsToDisplaySign);
        }
    }
    void HandleCueBallPlacingEvent(CueBallPlacingEvent e)
    {
        // Moving the cue ball, or not being in placement mode, counts as interaction; a finished
        // placement restarts the wait.
        if (e.Status == CueBallPlacingStatus.NotInPlacementMode || e.Status == CueBallPlacingStatus.Moving)
        {
            InteractionNow();
        }
        else if (e.Status == CueBallPlacingStatus.Finished)
        {
            Invoke(CHECK_METHOD, secondsToDisplaySign);
        }
    }
    void HandleInGameCountDownEvent(InGameCountDownEvent e)
    {
        if (e.Status == EventStatus.Started)
        {
            HideSign();
        }
    }
    void HandleTurnEndedEvent(TurnEndedEvent e)
    {
        HideSign();
    }
}
