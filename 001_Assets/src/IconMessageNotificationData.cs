/*
 * Notification data for a match-wide message that carries an icon kind. The enum's integer values
 * index the icon prefab list in IconMessageNotificationMediator, so their order matters.
 */
using System;

public class IconMessageNotificationData : HeaderNotificationData 
{
    public enum IconType
    {
        Info = 0,
        FoulOutOfTime,
        FoulHitBlack,
        FoulHitOpponent,
        FoulHitNothing,
        FoulPocketedBlack,
        FoulPocketedOpponent,
        FoulPocketedCue, 
    };

    public IconMessageNotificationData() : base(PoolNotifications.Type.MatchGlobal) { }
    
    public IconMessageNotificationData.IconType Icon;
}
