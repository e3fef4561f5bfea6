/*
 * Notification payload with text, a header and an Action handler; the type defaults to MatchGlobal
 * unless given.
 */
using System;
using UnityEngine;

public class HeaderNotificationData : PoolNotificationData
{
    public string Text;
    public string Header;
    public Action Handler;

    public HeaderNotificationData(PoolNotifications.Type type = PoolNotifications.Type.MatchGlobal) : base(type)
    {
        
    }
}
