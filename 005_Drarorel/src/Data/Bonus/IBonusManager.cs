/*
 * Declares a context that records bonus claims, each passed in as a ClaimBonusEventData.
 */
using Drarorel.Context;
using Drarorel.Multiplayer.Bonus.Events;

namespace Drarorel.Data.Bonus
{
    /// <summary>
    /// <para>Interface for BonusManager.</para>
    /// </summary>
    public interface IBonusManager : IContext
    {
        void RegisterClaim(ClaimBonusEventData eventData);
    }

}
