/*
 * Animates a post-match score gain. A slider and score text count up from the starting score, star
 * markers light as their thresholds are crossed, and an optional boosted phase follows the base
 * gain. After the appearing delay, OnInit starts one of two paths. The step path is a tween chain
 * of UpdateByNewData, RunAnimation and HandleAnimationComplete. The jump path, ForceNewData, sets
 * the final values at once. A touch, an aim change or a screen transition sets speededUp, which
 * makes pending tween steps stop. The fields currentScore, to, fromBoostated and boostAnim carry
 * progress between steps, and ShowNext resets them for merged data.
 */
using AppFsm = Assets.Scripts.Pool.Controller.AppFsm;
#region

using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Common.View;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller;
using Assets.Scripts.Pool.Events.Application;
using Assets.Scripts.Pool.Events.UI;
using Drarorel.ClientSDK.Core.Tweener;
using Drarorel.ClientSDK.Localization;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class MatchXPNotificationMediator : PoolNotificationBaseMediator, IMergingNotification
{
    private Animator anim;
    private LocalizableText boostText;
    private LocalizableText textScore;
    private Text textMessage;
    private MatchXPNotificationData data;
    private Slider score;
    /// <summary>
    /// End of the current tween segment: either the next star threshold or the final target to.
    /// </summary>
    private long localTo;
    /// <summary>
    /// Score last written by SetScore; HandleAnimationComplete compares it with to to decide
    /// whether another segment is needed.
    /// </summary>
    private long currentScore;
    /// <summary>
    /// Offset added to both the slider's value and its maximum, set to a tenth of the last star
    /// threshold; a last star at 500 gives 50 and a slider maximum of 550.
    /// </summary>
    private int safeDeltaScoreBar;
    private long to;
    /// <summary>
    /// Selects which text SetScore writes, and records that the boosted phase has already started
    /// so it runs once.
    /// </summary>
    private bool boostAnim;
    /// <summary>
    /// Baseline that SetScore subtracts so the texts show the gain rather than the absolute score.
    /// </summary>
    private long fromBoostated;
    /// <summary>
    /// Set by a touch, an aim change or a transition out; nothing in this class sets it back to
    /// false.
    /// </summary>
    private bool speededUp;

    [SerializeField] private float appearingTime = 0.3f;
    [SerializeField] private float hideAfterTime = 1f;
    [SerializeField] private float quickAppearingTime;
    [SerializeField] private float quickHideAfterTime;
    [SerializeField] private float quickHideAnimTime = 0.1f;

    [SerializeField] private float hideAnimTime = 0.45f;
    [SerializeField] private float quickUpdateTime = 0.1f;
    [SerializeField] private float updateTime = 0.7f;

    private bool isShowed;
    private bool isClosing;


    private List<Animator> starAnim = new List<Animator>();

    /// <summary>
    /// Score units per second used to work out each tween's duration in RunAnimation.
    /// </summary>
    public float Speed = 120;
    /// <summary>
    /// One-shot guard so only the first touch or aim change is handled.
    /// </summary>
    private bool clickingEnabled = true;
    private Animator starToAnimate;


    protected override void OnInit()
    {
        data = (MatchXPNotificationData) base.Data;
        anim = UI.GetComponentInChildren<Animator>();

        // Both input events go to the same handler, so whichever comes first speeds the display
        // up.
        Pool.Observer.AddListener<TouchedIntoSceneEvent>(HandleTouchedIntoScene);
        Pool.Observer.AddListener<AimDirectionChangedEvent>(HandleTouchedIntoScene);


        Pool.Observer.AddListener<ScreenTransitionFinishedEvent>(HandleMatchScreenFinished);

        // Star animators are kept in threshold order; starAnim[i] is paired with StarsPosition[i]
        // throughout.
        starAnim.Add(GetComponentFromChildWithName<Animator>("StarGroup", "StarParentAnimated1"));
        starAnim.Add(GetComponentFromChildWithName<Animator>("StarGroup", "StarParentAnimated2"));
        starAnim.Add(GetComponentFromChildWithName<Animator>("StarGroup", "StarParentAnimated3"));

        score = GetComponentFromChildWithName<Slider>("SliderScore");
        boostText = GetLocTextField("TextBoost");
        textScore = GetLocTextField("TextScore");
        textMessage = GetTextField("TextMain");

        base.OnInit();
        // StarsPosition is expected in ascending order with the last entry as the top threshold;
        // stars 100, 200 and 500 give max 500 and an offset of 50.
        long max = data.StarsPosition[data.StarsPosition.Count - 1];
        safeDeltaScoreBar = (int) (max / 10);
        score.maxValue = max + safeDeltaScoreBar;
        score.value = safeDeltaScoreBar;

        float width = 400f;
        for (int i = 0; i < data.StarsPosition.Count; i++)
        {
            // Stars already reached before this gain are shown gold at once, with their animator
            // off and the silver image hidden.
            if (data.StarsPosition[i] <= data.FromBoosted)
            {
                starAnim[i].enabled = false;
                GetComponentFromChildWithName<Image>("ImageStarGold",
                    starAnim[i].gameObject).color = new Color(1f, 1f, 1f, 1f);
                GetComponentFromChildWithName<Image>("ImageStarSilver",
                    starAnim[i].gameObject).enabled = false;
            }

            // Maps a threshold onto a 400-unit-wide bar centred on zero; with max 500 and offset
            // 50, a star at 100 lands at 400/550*150-200, about -91, and the star at 500 lands at
            // 200.
            SetXTo(starAnim[i].gameObject.transform.parent.gameObject,
                width / (max + safeDeltaScoreBar) * (data.StarsPosition[i] + safeDeltaScoreBar) -
                width / 2f);
        }


        SetInitialScore();
        // The delay is chosen now, but the callback reads speededUp again, so a touch during the
        // appearing time still leads to ForceNewData.
        WaitFor(speededUp ? quickAppearingTime : appearingTime, () =>
        {
            isShowed = true;
            if (speededUp)
            {
                ForceNewData();
            }
            else
            {
                UpdateByNewData();
            }
        });
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        Pool.Observer.RemoveListener<TouchedIntoSceneEvent>(HandleTouchedIntoScene);
        Pool.Observer.RemoveListener<AimDirectionChangedEvent>(HandleTouchedIntoScene);

        Pool.Observer.RemoveListener<ScreenTransitionFinishedEvent>(HandleMatchScreenFinished);
    }

    private void HandleTouchedIntoScene(AbstractEvent e)
    {
        if (!clickingEnabled)
        {
            return;
        }

        clickingEnabled = false;
        {
            speededUp = true;
            // Before the panel has appeared, the WaitFor callback in OnInit does the forcing
            // instead.
            if (isShowed)
            {
                ForceNewData();
            }
        }
    }

    private void SetInitialScore()
    {
        anim.SetBool("Boosted", false);
        boostAnim = false;

        // Both texts start at 0 and the boost state is cleared, so a reused mediator in ShowNext
        // starts cleanly.
        textScore.SetLocalTokenValues(new Dictionary<string, string> {{"0", 0.ToString()}});
        boostText.SetLocalTokenValues(new Dictionary<string, string> {{"0", 0.ToString()}});

        textMessage.text = data.Text;

        fromBoostated = data.FromBoosted;
        currentScore = fromBoostated;
        SetScore(currentScore);
    }

    private void UpdateByNewData()
    {
        anim.SetBool("Boosted", false);
        anim.SetTrigger("Show");
        // Target for the base phase only; the boosted part is started from HandleAnimationComplete
        // once this target is reached.
        to = data.FromBoosted + data.DeltaBase;
        StartCoroutine(RunAnimation(speededUp ? quickUpdateTime : updateTime));
    }

    /// <summary>
    /// Jumps to the end state: the base text is written first while boostAnim is false, then, if
    /// boosted, the boost text is written from the full boosted total.
    /// </summary>
    private void ForceNewData()
    {
        Debug.Log("New data forced");
        fromBoostated = data.FromBoosted;
        to = fromBoostated + data.DeltaBoosted;
        currentScore = to;
        boostAnim = false;
        SetScore(data.FromBoosted + data.DeltaBase);
        if (data.IsBoosted)
        {
            anim.SetBool("Boosted", true);
            boostAnim = true;
            SetScore(to);
        }

        // Every star crossed by the whole gain gets the fast trigger, after which closing is
        // scheduled.
        CheckAndTrigerStarAnimations(fromBoostated, to);
        StartCoroutine(TryToHideAfter(quickHideAfterTime));
    }

    /// <summary>
    /// Triggers stars whose threshold lies in the half-open range (from, to]; with from 100 and to
    /// 250, stars at 100 and 200 trigger only the one at 200.
    /// </summary>
    private void CheckAndTrigerStarAnimations(long from, long to)
    {
        for (int i = 0; i < data.StarsPosition.Count; i++)
        {
            var starThreshold = data.StarsPosition[i];
            if (starThreshold > from && starThreshold <= to)
            {
                starAnim[i].SetTrigger("ShowFast");
            }
        }
    }

    /// <summary>
    /// Only closing is handled here, so the base class's PlayAnimation(true) does nothing; opening
    /// relies on the Animator's "Show" trigger.
    /// </summary>
    public override void PlayAnimation(bool ToOpen)
    {
        if (!ToOpen)
        {
            Pool.Sfx.PlaySoundOnCam(SfxType.MatchInterface.ScoreMessageDisappears);
            anim.speed = speededUp ? 4 : 1;
            anim.SetTrigger("Dissapear");
            // HideAfter's default force path calls Hide(true), destroying the view once the hide
            // animation time has passed.
            StartCoroutine(HideAfter(speededUp ? quickHideAnimTime : hideAnimTime));
        }
    }


    public bool IsClosing()
    {
        return isClosing;
    }

    /// <summary>
    /// A null argument means no further merged data, so the view closes with a non-forced Hide
    /// after the delay. Otherwise the new data restarts counting from its own FromBoosted, keeping
    /// the star layout set in OnInit.
    /// </summary>
    public void ShowNext(NotificationData data)
    {
        if (data == null)
        {
            isClosing = true;
            StartCoroutine(HideAfter(speededUp ? quickHideAfterTime : hideAfterTime, false));
        }
        else
        {
            Data = data;
            this.data = (MatchXPNotificationData) Data;

            if (speededUp)
            {
                SetInitialScore();
                ForceNewData();
                anim.SetTrigger("Show");
            }
            else
            {
                SetInitialScore();
                UpdateByNewData();
            }
        }
    }

    /// <summary>
    /// Runs one tween segment, stopping at the next star if one lies between currentScore and to.
    /// With stars 100, 200 and 500, going from 50 to 250 runs 50→100, then 100→200, then 200→250.
    /// </summary>
    private IEnumerator RunAnimation(float delay = -1)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        if (speededUp)
        {
            // The forced path has already written final values, so no tween is started.
            yield break;
        }

        int nextStartIndex = NextStar(currentScore);
        if (nextStartIndex != NextStar(to))
        {
            localTo = nextStartIndex >= data.StarsPosition.Count
                ? data.StarsPosition[data.StarsPosition.Count - 1]
                : data.StarsPosition[nextStartIndex];
            starToAnimate = starAnim[nextStartIndex];
        }
        else
        {
            localTo = to;
        }

        // Duration in milliseconds; going from 50 to 100 at Speed 120 gives (int)(50/120*1000) =
        // 416.
        int duration = (int) ((localTo - currentScore) / Speed * 1000);

        TweenerHelper.CustomUpdate(gameObject, val =>
        {
            if (!speededUp)
            {
                SetScore(val);
            }
        }, currentScore, localTo, duration, HandleAnimationComplete, Easing.Linear);
    }

    /// <summary>
    /// Called when a segment's tween finishes. It reveals any star reached in that segment, then
    /// either starts the next segment, starts the boosted phase or schedules closing.
    /// </summary>
    private void HandleAnimationComplete(object obj)
    {
        if (speededUp)
        {
            return;
        }

        if (starToAnimate != null)
        {
            starToAnimate.SetTrigger("Show");

            // Each star plays its own sound variant, matched by position in starAnim.
            if (starToAnimate == starAnim[0])
            {
                Pool.Sfx.PlaySoundOnCam(SfxType.MatchInterface.SkillShotStar.Effect(0));
            }

            if (starToAnimate == starAnim[1])
            {
                Pool.Sfx.PlaySoundOnCam(SfxType.MatchInterface.SkillShotStar.Effect(1));
            }

            if (starToAnimate == starAnim[2])
            {
                Pool.Sfx.PlaySoundOnCam(SfxType.MatchInterface.SkillShotStar.Effect(2));
            }

            starToAnimate = null;
        }

        // Once the base target is reached, a boosted result restarts the count from the base total
        // toward the boosted total.
        if (currentScore == to)
        {
            if (data.IsBoosted && !boostAnim)
            {
                anim.SetBool("Boosted", true);
                boostAnim = true;
                currentScore = data.FromBoosted + data.DeltaBase;
                to = data.FromBoosted + data.DeltaBoosted;
                StartCoroutine(RunAnimation(speededUp ? 0.2f : 0.6f));
            }
            else
            {
                StartCoroutine(TryToHideAfter(speededUp ? quickHideAfterTime : hideAfterTime));
            }
        }
        else
        {
            StartCoroutine(RunAnimation());
        }
    }

    private IEnumerator TryToHideAfter(float delay)
    {
        yield return new WaitForSeconds(delay);
        OnClosing();
    }

    /// <summary>
    /// Writes the score into one of the texts and the slider. With FromBoosted 1000, DeltaBase 50
    /// and a score of 1070, the base text would read 70, while in the boosted phase the boost text
    /// reads 20.
    /// </summary>
    private void SetScore(float val)
    {
        currentScore = (long) val;
        if (!boostAnim)
        {
            textScore.SetLocalTokenValues(new Dictionary<string, string>
            {
                {"0", (currentScore - fromBoostated).ToString()}
            });
        }
        else
        {
            boostText.SetLocalTokenValues(new Dictionary<string, string>
            {
                {"0", (currentScore - fromBoostated - data.DeltaBase).ToString()}
            });
        }

        score.value = currentScore + safeDeltaScoreBar;
    }

    /// <summary>
    /// Returns the index of the first star whose threshold is above val, or Count if all are
    /// reached; for stars 100, 200 and 500, the value 50 gives 0, 200 gives 2 and 600 gives 3.
    /// </summary>
    private int NextStar(float val)
    {
        if (val < data.StarsPosition[0])
        {
            return 0;
        }

        for (int i = 0; i < data.StarsPosition.Count - 1; i++)
        {
            if (data.StarsPosition[i] <= val && data.StarsPosition[i + 1] > val)
            {
                return i + 1;
            }
        }

        return data.StarsPosition.Count;
    }

    private void HandleMatchScreenFinished(ScreenTransitionFinishedEvent e)
    {
        // Leaving the screen skips the remaining animation and destroys the view at once.
        if (e.Type == AppFsm.TransitionType.TransitionOut)
        {
            speededUp = true;
            Hide(true);
        }
    }
}

public class MatchXPNotificationData : PoolNotificationData
{
    public long DeltaBase;
    public long DeltaBoosted;
    public long FromBase;
    public long FromBoosted;
    public string Text;
    public List<long> StarsPosition;


    public MatchXPNotificationData() : base(PoolNotifications.Type.MatchCentered)
    {
    }

    /// <summary>
    /// Boosted only when the boosted gain is strictly larger than the base gain.
    /// </summary>
    public bool IsBoosted
    {
        get { return DeltaBoosted > DeltaBase; }
    }
}
