/*
 * Holds one shared instance of each sound group in static fields, all built by InitSfxType. The
 * fields stay null until it runs, which SfxManager does in Start.
 */
using UnityEngine;

public class SfxType
{
    public static MenuAndSystemSfxGroup MenuAndSystem;
    public static MatchInterfaceSfxGroup MatchInterface;
    public static WheelOfFortuneSfxGroup WheelOfFortune;
    public static MatchEnvironmentSfxGroup MatchEnvironment;
    public static MatchCollisionSfxGroup MatchCollision;
    public static CueRewardSfxGroup CueReward;
    public static AfterMatchSfxGroup AfterMatch;
    public static FourCardRewardSfxGroup FourCardReward;
    public static PreMatchSfxGroup PreMatch;
    public static MusicSfxGroup Music;
    
    public SfxType()
    {
        
    }

    /// <summary>
    /// Each group constructor loads its clips at once through Pool.Assets, under a prefix of the
    /// group name plus a slash. Calling this again replaces every group with new instances.
    /// </summary>
    public static void InitSfxType()
    {
        MenuAndSystem = new MenuAndSystemSfxGroup("MenuAndSystem");
        MatchInterface = new MatchInterfaceSfxGroup("MatchInterface");
        WheelOfFortune = new WheelOfFortuneSfxGroup("WheelOfFortune");
        MatchEnvironment = new MatchEnvironmentSfxGroup("MatchEnvironment");
        MatchCollision = new MatchCollisionSfxGroup("MatchCollision");
        CueReward = new CueRewardSfxGroup("CueReward");
        AfterMatch = new AfterMatchSfxGroup("AfterMatch");
        PreMatch = new PreMatchSfxGroup("PreMatch");
        FourCardReward = new FourCardRewardSfxGroup("FourCardReward");
        Music = new MusicSfxGroup("Music");
    }
}
