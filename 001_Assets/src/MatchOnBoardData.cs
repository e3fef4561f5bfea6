/*
 * Onboarding notification data that carries a note string for the match.
 */
using System;

public class MatchOnBoardData : PoolNotificationData
{
    public string Note;

    public MatchOnBoardData() : base(PoolNotifications.Type.MatchOnBoarding) { }
}
