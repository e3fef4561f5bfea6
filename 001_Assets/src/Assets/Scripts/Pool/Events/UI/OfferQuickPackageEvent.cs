/*
 * Event carrying the Money amount the player lacks, for offering a quick package.
 */
using Drarorel.Multiplayer;

namespace Assets.Scripts.Pool.Events.UI
{
    internal class OfferQuickPackageEvent : AbstractEvent
    {
        public Money MissingMoney;

        public OfferQuickPackageEvent(Money missingMoney)
        {
            MissingMoney = missingMoney;
        }
    }
}
