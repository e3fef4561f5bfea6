/*
 * Shows a short match status message. Init sets the text from the data's information type, plays a
 * disappear sound after HidingStartsAfter seconds, and schedules a hide after three seconds. A
 * touch in the scene hides it early, and a finished TransitionOut destroys it. Both listeners are
 * removed on destroy.
 */
using Assets.Scripts.Pool.Events.Application;
using Assets.Scripts.Pool.Events.UI;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;
using Pool = Assets.Scripts.Pool.Pool;

public class MatchNotificationMediator : PoolNotificationBaseMediator
{
    /// <summary>
    /// Public, so Unity can serialize it per prefab; it times only the sound, while duration times
    /// the hide.
    /// </summary>
    public float HidingStartsAfter = 2f;
    private float duration = 3f;
    private bool clickingEnabled = true;
    
    protected override void OnInit()
    {
        base.OnInit();

        Pool.Observer.AddListener<TouchedIntoSceneEvent>(HandleTouchedIntoScene);
        
        var mainText = GetTextField("TextMain");

        WaitFor(HidingStartsAfter, () =>
        {
            Pool.Sfx.PlaySoundOnCam(SfxType.MatchInterface.ScoreMessageDisappears, 1f);
        });
        
        // Other data types leave the main text unchanged.
        var data = Data as MatchNotificationData;
        if (data != null)
        {
            mainText.text = TypeToText(data.NotificationInfoType);
        }
        
        StartCoroutine(HideAfter(duration, true));
        Pool.Observer.AddListener<ScreenTransitionFinishedEvent>(HandleMatchScreenFinished);
    }

    void HandleMatchScreenFinished(ScreenTransitionFinishedEvent e)
    {
        if (e.Type == Assets.Scripts.Pool.Controller.AppFsm.TransitionType.TransitionOut)
        {
            // Destroys rather than hides when the screen transitions out.
            Destroy();
        }
    }

    /// <summary>
    /// Each information type maps to one localization key; unknown values give an empty string.
    /// </summary>
    private string TypeToText(MatchNotificationData.InformationType type)
    {
        var SM = Drarorel.SDK.Providers.ProviderContainer.GetText();
        switch (type)
        {
            case MatchNotificationData.InformationType.OwnerOnTurn:
                return SM.GetText("Notifications/Match/OwnerOnTurn", true);
            case MatchNotificationData.InformationType.OpponentOnTurn:
                return SM.GetText("Notifications/Match/OpponentOnTurn", true);
            case MatchNotificationData.InformationType.OwnerBreaking:
                return SM.GetText("Notifications/Match/OwnerBreaking", true);
            case MatchNotificationData.InformationType.OpponentBreaking:
                return SM.GetText("Notifications/Match/OpponentBreaking", true);
            default:
                return string.Empty;
        }
    }
    
    private void HandleTouchedIntoScene(TouchedIntoSceneEvent e)
    {
        // clickingEnabled turns false on the first touch, so later touches do not call Hide again.
        if (!clickingEnabled)
            return;
        
        clickingEnabled = false;
        Hide(true);
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        Pool.Observer.RemoveListener<TouchedIntoSceneEvent>(HandleTouchedIntoScene);
        Pool.Observer.RemoveListener<ScreenTransitionFinishedEvent>(HandleMatchScreenFinished);
    }
}

public class MatchNotificationData : PoolNotificationData
{
    public enum InformationType
    {
        OwnerOnTurn,
        OpponentOnTurn,
        OwnerBreaking,
        OpponentBreaking
    };
    
    public InformationType NotificationInfoType;

    public MatchNotificationData() : base(PoolNotifications.Type.Match)
    {
    }
}
