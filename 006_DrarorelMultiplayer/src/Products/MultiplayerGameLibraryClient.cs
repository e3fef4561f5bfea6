using Drarorel.Multiplayer.Matches;

namespace Drarorel.Multiplayer.Products
{
    /// <summary>
    /// Deal kinds are compared as these exact lowercase strings, so changing a value breaks
    /// matching against existing data.
    /// </summary>
    public static class GameProductDealKey
    {
        public const string BUY = "buy";

        public const string SELL = "sell";

        public const string RECHARGE = "recharge";
    }
}
namespace Drarorel.Multiplayer.SkillShots
{
    /// <summary> Средство оценки выполнения игроком удара, как правил скилл игры </summary>
    public interface ISkillShot
    {
        /// <summary>
        /// Returns whether the player's shot met the skill-shot rule, judged from the collision
        /// events of that shot.
        /// </summary>
        bool EvaluateShot(Match match, MatchPlayer player, Drarorel.Multiplayer.Simulation.EventData[] collisions);
    }
}
