using System;
using Drarorel.Collections;
using Drarorel.Serialization;
using Drarorel.Multiplayer.Bonus.Events;

namespace Drarorel.Multiplayer.Bonus.Events
{
    /// <summary>
    /// Action types for ClaimBonusEvent.
    /// </summary>
    public enum ClaimBonusAction
    {

        /// <summary>
        /// Allow user claim the bonus.
        /// </summary>
        AllowClaim = 0,

        /// <summary>
        /// Cancel the bonus claim.
        /// </summary>
        Cancel = 1,

        /// <summary>
        /// The bonus manager's name for AllowClaim.
        /// </summary>
        Grant = AllowClaim
    }
}
