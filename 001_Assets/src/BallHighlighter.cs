/*
 * Keeps the table's ball highlight animations in step with the owner's turn by reacting to
 * Pool.Observer events. balls[0] is taken as the cue ball, and the other balls are compared
 * through BallUtil.GetBallTypeByID with currentPlayerBallType, which is set from the owner's ball
 * type or a BallTypeAssignedEvent. While waiting, the cue ball gets the strong highlight and
 * matching balls the subtle one; while aiming, the cue ball stops and matching balls get the
 * strong one. Init subscribes and Destroy unsubscribes, and the cue-ball placing listener exists
 * only while match input is entered.
 */
using System.Collections.Generic;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Simulation;
using UnityEngine;
using MatchInput = Assets.Scripts.Pool.Controller.AppFsm.MatchAppState.MatchInput;

/// <summary>
/// Контроллер подсветки шаров на столе, когда ходит текущий игрок
/// </summary>
public class BallHighlighter
{
    #region Fields

    private List<GameObject> balls;
    private Ball cueBall;
    private BallTypes currentPlayerBallType;

    #endregion

    #region Public Methods

    /// <summary>
    /// The list needs at least one entry, with a Ball component on index 0.
    /// </summary>
    public BallHighlighter(List<GameObject> balls)
    {
        this.balls = balls;
        cueBall = balls[0].GetComponent<Ball>();
    }

    public void Init()
    {
      Pool.Observer.AddListener<MatchInputChangedEvent>(HandleInputChanged);
      Pool.Observer.AddListener<AimingStatusEvent>(HandleAimingStatus);
      Pool.Observer.AddListener<TimeOutEvent>(HandleTimeOutEvent);
      Pool.Observer.AddListener<BallTypeAssignedEvent>(HandleBallTypeAssigned);

      // If it is already the owner's turn, highlighting starts at once instead of waiting for an
      // input change.
      if (Pool.Model.Match.IsOwnerTurn())
      {
        StartHighlightAnim();
      }
    }

    public void Destroy()
    {
      Pool.Observer.RemoveListener<MatchInputChangedEvent>(HandleInputChanged);
      Pool.Observer.RemoveListener<AimingStatusEvent>(HandleAimingStatus);
      Pool.Observer.RemoveListener<BallTypeAssignedEvent>(HandleBallTypeAssigned);
      Pool.Observer.RemoveListener<TimeOutEvent>(HandleTimeOutEvent);
      Pool.Observer.RemoveListener<CueBallPlacingEvent>(HandleCueBallPlacing);
    }

    #endregion

    #region Private Methods
    private void StartHighlightAnim()
    {
      cueBall.PlayStrongHighlightAnim();
      for (var i = 1; i < balls.Count; i++)
      {
        var ball = balls[i];
        // Null entries are skipped here, and balls of other types have their highlights stopped.
        if (ball != null)
        {
          var bController = ball.GetComponent<Ball>();
          if (BallUtil.GetBallTypeByID(bController.BallNum) == currentPlayerBallType)
          {
            bController.PlaySubtleHighlightAnim();
          }
          else
          {
            bController.StopHighlightAnims();
          }
        }
      }
    }

    private void StartAimingAnim()
    {
      cueBall.StopHighlightAnims();
      for (var i = 1; i < balls.Count; i++)
      {
        var bController = balls[i].GetComponent<Ball>();
        // Balls of other types are not touched here.
        if (BallUtil.GetBallTypeByID(bController.BallNum) == currentPlayerBallType)
        {
          bController.PlayStrongHighlightAnim();
        }
      }
    }

    private void StopHighlightAnim()
    {
      if (cueBall != null)
      {
        cueBall.StopHighlightAnims();
      }
      for (var i = 1; i < balls.Count; i++)
      {
        var bController = balls[i].GetComponent<Ball>();
        bController.StopHighlightAnims();
      }
    }

    #region Handlers

    private void HandleTimeOutEvent(TimeOutEvent e)
    {
      StopHighlightAnim();
    }

    private void HandleBallTypeAssigned(BallTypeAssignedEvent e)
    {
      currentPlayerBallType = e.Type;
    }

    private void HandleAimingStatus(AimingStatusEvent e)
    {
      switch (e.State)
      {
        case AimingStatusState.Started:
          if (Pool.Model.Match.IsOwnerTurn())
          {
            StartAimingAnim();
          }
          break;
        // A finished aim without a shot returns to the waiting highlight; after a shot the aiming
        // highlight stays until another event stops it.
        case AimingStatusState.Finished:
          if (!e.IsShot && Pool.Model.Match.IsOwnerTurn())
          {
            StartHighlightAnim();
          }
          break;
      }
    }

    private void HandleCueBallPlacing(CueBallPlacingEvent e)
    {
      // Highlights are off while the cue ball is being placed and return when placing finishes.
      if (e.Status == CueBallPlacingStatus.Started)
      {
        StopHighlightAnim();
      }
      else if (e.Status == CueBallPlacingStatus.Finished)
      {
        StartHighlightAnim();
      }
    }

    private void HandleInputChanged(MatchInputChangedEvent e)
    {
      // Entering input reads the owner's ball type and starts listening for cue-ball placing; any
      // other input value unsubscribes and stops all highlights.
      if (e.Input == MatchInput.EnterInput)
      {
        currentPlayerBallType = Pool.Model.Match.GetOwner().BallType;
        Pool.Observer.AddListener<CueBallPlacingEvent>(HandleCueBallPlacing);
        StartHighlightAnim();
      }
      else
      {
        Pool.Observer.RemoveListener<CueBallPlacingEvent>(HandleCueBallPlacing);
        StopHighlightAnim();
      }
    }
    #endregion
    #endregion
}
