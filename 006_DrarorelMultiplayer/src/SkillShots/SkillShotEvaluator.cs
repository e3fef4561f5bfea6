/*
 * Runs a fixed registry of skill-shot checks, keyed by short ID, for one shot and returns the IDs
 * that succeeded, through one instance created on first access. Carom and DrunkenCarom return an
 * empty collection without running any check. IDs 1 to 9 compete and only the highest successful
 * one is kept, placed first; successful IDs from 10 up are all added after it in the dictionary's
 * enumeration order. IsOpposite and IsNeighbour are the pocket-to-cushion tables that Bank and
 * Kiss use.
 */
using Drarorel.Multiplayer.Maths;
using Drarorel.Collections;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Matches;
using System.Collections.Generic;
using Drarorel.Multiplayer.Game;

namespace Drarorel.Multiplayer.SkillShots
{
    public class SkillShotEvaluator
    {
        /// <summary>
        /// Static, and set to a fresh registry by the private constructor, which runs through
        /// Instance.
        /// </summary>
        private static Dictionary<short, ISkillShot> evaluators;

        private static SkillShotEvaluator instance;
        public static SkillShotEvaluator Instance
        {
            get { return instance ?? (instance = new SkillShotEvaluator()); }
        }

        private SkillShotEvaluator()
        {
            evaluators = new Dictionary<short, ISkillShot>();
            //Add single ball, don't change ids - it can be a limitation (max) to calculate the score and strength data accurately
            evaluators.Add(1, new Ball1());
            evaluators.Add(2, new Swerve());
            evaluators.Add(3, new Combo());
            evaluators.Add(4, new Kiss());
            evaluators.Add(5, new MultiBall());
            evaluators.Add(6, new Kick());
            evaluators.Add(7, new Bank());
            evaluators.Add(8, new MultiBall3());
            evaluators.Add(9, new Lucky());
            evaluators.Add(10, new Ball2());
            evaluators.Add(11, new Ball3());
            evaluators.Add(12, new Ball4());
            evaluators.Add(13, new Ball5());
            evaluators.Add(14, new Ball6());
            evaluators.Add(15, new Ball7());
            evaluators.Add(16, new Ball8());
            // ID 17 is not registered, so it never appears in results.
            evaluators.Add(18, new FramePerfect());
        }

        //Evaluate all shots
        public Collection<short> Evaluate(Match match, MatchPlayer player, EventData[] collisions)
        {
            Collection<short> skillShots = new Collection<short>();
            if (match.GameType == GameType.Carom || match.GameType == GameType.DrunkenCarom) return skillShots; //Carom game has none skill shots
            // Example: if Ball1 (1), Kick (6) and Ball2 (10) all succeed, firstImpact ends at 6
            // and the result is 6 then 10, with Ball1 dropped. If only IDs from 10 up succeed,
            // nothing is inserted at the front.
            short firstImpact = -1; //First Impact is the biggest skill shot
            foreach (var evaluator in evaluators)
            {
                // Checks can change state: FramePerfect resets PocketedBallsInRow on success, so
                // any streak check run after it in this loop sees 0.
                if (evaluator.Value.EvaluateShot(match, player, collisions))
                {
                    if (evaluator.Key >= 1 && evaluator.Key <= 9)
                    {
                        if (evaluator.Key > firstImpact)
                            firstImpact = evaluator.Key;
                    }
                    else
                    {
                        skillShots.Add(evaluator.Key);
                    }
                }

            }

            if (firstImpact > -1)
            {
                skillShots.Insert(0, firstImpact);
            }

            return skillShots;
        }

        //Bank, ball hit cushion 1 in opposite pocket, without other balls
        //  1     2
        //6           3
        //5           4
        //  1     2
        public static bool IsOpposite(int pocketNum, int cushionNum)
        {
            // Switches on the cushion number and accepts listed pockets from 0 to 5: cushion 3
            // accepts pockets 1 to 4, cushion 6 accepts 0, 1, 4 and 5; any cushion number outside
            // 1 to 6 returns false.
            switch (cushionNum)
            {
                case 1://top 
                    if (pocketNum == 0 || pocketNum == 1 || pocketNum == 2)
                        return true;
                    break;
                case 2://top
                    if (pocketNum == 0 || pocketNum == 1 || pocketNum == 2)
                        return true;
                    break;
                case 3://right
                    if (pocketNum == 1 || pocketNum == 2 || pocketNum == 3 || pocketNum == 4)
                        return true;
                    break;
                case 4://right
                    if (pocketNum == 3 || pocketNum == 4 || pocketNum == 5)
                        return true;
                    break;
                case 5: //bottom
                    if (pocketNum == 3 || pocketNum == 4 || pocketNum == 5)
                        return true;
                    break;
                case 6: //left
                    if (pocketNum == 0 || pocketNum == 1 || pocketNum == 4 || pocketNum == 5)
                        return true;
                    break;
            }

            return false;

        }

        //KISS, for neighbour pocket in a table
        //  1     2
        //6           3
        //5           4
        //  1     2
        public static bool IsNeighbour(int pocketNum, int cushionNum)
        {
            // Each pocket p from 0 to 5 accepts cushions p+3 and p+4 wrapped into 1 to 6: pocket 0
            // gives 3 and 4, pocket 3 gives 6 and 1, pocket 4 gives 1 and 2. Pocket numbers
            // outside 0 to 5 return false. Unlike IsOpposite, this switches on the pocket rather
            // than the cushion.
            switch (pocketNum)
            {
                case 0://top left
                    if (cushionNum == 3 || cushionNum == 4)
                        return true;
                    break;
                case 1://top 
                    if (cushionNum == 4 || cushionNum == 5)
                        return true;
                    break;
                case 2://top right
                    if (cushionNum == 5 || cushionNum == 6)
                        return true;
                    break;
                case 3://bottom right
                    if (cushionNum == 6 || cushionNum == 1)
                        return true;
                    break;
                case 4: //bottom 
                    if (cushionNum == 1 || cushionNum == 2)
                        return true;
                    break;
                case 5: //bottom left
                    if (cushionNum == 2 || cushionNum == 3)
                        return true;
                    break;
            }

            return false;
        }
    }
}
