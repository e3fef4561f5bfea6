/*
 * Reads a minigame's slot rewards from its configuration and picks the minigame with the lowest
 * star entry cost.
 */
using System.Linq;
using Assets.Scripts.Pool.Defs;
using Drarorel.Collections;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Content;

namespace Assets.Scripts.Utils
{
    public static class MinigameExt
    {
        public static Collection<Money> Slots(this Minigame minigame)
        {
            return minigame.Configuration.GetCollection<Money>("slots", true);
        }

        public static Minigame GetCheapestMinigame(this MinigamesDef minigamesDef)
        {
            var minigames = minigamesDef.AllMinigames();
            // Returns null when there are no minigames. OrderBy is stable, so on ties the earliest
            // cheapest minigame is returned.
            return minigames.Count > 0
                ? minigames.OrderBy(minigame => minigame.EntryStars).First()
                : null;
        }
    }
}
