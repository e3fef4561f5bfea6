/*
 * Plays a countdown animation near the end of the owner's move time and stops it when a shot is
 * taken. The match input event tracks whose turn it is, move-time updates start the countdown, and
 * shot events stop it. Starting the countdown also fires InGameCountDownEvent so other UI can
 * react.
 */
using System;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Model;
using UnityEngine;
using Pool = Assets.Scripts.Pool;
using MatchAppState = Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;

public class InGameCountDown : MonoBehaviour
{
    readonly String STOP_CNT_DOWN_TRIGGER = "StopCountDown";
    readonly String START_CNT_DOWN_TRIGGER = "StartCountDown";
    [SerializeField]
    Animator cntAnimator;
    /// <summary>
    /// Remaining move time, in seconds, at or below which the countdown begins.
    /// </summary>
    [SerializeField]
    float secondsToStart = 6;
    /// <summary>
    /// Starts true, so the countdown cannot fire until a time above the threshold has been seen and
    /// reset this flag.
    /// </summary>
    bool isCountingDown = true;
    bool isOwnersTurn = true;

    void Start()
    {
        Pool.Pool.Observer.AddListener<UpdateMoveTimeEvent>(HandleUpdateMoveTime);
        Pool.Pool.Observer.AddListener<PlayerShotEvent>(HandlePlayerShot);
        Pool.Pool.Observer.AddListener<MatchInputChangedEvent>(HandleMatchInputChanged);
    }

    void OnDestroy()
    {
        Pool.Pool.Observer.RemoveListener<UpdateMoveTimeEvent>(HandleUpdateMoveTime);
        Pool.Pool.Observer.RemoveListener<PlayerShotEvent>(HandlePlayerShot);
        Pool.Pool.Observer.RemoveListener<MatchInputChangedEvent>(HandleMatchInputChanged);
    }

    public void StartCountDown()
    {
        // Without an animator, neither the flag nor the event changes.
        if (cntAnimator != null)
        {
            isCountingDown = true;
            cntAnimator.SetTrigger(START_CNT_DOWN_TRIGGER);
            Pool.Pool.Observer.FireEvent<InGameCountDownEvent>(new InGameCountDownEvent(EventStatus.Started));
        }
    }

    public void StopCountDown()
    {
        if (cntAnimator != null)
        {
            isCountingDown = false;
            cntAnimator.SetTrigger(STOP_CNT_DOWN_TRIGGER);
        }
    }

    void HandleUpdateMoveTime(UpdateMoveTimeEvent e)
    {
        if (isOwnersTurn)
        {
            // Negative times are treated as zero. With the threshold at 6, a time of 10 arms the
            // countdown, then a time of 5 starts it once. Further times of 6 or less do nothing
            // until a time above 6 re-arms it.
            var time = e.time < 0 ? 0 : e.time;
            if (time <= secondsToStart && !isCountingDown)
            {
                StartCountDown();
            }
            else if (time > secondsToStart)
            {
                isCountingDown = false;
            }
        }
    }

    void HandlePlayerShot(PlayerShotEvent e)
    {
        if (isCountingDown)
        {
            StopCountDown();
        }
    }
    void HandleMatchInputChanged(MatchInputChangedEvent e)
    {
        // Only owner input counts as the owner's turn; opponent or None input suspends countdown
        // handling.
        isOwnersTurn = e.Input == MatchAppState.MatchInput.Owner;
    }
}
