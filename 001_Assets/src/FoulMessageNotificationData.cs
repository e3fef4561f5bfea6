/*
 * Foul notification payload under the MatchGlobal type: the foul status and an IsOwners flag.
 */
using Drarorel.Multiplayer.Rules;

public class FoulMessageNotificationData : PoolNotificationData
{
    public ShotResultStatus FoulType;
    public bool IsOwners;

    public FoulMessageNotificationData() : base(PoolNotifications.Type.MatchGlobal)
    {
    }
}
