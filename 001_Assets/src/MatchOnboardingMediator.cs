/*
 * Shows onboarding hints during a tutorial match. Init sets the text from the data type. Goal
 * messages stay until the player takes a shot, while the other messages close after two seconds.
 * Closing sets the Show trigger on the ContentsParent animator, plays a disappear sound, and
 * schedules the final hide a second later.
 */
using Assets.Scripts.Pool.Events.Match;
using Drarorel.SDK.Providers;
using UnityEngine;
using Text = UnityEngine.UI.Text;
using Pool = Assets.Scripts.Pool.Pool;

public class MatchOnboardingMediator : PoolNotificationBaseMediator
{
    private bool clickingEnabled = false;
    private Animator animator;
    private float duration = 2f;
    
    protected override void OnInit()
    {
        base.OnInit();

        // The animator is taken from the child named ContentsParent, not from the root UI.
        animator = GetComponentFromChildWithName<Animator>("ContentsParent");
        var mainText = GetTextField("TextMain");
        
        var data = Data as MatchOnboardData;
        if (data != null)
        {
            mainText.text = TypeToText(data.InfoType);
        }

        // Non-MatchOnboardData input is treated as a message that closes after the duration.
        var wait = data != null && (data.InfoType == MatchOnboardData.InformationType.TutorialGoalA
                         || data.InfoType == MatchOnboardData.InformationType.TutorialGoalB);
        if (wait)
        {
            Pool.Observer.AddListener<PlayerShotEvent>(HandlePlayerShot);
        }
        else
        {
            StartCoroutine(HideAfter(duration, false));
        }
    }

    private void HandlePlayerShot(PlayerShotEvent e)
    {
        // Removing the listener first makes the hide respond to the first shot only.
        Pool.Observer.RemoveListener<PlayerShotEvent>(HandlePlayerShot);
        // A zero delay still goes through HideAfter, so closing follows the same path as the timed
        // case.
        StartCoroutine(HideAfter(0f, false));
    }

    private string TypeToText(MatchOnboardData.InformationType type)
    {
        var SM = ProviderContainer.GetText();
        switch (type)
        {
            case MatchOnboardData.InformationType.TutorialGoalA:
                return SM.GetText("Onboarding/TutorialBGoal", true);
            case MatchOnboardData.InformationType.TutorialGoalB:
                return SM.GetText("Onboarding/TutorialAGoal", true);
            case MatchOnboardData.InformationType.TutorialASuccess:
                return SM.GetText("Onboarding/TutorialASuccess", true);
            case MatchOnboardData.InformationType.TutorialBSuccess:
                return SM.GetText("Onboarding/TutorialBSuccess", true);
            default:
                return string.Empty;
        }
    }

    public override void PlayAnimation(bool ToOpen)
    {
        base.PlayAnimation(ToOpen);

        // Only closing adds the trigger, the sound and the one-second hide with true; opening does
        // just the base behavior.
        if (!ToOpen)
        {
            animator.SetTrigger("Show");

            Pool.Sfx.PlaySoundOnCam(SfxType.MatchInterface.ScoreMessageDisappears, 1f);
            StartCoroutine(HideAfter(1f, true));
        }
    }
}

public class MatchOnboardData : PoolNotificationData
{
    public enum InformationType
    {
        TutorialGoalA, 
        TutorialGoalB,
        TutorialASuccess, 
        TutorialBSuccess
    };
    
    public InformationType InfoType;

    public MatchOnboardData() : base(PoolNotifications.Type.MatchOnBoarding)
    {
    }
}
