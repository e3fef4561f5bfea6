/*
 * Declares an AI player: Init takes a DPPEScene, an accuracy, a difficulty and optional shot
 * priorities. Shots and a cue-ball position are then queried from ball and cue ints, with pockets
 * null and GamePhase.Default when omitted.
 */
using System.Collections.Generic;

using Drarorel.DPPE.scene;
using Drarorel.Multiplayer.Maths;

namespace Drarorel.DPPE.ai
{
    public interface IAIPlayer
    {
        void Init(DPPEScene s, float accuracy, float difficulty, IList<int> shotPriorietes = null, bool hasCharacter = true);

        void Destroy();

        List<AIShot> GetFilteredShots(List<int> balls, int cue, List<AIPocket> pockets = null, GamePhase phase = GamePhase.Default);

        Vector2i GetDecentCueBallPosition(List<int> balls, int cue, List<AIPocket> pockets = null, GamePhase phase = GamePhase.Default);
    }

    /// <summary>
    /// Values are explicit and not contiguous, so an int cast to this enum must match one of these
    /// numbers.
    /// </summary>
    public enum CushionPosition
    {
        Right = 7,
        Bottom = 10,
        Left = 16,
        Top = 1
    }
}
