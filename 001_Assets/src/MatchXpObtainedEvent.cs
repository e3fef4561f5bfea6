/*
 * Carries one skill-shot XP award: the skill shot's name, the base and boosted starting totals,
 * and the base and boosted increments, filled by MatchEndCmd and ShotEndCmd.
 */
using Assets.Scripts.Pool.Events;
using UnityEngine;

public class MatchXpObtainedEvent : AbstractEvent
{
    public string skillShot;
    public long fromBase;
    public long fromBoosted;
    public long deltaBase;
    public long deltaBoosted;

    public MatchXpObtainedEvent(string skillShot, long fromBase, long fromBoosted, long deltaBase, long deltaBoosted)
    {
        this.skillShot = skillShot;
        this.fromBase = fromBase;
        this.fromBoosted = fromBoosted;
        this.deltaBase = deltaBase;
        this.deltaBoosted = deltaBoosted;
    }
}
