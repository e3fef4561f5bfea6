/*
 * Shows pocketed balls rolling onto two rails, one for the owner and one for the opponent. A
 * pocket event can only be placed once its ball's rail is known, and pocket and assignment events
 * may arrive in either order. If AssignedRailToPocketedBall has already mapped the ball, the event
 * is dispatched at once. Otherwise it waits in a queue that the assignment handler drains. Each
 * RailMediator plays its balls one at a time, starting the next roll when the previous one reaches
 * its middle. Match start, tutorial steps and disabling clear everything, and forced positions
 * pull balls no longer pocketed back off the rails.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Drarorel.Multiplayer.Simulation;
using Drarorel.ClientSDK.Core.Tweener;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Utils;
using Assets.Scripts.Pool.Events.Tutorial;

public class RailsMediator : BaseMediator
{
    [SerializeField]
    private GameObject BallPrefab;
    [SerializeField]
    private float BallHoleCorrectionTime = 1;

    /// <summary>
    /// Pocket events that arrived before their rail assignment, kept in arrival order.
    /// </summary>
    private Queue<BallPocketedEvent> pocketedBallsQueue = new Queue<BallPocketedEvent>();
    /// <summary>
    /// Ball ID to the user ID whose rail it belongs on; each entry is removed once it has been
    /// used.
    /// </summary>
    private Dictionary<int, long> ballRailAssigment = new Dictionary<int, long>();
    private RailMediator ownerRail;
    private RailMediator opponentRail;

    protected override void PreInit()
    {
        UIParent = transform.parent.transform;
    }

    protected override void OnInit()
    {
        ownerRail = new RailMediator() { BallHoleCorrectionTime = BallHoleCorrectionTime, ParentMediator = this, IsOwner = true };
        opponentRail = new RailMediator() { BallHoleCorrectionTime = BallHoleCorrectionTime, ParentMediator = this, IsOwner = false };
        ownerRail.Parent = GetComponentFromChildWithName<Transform>("PlaceholderBallPocketedL");
        opponentRail.Parent = GetComponentFromChildWithName<Transform>("PlaceholderBallPocketedR");

        UI.SetActive(false);

        Pool.Observer.AddListener<BallPocketedEvent>(HandleBallPocketed);
        Pool.Observer.AddListener<BallPositionsForcedEvent>(HandleBallPositionsForced);
        Pool.Observer.AddListener<AssignedRailToPocketedBall>(HandlePocketedBallsRailsAssigned);
        Pool.Observer.AddListener<MatchStartEvent>(HandleMatchReseted);
        // Both events reach the same reset handler, which takes their shared AbstractEvent base.
        Pool.Observer.AddListener<TutorialStepStartedEvent>(HandleMatchReseted);
    }
    protected override void DoDestroy()
    {
        Pool.Observer.RemoveListener<BallPocketedEvent>(HandleBallPocketed);
        Pool.Observer.RemoveListener<BallPositionsForcedEvent>(HandleBallPositionsForced);
        Pool.Observer.RemoveListener<AssignedRailToPocketedBall>(HandlePocketedBallsRailsAssigned);
        Pool.Observer.RemoveListener<MatchStartEvent>(HandleMatchReseted);
        Pool.Observer.RemoveListener<TutorialStepStartedEvent>(HandleMatchReseted);
    }

    private void HandlePocketedBallsRailsAssigned(AssignedRailToPocketedBall e)
    {
        // Assignments are recorded first so the queued events below can find them.
        e.PocketedBalls.ForEach(AssingBallToRail);

        while (pocketedBallsQueue.Count != 0)
        {
            BallPocketedEvent ballPocketed = pocketedBallsQueue.Dequeue();

            if (ballRailAssigment.ContainsKey(ballPocketed.BallNum))
            {
                // Drained in arrival order; a queued ball with no assignment is dropped with a
                // warning, not re-queued.
                DispatchBallForPocketing(ballPocketed, ballRailAssigment[ballPocketed.BallNum]);
                ballRailAssigment.Remove(ballPocketed.BallNum);
            }
            else
            {
                Drarorel.Diagnostics.Logger.WriteWarning(typeof(RailsMediator).FullName + ".HandlePocketedBallsRailsAssigned",
                    "Ball number " + ballPocketed.BallNum + " in queue was not assigned to the rail in the shot result.");
            }
        }
    }

    private void HandleBallPositionsForced(BallPositionsForcedEvent e)
    {
        // Every ball not in the Pocketed state is removed from both rails and from the waiting
        // queue.
        foreach (var ball in Pool.Model.Match.Balls)
        {
            if (ball.State != BallState.Pocketed)
            {
                RemoveBallFromRails(ball.ID);
            }
        }
    }

    private void HandleMatchReseted(AbstractEvent e)
    {
        ResetRails();
    }


    public override void SetEnable(bool val)
    {
        base.SetEnable(val);
        if (val == false)
        {
            ResetRails();
        }
    }

    void RemoveBallFromRails(int ballNum)
    {
        // Queue has no removal by value, so it is rebuilt without the matching events.
        var queueList = pocketedBallsQueue.ToList();
        queueList.RemoveAll((BallPocketedEvent e) => { return e.BallNum == ballNum; });
        pocketedBallsQueue = new Queue<BallPocketedEvent>(queueList);

        ownerRail.RemoveBallFromRail(ballNum);
        opponentRail.RemoveBallFromRail(ballNum);
    }
    public void ResetRails()
    {
        ballRailAssigment.Clear();
        pocketedBallsQueue.Clear();
        ownerRail.Reset();
        opponentRail.Reset();
    }
    private void HandleBallPocketed(BallPocketedEvent e)
    {
        if (ballRailAssigment.ContainsKey(e.BallNum))
        {
            DispatchBallForPocketing(e, ballRailAssigment[e.BallNum]);
            ballRailAssigment.Remove(e.BallNum);
        }
        else
        {
            pocketedBallsQueue.Enqueue(e);
        }
    }


    private void DispatchBallForPocketing(BallPocketedEvent e, long userId)
    {
        // Any rail user ID other than the owner's goes to the opponent rail.
        if (userId == MatchExt.GetOwner(Pool.Model.Match).UserID)
            ownerRail.HandleBallPocketed(e);
        else
            opponentRail.HandleBallPocketed(e);
    }

    public Ball CreateBall(Transform Parent, int ballNum)
    {
        Ball b = InstantiateChild(BallPrefab, Parent).GetComponent<Ball>();
        b.BallNum = ballNum;
        return b;
    }

    /// <summary>
    /// A later assignment for the same ball ID overwrites the earlier one.
    /// </summary>
    private void AssingBallToRail(Drarorel.Multiplayer.Simulation.Ball ball)
    {
        ballRailAssigment[ball.ID] = ball.RailPlayerID;
    }
}

/// <summary>
/// Plays pocketed-ball animations for one rail. queue holds events whose roll has not reached its
/// middle, and its head is the one animating. pocketedBalls counts the balls on the rail and sets
/// each new ball's Blend slot in tenths.
/// </summary>
internal class RailMediator
{
    private Queue<BallPocketedEvent> queue = new Queue<BallPocketedEvent>();
    private List<Ball> balls = new List<Ball>();
    /// <summary>
    /// Tweens created by RemoveBallFromRail to slide the remaining balls into their new slots.
    /// </summary>
    public List<Tweener> ballCorrectionTweens = new List<Tweener>();
    public Transform Parent;
    public RailsMediator ParentMediator;
    public float BallHoleCorrectionTime = 1;
    public bool IsOwner;
    private int pocketedBalls = 0;

    public void Reset()
    {
        foreach (var ball in balls)
        {
            GameObject.Destroy(ball.gameObject);
        }

        balls.Clear();
        queue.Clear();
        pocketedBalls = 0;
        ballCorrectionTweens.Clear();

    }

    public void HandleBallPocketed(BallPocketedEvent e)
    {
        queue.Enqueue(e);

        // Only the first event starts playing; later ones wait until the ball ahead reaches its
        // middle and HandleRollingAnimMiddle starts them.
        if (queue.Count == 1)
        {
            PlayPocketedAnimation(queue.Peek());
        }
    }

    public void RemoveBallFromRail(int ballNum)
    {
        Ball ball = balls.FirstOrDefault((Ball b) => { return b.BallNum == ballNum; });

        if (ball != null)
        {
            // If the removed ball is the one still rolling, its handlers are run by hand so the
            // next queued ball starts.
            if (queue.Count != 0 && queue.Peek().BallNum == ballNum)
            {
                HandleRollingAnimMiddle(ball);
                HandleRollingAnimComplete(ball);
            }

            balls.Remove(ball);
            GameObject.Destroy(ball.gameObject);
            pocketedBalls--;
        }

        var queueList = queue.ToList();
        queueList.RemoveAll((BallPocketedEvent e) => { return e.BallNum == ballNum; });
        queue = new Queue<BallPocketedEvent>(queueList);

        ballCorrectionTweens.ForEach(tweener => tweener.tweenRecords = new List<AbstractTweenRecord>());

        // Each remaining ball tweens Blend from its current value to its index over ten, over
        // BallHoleCorrectionTime converted to milliseconds. For example, after the second of three
        // balls is removed, the third goes to 0.1.
        for (int i = 0; i < balls.Count; i++)
        {
            Animator animator = balls[i].gameObject.GetComponent<Animator>();
            ballCorrectionTweens.Add(TweenerHelper.CustomUpdate(balls[i].gameObject, (float f) => { animator.SetFloat("Blend", f); }, animator.GetFloat("Blend"), i / 10.0f, (int)(BallHoleCorrectionTime * 1000f)));
        }
    }
    private void PlayPocketedAnimation(BallPocketedEvent e)
    {
        // At most eight balls are shown per rail; further events create no ball.
        if (pocketedBalls >= 8)
        {
            return;
        }

        Ball ball = ParentMediator.CreateBall(Parent, e.BallNum);
        ball.OnAnimationComplete += HandleRollingAnimComplete;
        ball.OnAnimationInMiddle += HandleRollingAnimMiddle;
        Animator animator = ball.gameObject.GetComponent<Animator>();
        animator.enabled = true;
        // Blend places the ball after those already on the rail, e.g. the fourth ball gets 0.3.
        animator.SetFloat("Blend", pocketedBalls / 10.0f);
        animator.SetBool("RailRight", !IsOwner);
        // Immediate events show a static ball and fire no RailAnimationStartedEvent.
        animator.SetBool("staticball", e.Immediate);
        animator.SetTrigger("Show");
        balls.Add(ball);

        pocketedBalls++;

        if (e.Immediate == false)
        {
            // The count is taken after the increment, so the first ball reports 1.
            Pool.Observer.FireEvent(new RailAnimationStartedEvent(IsOwner ? RailAnimationStartedEvent.Rail.Left : RailAnimationStartedEvent.Rail.Right, pocketedBalls));
        }
    }

    private void HandleRollingAnimMiddle(Ball ball)
    {
        ball.OnAnimationInMiddle -= HandleRollingAnimMiddle;
        // The head event belongs to this ball; removing it lets the next queued ball start.
        queue.Dequeue();
        if (queue.Count > 0)
        {
            PlayPocketedAnimation(queue.Peek());
        }
    }

    private void HandleRollingAnimComplete(Ball ball)
    {
        ball.OnAnimationComplete -= HandleRollingAnimComplete;
    }
}
