/*
 * Runs every registered shot strategy over the same shot and gathers the results. Init must be
 * called before EvaluateShot, because the strategy list is only created there.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShotEvaluator : IShotEvaluator
    {

    private List<BaseEvaluatorStrategy> strategies;

    public ShotEvaluator()
        {
        }

    public void Init()
        {
        RegisterStrategies();
        }

    private void RegisterStrategies()
        {
        // Registration order is result order: foul checks come first, then trick checks, then the
        // plain ball count.
        strategies = new List<BaseEvaluatorStrategy>();

        strategies.Add(new FaulCueBallPocketedEvaluatorStrategy());
        strategies.Add(new FaulWrongBallEvaluatorStrategy());
        strategies.Add(new FaulNoCushionEvaluatorStrategy());
        strategies.Add(new Multiball3EvaluatorStrategy());
        strategies.Add(new BankEvaluatorStrategy());
        strategies.Add(new KickEvaluatorStrategy());
        strategies.Add(new MultiballEvaluatorStrategy());
        strategies.Add(new KissEvaluatorStrategy());
        strategies.Add(new Kiss2EvaluatorStrategy());
        strategies.Add(new ComboEvaluatorStrategy());
        strategies.Add(new DoubleComboEvaluatorStrategy());
        strategies.Add(new SwerveEvaluatorStrategy());
        strategies.Add(new NoTrickEvaluatorStrategy());


        }

    public List<ShotType> EvaluateShot(List<ShotEvaluatorCollisionData> collisions, List<ShotEvaluatorPocketData> pocketedBalls, ShotEvaluatorShotData shotData)
        {

        List<ShotType> shots = new List<ShotType>();
        ShotType tempType = ShotType.None;

        for (int i = 0; i < strategies.Count; i++)
            {
            tempType = strategies[i].EvaluateShot(collisions, pocketedBalls, shotData);
            // None results are dropped; the list can hold the same type twice, because both kiss
            // strategies return ShotType.Kiss.
            if (tempType != ShotType.None)
                shots.Add(tempType);
            }
        // A shot that matches nothing returns a one-item list holding None, never an empty list.
        if (shots.Count == 0)
            shots.Add(ShotType.None);

        return shots;
        }
    }
