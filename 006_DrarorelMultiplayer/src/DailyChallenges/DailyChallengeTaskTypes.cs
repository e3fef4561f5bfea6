/*
 * Defines string constants, each the lower-case form of its own name, grouped by shared prefix.
 */
namespace Drarorel.Multiplayer.DailyChallenges
{
	public class DailyChallengeTaskTypes
	{
		/// <summary>
		/// Pocketing keys: any ball, on the break, and the eight ball.
		/// </summary>
		public const string POCKET_BALL = "pocket_ball";
		public const string POCKET_BREAK = "pocket_break";
		public const string POCKET_8BALL = "pocket_8ball";
		
		/// <summary>
		/// Match-outcome keys, including wins with stars, coins, in a row, minimum variants and
		/// nine-ball, plus a loss key.
		/// </summary>
		public const string MATCH_WIN = "match_win";
		public const string MATCH_WIN_STARS = "match_win_stars";
		public const string MATCH_WIN_COINS = "match_win_coins";
		public const string MATCH_WIN_ROW = "match_win_row";
		public const string MATCH_WIN_MIN5 = "match_win_min5";
		public const string MATCH_WIN_MIN3 = "match_win_min3";
		public const string MATCH_WIN_MIN2 = "match_win_min2";
		public const string MATCH_WIN_9BALL = "match_win_9ball";
		public const string MATCH_LOSE = "match_lose";
		
		/// <summary>
		/// The ss_ keys: numbered ball streaks from 2 to 6, combo and bank shots, and a two-ball
		/// variant.
		/// </summary>
		public const string SS_BALLSTREAK2 = "ss_ballstreak2";
		public const string SS_BALLSTREAK3 = "ss_ballstreak3";
		public const string SS_BALLSTREAK4 = "ss_ballstreak4";
		public const string SS_BALLSTREAK5 = "ss_ballstreak5";
		public const string SS_BALLSTREAK6 = "ss_ballstreak6";
		public const string SS_COMBOSHOT = "ss_comboshot";
		public const string SS_BANKSHOT = "ss_bankshot";
		public const string SS_MULTIBALL2 = "ss_multiball2";
		
		/// <summary>
		/// The wof_ keys: a spin, a spin with cash, and coins won.
		/// </summary>
		public const string WOF_SPIN = "wof_spin";
		public const string WOF_SPIN_CASH = "wof_spin_cash";
		public const string WOF_WIN_COINS = "wof_win_coins";
		
		/// <summary>
		/// Purchase keys, standard and premium, for items and for cues.
		/// </summary>
		public const string BUY_ITEM_STANDARD = "buy_item_standard";
		public const string BUY_ITEM_PREMIUM = "buy_item_premium";
		public const string BUY_CUE_STANDARD = "buy_cue_standard";
		public const string BUY_CUE_PREMIUM = "buy_cue_premium";
		
		/// <summary>
		/// Keys for friends and opponents, followed by level, cue repair and avatar keys.
		/// </summary>
		public const string FRIEND_CHALLENGE = "friend_challenge";
		public const string FRIEND_BEAT = "friend_beat";
		public const string OPP_BEAT_HIGHER = "opp_beat_higher";
		
		public const string LEVEL_UP = "level_up";
		public const string CUE_REPAIR = "cue_repair";
		public const string AVATAR_CHANGE = "avatar_change";
	}
}
