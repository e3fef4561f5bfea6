/*
 * Describes sound effects as loaded clips plus identifiers. SoundEffect wraps one clip looked up
 * by path, CoupledSoundEffects builds numbered variants under one id and picks among them at
 * random, and CollisionSoundEffects holds three such sets ranked by speed. SfxBaseGroup subclasses
 * build their named effects under a "GroupName/" prefix, so a full asset name looks like
 * "MatchCollision/CollisionBallBallSlow1".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads its clip once, when constructed, through Pool.Assets; callers read it through
/// GetAudioClip.
/// </summary>
public class SoundEffect
{
    private AudioClip clip;
    /// <summary>
    /// SfxManager groups plays by this value for its concurrency limit and for muting, so effects
    /// that share an Id count as one.
    /// </summary>
    public string Id;
    /// <summary>
    /// Multiplier applied by PlaySoundOnCam to the caller's volume.
    /// </summary>
    public float DefaultVolume;
    
    public SoundEffect(string path, string id, float defaultVolume = 1f)
    {
        clip = Assets.Scripts.Pool.Pool.Assets.GetSfxByName(path);
        Id = id;
        // A missing clip is only logged; the object is still created and keeps a null clip.
        if (clip == null)
        {
            Debug.LogError(path + " is missing.");
        }

        DefaultVolume = defaultVolume;
    }

    public AudioClip GetAudioClip()
    {
        return clip;
    }
}

/// <summary>
/// A set of numbered clip variants sharing one id, for sounds that should vary between plays.
/// </summary>
public class CoupledSoundEffects
{
    private List<SoundEffect> effects;

    public CoupledSoundEffects(string path, string id, int clipCount)
    {
        effects = new List<SoundEffect>();
        // Numbering is 1-based: a clipCount of 3 loads path + "1", "2" and "3", each with default
        // volume 1. A clipCount of 0 leaves the list empty.
        for (int i = 1; i <= clipCount; i++)
        {
            effects.Add(new SoundEffect(path + i, id));
        }
    }

    public SoundEffect RandomEffect()
    {
        // Maps the random number onto an index by remainder; an empty set makes the remainder by
        // zero throw DivideByZeroException.
        return effects[Assets.Scripts.Pool.Pool.Random.Next() % effects.Count];
    }

    public SoundEffect Effect(int index)
    {
        // Indexes are 0-based while clip names are 1-based, so Effect(0) is the clip ending in
        // "1"; an index at or past the count gives null.
        return index < effects.Count ? effects[index] : null;
    }

    public int EffectsCount()
    {
        return effects.Count;
    }
}

/// <summary>
/// Three CoupledSoundEffects sets, ranked Slow, Middle and Fast, all sharing the same id.
/// </summary>
public class CollisionSoundEffects
{
    public enum Speed
    {
        Slow,
        Middle,
        Fast,
    }
    private List<CoupledSoundEffects> coupledEffects;

    public CollisionSoundEffects(string path, string id, int slowCount, int middleCount, int fastCount)
    {
        coupledEffects = new List<CoupledSoundEffects>();
        // The order of these additions must match the Speed enum values, because SpeedRankEffects
        // indexes the list by them. For example, path "MatchCollision/CollisionCueBall" with
        // counts 2, 4, 3 yields Slow1-2, Middle1-4 and Fast1-3.
        coupledEffects.Add(new CoupledSoundEffects(path + "Slow", id, slowCount));
        coupledEffects.Add(new CoupledSoundEffects(path + "Middle", id, middleCount));
        coupledEffects.Add(new CoupledSoundEffects(path + "Fast", id, fastCount));
        
    }

    public CoupledSoundEffects SpeedRankEffects(Speed speed)
    {
        // The enum value is the list index: Slow 0, Middle 1, Fast 2.
        return coupledEffects[(int)speed];
    }
}

public class SfxBaseGroup
{
    protected string _path;

    public SfxBaseGroup(string path)
    {
        // Appends a slash so subclasses can add clip names directly: "Music" becomes "Music/".
        _path = path + "/";
    }
}

public class MusicSfxGroup : SfxBaseGroup
{
    public SoundEffect BackgroundMusic1;
    
    public MusicSfxGroup(string path) : base(path)
    {
        BackgroundMusic1 = new SoundEffect(_path + "BackgroundMusic1", "BackgroundMusic1");
    }
}

public class MenuAndSystemSfxGroup : SfxBaseGroup
{
    public SoundEffect MenuOpen;
    public SoundEffect MenuClose;
    public SoundEffect ButtonClick;
    public SoundEffect CashTransfer;
    public SoundEffect CoinsTransfer;
    public SoundEffect AttractivityTransfer;
    public SoundEffect CueCombined;
    public SoundEffect CueMasteryUpdate;
    public SoundEffect XpTransfer;
    public SoundEffect CollectedCoin;
    public SoundEffect NewXpLevelReached;
    public SoundEffect NewRankReached;
    public SoundEffect CurrencyNotificationOpen;
    
    public MenuAndSystemSfxGroup(string path) : base(path)
    {
        // The menu open and close sounds are the only effects built with a default volume other
        // than 1, namely 0.05.
        MenuOpen = new SoundEffect(_path + "MenuOpen", "MenuOpen", 0.05f);
        MenuClose = new SoundEffect(_path + "MenuClose", "MenuClose", 0.05f);
        ButtonClick = new SoundEffect(_path + "ButtonClick", "ButtonClick");
        CashTransfer = new SoundEffect(_path + "CashTransfer", "CashTransfer");
        CoinsTransfer = new SoundEffect(_path + "CoinsTransfer", "CoinsTransfer");
        XpTransfer = new SoundEffect(_path + "XpTransfer", "XpTransfer");
        CollectedCoin = new SoundEffect(_path + "CollectedCoin", "CollectedCoin");
        NewXpLevelReached = new SoundEffect(_path + "NewXpLevelReached", "NewXpLevelReached");
        NewRankReached = new SoundEffect(_path + "NewRankReached", "NewRankReached");
        CurrencyNotificationOpen = new SoundEffect(_path + "CurrencyNotificationOpen", "CurrencyNotificationOpen");
        CueCombined = new SoundEffect(_path + "CueCombine", "CueCombine");
        CueMasteryUpdate = new SoundEffect(_path + "CueMasteryUpdate", "CueMasteryUpdate");
        AttractivityTransfer = new SoundEffect(_path + "AttractivityTransfer", "AttractivityTransfer");
    }
}

public class PreMatchSfxGroup : SfxBaseGroup
{
    public SoundEffect ClubToClouds;
    public SoundEffect CloudsToClub;
    public SoundEffect SonarSound;
    
    public PreMatchSfxGroup(string path) : base(path)
    {
        ClubToClouds = new SoundEffect(_path + "ClubToClouds", "ClubToClouds");
        CloudsToClub = new SoundEffect(_path + "CloudsToClub", "CloudsToClub");
        SonarSound = new SoundEffect(_path + "SonarSound", "SonarSound");
    }
}

public class MatchInterfaceSfxGroup : SfxBaseGroup
{
    public SoundEffect PlayerBreaking;
    public SoundEffect PlayerOnTurn;
    public SoundEffect OpponentOnTurn;
    public SoundEffect ScoreMessageAppears;
    public SoundEffect ScoreMessageDisappears;
    public CoupledSoundEffects SkillShotStar;
    public SoundEffect TimeOut;
    public SoundEffect TimeTicking;
    public SoundEffect WrongTap;
    
    public MatchInterfaceSfxGroup(string path) : base(path)
    {
        PlayerBreaking = new SoundEffect(_path + "PlayerBreaking", "PlayerBreaking");
        PlayerOnTurn = new SoundEffect(_path + "PlayerOnTurn", "PlayerOnTurn");
        OpponentOnTurn = new SoundEffect(_path + "OpponentOnTurn", "OpponentOnTurn");
        ScoreMessageAppears = new SoundEffect(_path + "ScoreMessageAppears", "ScoreMessageAppears");
        ScoreMessageDisappears = new SoundEffect(_path + "ScoreMessageDisappears", "ScoreMessageDisappears");
        // Three variants, named SkillShotStar1 to SkillShotStar3.
        SkillShotStar = new CoupledSoundEffects(_path + "SkillShotStar", "SkillShotStar", 3);
        TimeOut = new SoundEffect(_path + "TimeOut", "TimeOut");
        TimeTicking = new SoundEffect(_path + "TimeTicking", "TimeTicking");
        WrongTap = new SoundEffect(_path + "WrongTap", "WrongTap");
    }
}

public class WheelOfFortuneSfxGroup : SfxBaseGroup
{
    public SoundEffect RouletteItemWon;
    public CoupledSoundEffects RouletteTick;
    
    public WheelOfFortuneSfxGroup(string path) : base(path)
    {
        RouletteItemWon = new SoundEffect(_path + "RouletteItemWon", "RouletteItemWon");
        // Seven variants, named RouletteTick1 to RouletteTick7.
        RouletteTick = new CoupledSoundEffects(_path + "RouletteTick", "RouletteTick", 7);
    }
}

public class MatchEnvironmentSfxGroup : SfxBaseGroup
{
    public SoundEffect ApplauseNormal;
    public SoundEffect ApplauseMassive;
    public SoundEffect IncorrectBallPocketed;
    
    public MatchEnvironmentSfxGroup(string path) : base(path)
    {
        ApplauseNormal = new SoundEffect(_path + "ApplauseNormal", "ApplauseNormal");
        ApplauseMassive = new SoundEffect(_path + "ApplauseMassive", "ApplauseMassive");
        IncorrectBallPocketed = new SoundEffect(_path + "IncorrectBallPocketed", "IncorrectBallPocketed");
    } 
}

public class MatchCollisionSfxGroup : SfxBaseGroup
{
    public CollisionSoundEffects CollisionBallBall;
    public CollisionSoundEffects CollisionBallHole;
    public CollisionSoundEffects CollisionCueBall;
    public SoundEffect CollisionBallCushion;
    public SoundEffect StackRoll;
    public SoundEffect PlacingBall;
    public SoundEffect OwnerCueReady;
    
    public MatchCollisionSfxGroup(string path) : base(path)
    {
        // The three counts are the number of Slow, Middle and Fast variants in that order; the
        // ball-hole sound has a single clip per speed.
        CollisionBallBall = new CollisionSoundEffects(_path + "CollisionBallBall", "CollisionBallBall", 3, 3, 3);
        CollisionBallHole = new CollisionSoundEffects(_path + "CollisionBallHole", "CollisionBallHole", 1, 1, 1);
        CollisionCueBall = new CollisionSoundEffects(_path + "CollisionCueBall", "CollisionCueBall", 2, 4, 3);
        // The cushion sound is a single clip; its loudness comes from the collision velocity
        // passed in by SfxManager.
        CollisionBallCushion = new SoundEffect(_path + "CollisionBallCushion", "CollisionBallCushion");
        // SfxManager plays this clip from an offset derived from the rail position.
        StackRoll = new SoundEffect(_path + "StackRoll", "StackRoll");
        PlacingBall = new SoundEffect(_path + "PlacingBall", "PlacingBall");
        OwnerCueReady = new SoundEffect(_path + "OwnerCueReady", "OwnerCueReady");
    }

}
public class CueRewardSfxGroup : SfxBaseGroup
{
    public SoundEffect CaseAppears;
    public SoundEffect CaseOpened;
    
    public CueRewardSfxGroup(string path) : base(path)
    {
        CaseAppears = new SoundEffect(_path + "CaseAppears", "CaseAppears");
        CaseOpened = new SoundEffect(_path + "CaseOpened", "CaseOpened");
    }
} 

public class AfterMatchSfxGroup : SfxBaseGroup
{
    public SoundEffect WinPvP;
    public SoundEffect WinPvE;
    public SoundEffect LosePvE;
    public SoundEffect LosePvP;
    public CoupledSoundEffects StarAppears;
    public CoupledSoundEffects StarDisappears;
    
    public AfterMatchSfxGroup(string path) : base(path)
    {
        WinPvP = new SoundEffect(_path + "WinPvP", "WinPvP");
        WinPvE = new SoundEffect(_path + "WinPvE", "WinPvE");
        LosePvE = new SoundEffect(_path + "LosePvE", "LosePvE");
        LosePvP = new SoundEffect(_path + "LosePvP", "LosePvP");
        // Star sounds come in three numbered variants each.
        StarAppears = new CoupledSoundEffects(_path + "StarAppears", "StarAppears", 3);
        StarDisappears = new CoupledSoundEffects(_path + "StarDisappears", "StarDisappears", 3);
    }
}
