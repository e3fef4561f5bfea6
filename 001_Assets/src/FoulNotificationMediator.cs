/*
 * Shows a foul message during a match. The base init calls SetContent, which sets the localized
 * Foul header and picks a message key from the foul status and the IsOwners flag. It also
 * instantiates an icon prefab chosen through a status-to-icon table. After base init the
 * notification opens itself, and it hides when a screen transition out finishes; that listener is
 * removed on destroy.
 */
using System.Collections.Generic;
using Assets.Scripts.Pool.Events.Application;
using Drarorel.Multiplayer.Rules;
using Drarorel.SDK.Providers;
using UnityEngine;
using Object = UnityEngine.Object;
using Pool = Assets.Scripts.Pool.Pool;

public class FoulNotificationMediator : BaseMessageNotificationMediator
{
    private FoulMessageNotificationData data;
    /// <summary>
    /// Icon prefabs indexed by IconType's numeric value, so the list needs an entry for each value
    /// from 0 to 10 in enum order.
    /// </summary>
    [SerializeField] private List<GameObject> MessageIconsObjects;
    
    /// <summary>
    /// Several statuses share an icon: all three black-ball pocketing fouls map to
    /// FoulPocketedBlack.
    /// </summary>
    private Dictionary<ShotResultStatus, IconType> foulToIcon;

    public FoulNotificationMediator()
    {
        foulToIcon = new Dictionary<ShotResultStatus, IconType>();
        foulToIcon.Add(ShotResultStatus.FoulOutOfTime, IconType.FoulOutOfTime);
        foulToIcon.Add(ShotResultStatus.FoulHitBlack, IconType.FoulHitBlack);
        foulToIcon.Add(ShotResultStatus.FoulHitOpponent, IconType.FoulHitOpponent);
        foulToIcon.Add(ShotResultStatus.FoulHitNothing, IconType.FoulHitNothing);
        foulToIcon.Add(ShotResultStatus.FoulPocketedBlackB, IconType.FoulPocketedBlack);
        foulToIcon.Add(ShotResultStatus.FoulPocketedBlackEarly, IconType.FoulPocketedBlack);
        foulToIcon.Add(ShotResultStatus.FoulPocketedBlackLate, IconType.FoulPocketedBlack);
        foulToIcon.Add(ShotResultStatus.FoulPocketedBoth, IconType.FoulPocketedOpponent);
        foulToIcon.Add(ShotResultStatus.FoulPocketedCue, IconType.FoulPocketedCue);
        foulToIcon.Add(ShotResultStatus.FoulPocketedNineBall, IconType.FoulPocketedNineBall);
        foulToIcon.Add(ShotResultStatus.FoulHitIncorrect, IconType.FoulHitIncorrect);
        foulToIcon.Add(ShotResultStatus.FoulNoCushionTouched, IconType.FoulNoCushionTouched);
    }

    protected override void OnInit()
    {
        base.OnInit();

        // Opens straight after base init, so SetContent has already filled the texts and the icon.
        PlayAnimation(true);
        
        Pool.Observer.AddListener<ScreenTransitionFinishedEvent>(HandleMatchScreenFinished);
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        
        Pool.Observer.RemoveListener<ScreenTransitionFinishedEvent>(HandleMatchScreenFinished);
    }

    protected override void SetContent()
    {
        data = (FoulMessageNotificationData)Data;

        header.text = ProviderContainer.GetText().GetText(
            "Notifications/Match/Foul/Foul", true);
        message.text = TypeToText(data.FoulType, data.IsOwners);

        // When the status has no entry, TryGetValue sets iconType to default(IconType), which is
        // Info (0), so unmapped fouls use the first prefab. For example, FoulPocketedBlackLate
        // maps to 5.
        var iconType = IconType.Info;
        foulToIcon.TryGetValue(data.FoulType, out iconType);
        InstantiateChild(MessageIconsObjects[(int)iconType], iconGroup.transform);
    }

    public override void PlayAnimation(bool ToOpen)
    {
        // When closing, any particle system under the icon group is deactivated before the base
        // schedules the hide.
        if (!ToOpen)
        {
            HideIconParticle();
        }

        base.PlayAnimation(ToOpen);
    }
    
    private void HideIconParticle()
    {
        // Returns the first particle system found under the icon group, or null when there is
        // none.
        var particles = iconGroup.GetComponentInChildren<ParticleSystem>();

        if (particles != null)
        {
            particles.gameObject.SetActive(false);
        }
    }

    private string TypeToText(ShotResultStatus status, bool isOwners)
    {
        // Statuses not listed below keep this None key.
        string string_key = "Notifications/Match/Foul/None";

        switch (status)
        {
            case ShotResultStatus.FoulPocketedBoth:
                string_key = "Notifications/Match/Foul/OpponentPocketed";
                break;
            case ShotResultStatus.FoulPocketedCue:
                string_key = "Notifications/Match/Foul/CueBallPocketed";
                break;
            case ShotResultStatus.FoulPocketedBlackB:
            case ShotResultStatus.FoulPocketedBlackEarly:
            case ShotResultStatus.FoulPocketedBlackLate:
                string_key = "Notifications/Match/Foul/BlackBallPocketed";
                break;
            case ShotResultStatus.FoulHitBlack:
                string_key = "Notifications/Match/Foul/BlackFirstTouch";
                break;
            case ShotResultStatus.FoulHitOpponent:
                string_key = "Notifications/Match/Foul/WrongFirstTouch";
                break;
            case ShotResultStatus.FoulNoCushionTouched:
                string_key = "Notifications/Match/Foul/NoCushionTouches";
                break;
            case ShotResultStatus.FoulHitNothing:
                string_key = "Notifications/Match/Foul/NoBallTouches";
                break;
            case ShotResultStatus.FoulOutOfTime:
                // Out-of-time uses the OutOfTime key when IsOwners is set and the Away key
                // otherwise.
                if (isOwners)
                {
                    string_key = "Notifications/Match/Foul/OutOfTime";
                }
                else
                {
                    string_key = "Notifications/Match/Foul/Away";
                }
                break;
            case ShotResultStatus.FoulPocketedNineBall:
                string_key = "Notifications/Match/Foul/NineBallPocketedFaul";
                break;
            case ShotResultStatus.FoulHitIncorrect:
                string_key = "Notifications/Match/Foul/NineBallIncorectTouch";
                break;
        }

        // The chosen key goes through the SDK text provider to get the displayed string.
        return ProviderContainer.GetText().GetText(string_key, true);
    }

    /// <summary>
    /// Only TransitionOut events hide the notification; other transition types are ignored.
    /// </summary>
    void HandleMatchScreenFinished(ScreenTransitionFinishedEvent e)
    {
        if (e.Type == Assets.Scripts.Pool.Controller.AppFsm.TransitionType.TransitionOut)
        {
            Hide(true);
        }
    }

    /// <summary>
    /// Numeric values double as indexes into MessageIconsObjects.
    /// </summary>
    private enum IconType
    {
        Info = 0,
        FoulOutOfTime = 1,
        FoulHitBlack = 2,
        FoulHitOpponent = 3,
        FoulHitNothing = 4,
        FoulPocketedBlack = 5,
        FoulPocketedOpponent = 6,
        FoulPocketedCue = 7,
        FoulPocketedNineBall = 8,
        FoulHitIncorrect = 9,
        FoulNoCushionTouched = 10
    }
}
