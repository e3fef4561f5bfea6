/*
 * Describes one stage: its identity, entry fee, play settings, score levels and unlock conditions.
 * PvE stages also carry a reward collection and a robot. Serialize and Deserialize move the fields
 * under named keys, and both test the stage type, so a non-PvE stage neither writes nor reads the
 * two PvE fields. The query methods all work on scoreLevels: a star count comes from XP
 * thresholds, and rewards are looked up by star count through GetLevel.
 */
using System.Collections.Generic;
using Drarorel.Collections;
using Drarorel.Multiplayer.Game;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Game
{
	public class Stage : ISerializable
	{
	    private short id;
	    private string key;
	    private StageType type;
        private Money entryFee;
        private StageSettings settings;
	    private Collection<ScoreLevel> scoreLevels;
	    private short unlockRank;
	    private short unlockProductID;
	    private short rewardCollectionID;
	    private long robotID;

		public Stage ()
		{
		}

		public short ID
		{
			get { return id; } 
		}

		public string Key
		{
			get { return key; } 
		}

		public StageType Type
		{
		    get { return type; }
		}

	    public Money EntryFee
	    {
	        get { return entryFee; }
	    }

	    public StageSettings Settings
	    {
	        get { return settings; }
	    }

	    public Collection<ScoreLevel> ScoreLevels
	    {
	        get { return scoreLevels; }
	    }

	    /// <summary>
	    /// The rank from which the stage is open, unless the unlock product is owned.
	    /// </summary>
	    public short UnlockRank
	    {
	        get { return unlockRank; }
	    }

	    public short UnlockProductID
	    {
	        get { return unlockProductID; }
	    }

	    public short RewardCollectionID
	    {
	        get { return rewardCollectionID; }
	    }

	    public long RobotID
	    {
	        get { return robotID; }
	    }

        public void Serialize (Builder builder)
		{
			builder.Write ("id", id);
			builder.Write ("key", key);
		    builder.Write("type", type);
		    builder.Write("entryFee", entryFee);
		    builder.Write("settings", settings);
            builder.Write("scoreLevels", scoreLevels);
            builder.Write("unlockRank", unlockRank);
            builder.Write("unlockProductID", unlockProductID);
            
            // The PvE fields are written only under this test and read only under the same test in
            // Deserialize, so the two conditions must change together. For other types
            // rewardCollectionID and robotID keep whatever they held, which is 0 on a new Stage.
            if(type == StageType.PvE)
		    {
		        builder.Write("rewardCollectionID", rewardCollectionID);
		        builder.Write("robotID", robotID);
		    }
		}


		public void Deserialize (Parser parser)
		{
			id = parser.ReadInt16 ("id");
			key = parser.ReadString ("key", false);
		    // The type must be read before the PvE branch below, because that branch depends on
		    // it.
		    type = (StageType)parser.ReadEnum(typeof(StageType), "type");
		    entryFee = parser.Read<Money>("entryFee");
		    settings = parser.Read<StageSettings>("settings");
            scoreLevels = parser.ReadCollection<ScoreLevel>("scoreLevels");
            unlockRank = parser.ReadInt16("unlockRank");
            unlockProductID = parser.ReadInt16("unlockProductID");

            if (type == StageType.PvE)
		    {
		        rewardCollectionID = parser.ReadInt16("rewardCollectionID");
		        robotID = parser.ReadInt64("robotID");
		    }
		}

	    /// <summary>
	    /// Returns the highest Stars among levels whose Min the xp reaches, so the order of the
	    /// list does not matter. With levels (Min 0, 1 star), (Min 100, 2) and (Min 250, 3), xp 180
	    /// gives 2. Xp below every Min, or no levels at all, gives 0.
	    /// </summary>
	    public int GetStarCount (long xp)
	    {
	        var starCount = 0;

	        for (var i = 0; i < scoreLevels.Count; i++)
	        {
	            var level = scoreLevels [i];

	            if (xp >= level.Min &&
	                starCount < level.Stars) {
	                starCount = level.Stars;
	            }
	        }

	        return starCount;
	    }
        
	    /// <summary>
	    /// Uses only the first reward of the matching level. Returns 0 when no level has that star
	    /// count or when that level has no rewards.
	    /// </summary>
	    public long GetMinReward (int starCount)
	    {
	        var level = GetLevel (starCount);

	        if (level != null && level.Rewards.Count > 0)
	            return level.Rewards [0].CurrencyFrom;

	        return 0;
	    }

        public IList<Reward> GetRewards(int starCount)
        {
            var level = GetLevel(starCount);

            // Returns null, not an empty list, when no level has the given star count.
            return level != null ? level.Rewards : null;
        }

        public long GetMaxReward (int starCount)
	    {
	        var level = GetLevel (starCount);

	        if (level != null && level.Rewards.Count > 0)
	            return level.Rewards [0].CurrencyTo;

	        return 0;
	    }

	    public List<long> GetStarXpLevels()
	    {
	        var thresholds = new List<long>();

	        for (var i = 0; i < scoreLevels.Count; i++)
	        {
	            var level = scoreLevels[i];
	            thresholds.Add(level.Min);
	        }

	        // Sorted ascending with duplicates kept. After sorting, the thresholds are no longer
	        // paired with their levels' star counts.
	        thresholds.Sort();
	        return thresholds;
	    }

	    private ScoreLevel GetLevel (int starCount)
	    {
	        // Linear scan that returns the first level with exactly this star count, so a later
	        // level with the same count is never reached.
	        for (var i = 0; i < scoreLevels.Count; i++)
	        {
	            var level = scoreLevels [i];

	            if (starCount == level.Stars)
	                return level;
	        }

	        return null;
	    }
	}
}
