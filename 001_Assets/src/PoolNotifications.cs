/*
 * Defines the pool game's notification types and sets up the base notification manager with groups
 * of them and with the shared notification factory.
 */
#region

using System.Collections.Generic;
using Assets.Scripts.Common.View;
using Assets.Scripts.Pool;

#endregion

public class PoolNotifications : NotificationManager
{
    public enum Type
    {
        Match,
        MatchCentered,
        MatchGlobal,
        MatchOnBoarding,
        MatchUser,
        MatchDailyTask,
        AddCurrency,
        DailyTask
    }

    public PoolNotifications()
    {
        // Each inner list is passed to Init as one group of type ids; MatchUser, MatchGlobal and
        // MatchDailyTask share a list, and every other type is listed alone.
        Init(new List<List<int>>
        {
            new List<int> {(int)Type.Match},
            new List<int> {(int)Type.MatchCentered},
            new List<int> {(int)Type.MatchOnBoarding},
            new List<int> {(int)Type.MatchUser,(int)Type.MatchGlobal,(int)Type.MatchDailyTask},
            new List<int> {(int)Type.AddCurrency},
            new List<int> {(int)Type.DailyTask}
        });
        factory = Pool.Factory.Notification;
    }

    public bool IsQueueEmpty(Type type)
    {
        // True only when nothing of that type is queued and none is currently showing.
        return typeToQueue[(int) type].Count == 0 && showing[(int) type] == null;
    }


    public void Hide(Type type, bool force = false)
    {
        Hide((int) type, force);
    }
}

public class PoolNotification : NotificationData
{
    public PoolNotification()
    {
    }

    /// <summary>
    /// Write-only; it stores the enum as the base class's integer Type.
    /// </summary>
    public PoolNotifications.Type PoolType
    {
        set { Type = (int) value; }
    }
}
