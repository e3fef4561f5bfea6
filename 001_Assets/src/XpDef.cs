/*
 * Looks up player levels and ranks in lists assigned from outside. The code treats these lists as
 * sorted by ascending XP or level, with 1-based IDs matching list position. Searching from the top
 * gives the highest entry reached, and the percent helper measures progress between two
 * neighbouring levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Drarorel;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Content;
using Drarorel.Multiplayer.Client;
using Drarorel.Net;
using Drarorel.Multiplayer.Client.Definitions;
using Drarorel.Multiplayer.Products;

public class XpDef
{
    public List<PlayerRank> Ranks;
    public List<PlayerLevel> Levels;

    public int MaxLevel
    {
        get { return Levels.Count - 1; }
    }

    public XpDef()
    {
    }

    public PlayerLevel GetLevelById(int levelId)
    {
        // Ids above the list size clamp to the last level: with 5 levels, id 9 gives index 4.
        return Levels[Math.Min(levelId - 1, Levels.Count - 1)];
    }

    public PlayerLevel GetLevelByXp(long xp)
    {
        for (int i = Levels.Count - 1; i >= 0; i--)
        {
            PlayerLevel level = Levels[i];

            if (xp >= level.XP)
                return level;
        }

        return Levels[0];
    }

    public PlayerRank GetRankById(short rankId)
    {
        return Ranks[rankId - 1];
    }

    public PlayerRank GetRankByLevel(int level)
    {
        for (int i = Ranks.Count - 1; i >= 0; i--)
        {
            PlayerRank rank = Ranks[i];

            if (level >= rank.Level)
                return rank;
        }

        return Ranks[0];
    }

    public PlayerRank GetNextRank(short currentRankId)
    {
        // For an unknown id, FindIndex gives -1, so the first rank is returned whenever any ranks
        // exist; the last rank gives null.
        int i = Ranks.FindIndex(rank => rank.ID == currentRankId);
       
        return i + 1 >= Ranks.Count ? null : Ranks[i + 1];
    }

    public float PercentOfLevelComplete(long xp)
    {
        short level = GetLevelByXp(xp).ID;

        if (level == Levels.Count)
            return 0;

        // With level XP values of 0, 100 and 250 and an xp of 160, level ID 2 gives
        // (160-100)/(250-100) = 0.4.
        float percent = (xp - Levels[level - 1].XP) / (float)(Levels[level].XP - Levels[level - 1].XP);

        return Math.Max(Math.Min(percent, 1), 0);
    }
}
