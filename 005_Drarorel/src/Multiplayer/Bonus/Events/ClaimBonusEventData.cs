/*
 * Holds a bonus action key, a grant delay, a ClaimBonusAction value and a property table, all
 * exposed read-only, and moves them through the Builder/Parser contract inherited from
 * Serializable. Serialize writes four named fields and Deserialize reads the same four names back,
 * so both lists must change together. The empty constructor lets a reader create an instance
 * before Deserialize fills it.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Principal;
using Drarorel.Collections;

namespace Drarorel.Multiplayer.Bonus.Events
{
    public class ClaimBonusEventData : Serializable, IEventData
    {
        private string bonusActionKey;
        private TimeSpan grantAfter;
        private ClaimBonusAction action;
        private CustomTable actionProperties;

        public ClaimBonusEventData()
        {
        }

        /// <summary>
        /// Stores the arguments without checking them, so a null key or table is kept as given.
        /// </summary>
        public ClaimBonusEventData(string bonusActionKey, TimeSpan grantAfter, ClaimBonusAction action, CustomTable actionProperties)
        {
            this.bonusActionKey = bonusActionKey;
            this.grantAfter = grantAfter;
            this.action = action;
            this.actionProperties = actionProperties;
        }

        public string BonusActionKey { get { return bonusActionKey; } }
        public TimeSpan GrantAfter { get { return grantAfter; } }
        public ClaimBonusAction Action { get { return action; } }
        public CustomTable ActionProperties { get { return actionProperties; } }

        public override void Serialize(Builder builder)
        {
            builder.Write("bonusActionKey", bonusActionKey);
            builder.Write("grantAfter", grantAfter);
            builder.Write("action", action);
            builder.Write("actionProperties", actionProperties);
        }

        public override void Deserialize(Parser parser)
        {
            bonusActionKey = parser.ReadString("bonusActionKey", false);
            grantAfter = parser.ReadTimeSpan("grantAfter");
            // The enum is read by passing its Type and casting the result back. The typeof
            // argument and the cast must name the same enum.
            action = (ClaimBonusAction)parser.ReadEnum(typeof(ClaimBonusAction), "action");
            actionProperties = parser.ReadTable("actionProperties", null);
        }
    }
}
