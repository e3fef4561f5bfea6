/*
 * Shows a user message notification whose icon is loaded from ImagePath. The opening animation
 * waits until the sprite has been delivered.
 */
#region

using Assets.Scripts.Pool;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class UserNotificationMediator : BaseMessageNotificationMediator
{
    private UserMessageNotificationData data;
    private Image image;

    protected override void SetContent()
    {
        // Data must be a UserMessageNotificationData, or the cast throws InvalidCastException.
        data = (UserMessageNotificationData) Data;
        image = GetComponentFromChildWithName<Image>("IconGroup");
        Pool.Assets.GetSpriteFromUrl(data.ImagePath, OnPicLoaded);
    }

    private void OnPicLoaded(Sprite s)
    {
        image.sprite = s;
        PlayAnimation(true);
    }
}

public class UserMessageNotificationData : HeaderNotificationData
{
    public string ImagePath;

    public UserMessageNotificationData() : base(PoolNotifications.Type.MatchUser)
    {
    }
}
