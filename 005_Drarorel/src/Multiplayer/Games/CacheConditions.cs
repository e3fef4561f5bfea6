/*
 * Defines byte-backed game error codes, grouped into numbered ranges by region. Also defines the
 * serializable byte GameType: None, Ghost or Multiplayer.
 */
using System;

namespace Drarorel.Multiplayer.Games
{
    /// <summary>
    /// <para>Base error object.</para>
    /// </summary>
	public enum GameErrorType : byte
    {
        None = 0,

        #region #Common errors [1-5]#

        Error = 1,

        Activity = 2,

        Trophy = 3,

        TrophyAlreadyExists = 4,

        User = 5,

        #endregion

        #region #Extended game errors [6-70]#

        Level = 6,

        #region #League [7-18]#

        League = 7,

        LeagueRegisterCoinsLack = 8,

        LeagueAlreadyRegistered = 9,

        LeagueClosed = 10,

        TableByModifyTimeExpired = 11,

        /// <summary>
        /// Parameters is 18, at the top of the League range 7 to 18, so values 12 to 17 have no
        /// member.
        /// </summary>
        Parameters = 18,

        #endregion

        #region #Match [19-27]#

        Match = 19,

        MatchOutOfRoundForUser = 20,

        MatchOutOfRoundForOppUser = 21,

        TooMuchCoinsForBonus = 22,

        BonusNotSupported = 23,

        BonusCountOutOfRange = 24,

        MatchUserOutOfBet = 25,

        MatchUserPerformBet = 26,

        MatchAlreadyEnded = 27,

        #endregion

        #region #UserPoints/Actions [30-34]#

        /// <summary>
        /// The Action range starts at 30, so 28 and 29 have no member.
        /// </summary>
        Action = 30,

        TokenAlreadyExists = 31,

        CoinsIsOutOfRequest = 32,

        WinningsIsOutOfRequest = 33,

        CashIsOutOfRequest = 34,

        #endregion

        #region #UserProducts [50-55]#

        Product = 50,

        ProductNotFound = 51,

        BuyNotSupported = 52,

        BuyInvalidUserRank = 53,

        BuyDealNotAllowed = 54,

        ProductAlreadyExists = 55,

        #endregion

        #region #Avatars [60-62]#

        Avatar = 60,

        AvatarUserProductDoesNotExists = 61,

        AvatarNotSupportedPreset = 62,

        #endregion

        /// <summary>
        /// PageSizeOutOfRange at 70 closes the extended range 6 to 70; values 63 to 69 have no
        /// member.
        /// </summary>
        PageSizeOutOfRange = 70,

        #endregion

        #region #Gift Errors [100-127]#

        /// <summary>
        /// The gift range 100 to 127 uses only 100 and 120 to 127.
        /// </summary>
        TransNotFound = 100,

        TokenMatchingNotFound = 120,

        TokenMismatch = 121,

        TokenAlreadyUsed = 122,

        TokenInvalid = 123,

        TokenSelfUseNotAllowed = 124,

        GiftNotExists = 125,

        GiftExpired = 126,

        GiftAlreadyPerformed = 127,

        #endregion

        /// <summary>
        /// NotAllowed (150) and CurrencyNotSupported (151) sit outside every region, and the byte
        /// base caps any new code at 255.
        /// </summary>
        NotAllowed = 150,

        CurrencyNotSupported = 151
    }

    [Serializable]
    public enum GameType : byte
    {
        None = 0,

        Ghost = 1,

        Multiplayer = 2
    }

}
