/*
 * Produces candidate AI shots for a pool table by running a fixed set of shot calculators over the
 * balls, the cue and a list of aim points for the six pockets. Init must run first, because it
 * collects the pocket transforms and registers the normal, break and fallback calculators. Each
 * ComputePossibleShots call stores the balls and cue in fields and rebuilds pocketPositions, which
 * the private Get methods then pass to every calculator. Lower skill shifts all aim points by one
 * shared random offset. When no shot is found, the search retries with the pocket transforms'
 * positions and then with the fallback calculators.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIPlayer : IAIPlayer
{
    #region constants

    /// <summary>
    /// Largest aim offset, reached at aiSkill 0; the offset radius shrinks linearly to 0 at aiSkill
    /// 1.
    /// </summary>
    const float MAX_POCKET_RADIUS = 1.2f;

    #endregion

    #region fields

    /// <summary>
    /// Pocket transforms found by Init; the default pocket list and the source of aim points on the
    /// retry pass.
    /// </summary>
    List<Transform> allPockets;
    // Current table pockets center positions
    List<Vector3> pocketPositions;
    // Polymorphic list of the various shot calculators
    List<BaseAIShotCalculator> calculators;
    // Alternative shot calculators for hopeless situations
    List<BaseAIShotCalculator> alternatives;
    // Secial case for the breaking shot
    BaseAIShotCalculator breakCalculator;

    /// <summary>
    /// Set by each ComputePossibleShots call and read by the private Get methods, so those methods
    /// only see the arguments of the latest call.
    /// </summary>
    List<GameObject> balls;
    GameObject cue;

    #endregion

    /// <summary>
    /// Takes the first child of the object named Table that has a Pockets child and adds Pocket1 to
    /// Pocket6 from it; if no child has one, allPockets stays empty.
    /// </summary>
    public void Init()
    {
        allPockets = new List<Transform>();
		foreach (Transform child in GameObject.Find("Table").transform) {
			Transform pocketsRoot = child.FindChild("Pockets");
			if (pocketsRoot != null) {
				allPockets.Add(pocketsRoot.FindChild("Pocket1"));
				allPockets.Add(pocketsRoot.FindChild("Pocket2"));
				allPockets.Add(pocketsRoot.FindChild("Pocket3"));
				allPockets.Add(pocketsRoot.FindChild("Pocket4"));
				allPockets.Add(pocketsRoot.FindChild("Pocket5"));
				allPockets.Add(pocketsRoot.FindChild("Pocket6"));
				break;
			}
		}
        RegisterCalculators();
        RegisterSaveShotAlternatives();
    }

    #region helper methods

    // Adds all the predefined calulators to the calulator list
    private void RegisterCalculators()
    {
        // Results are concatenated in this order, so it is also the order of the returned shots.
        calculators = new List<BaseAIShotCalculator>();
        calculators.Add(new KickSaveAIShotCalculator());
        calculators.Add(new DirectSaveAIShotCalculator());
        calculators.Add(new DirectAIShotCalculator());
        calculators.Add(new BankAIShotCalculator());
        calculators.Add(new Kick2AIShotCalculator());
        calculators.Add(new ComboAIShotCalculator());
        // Kept out of the list because only the break phase uses it, and then it is the only
        // calculator asked.
        breakCalculator = new BreakAIShotCalculator();
    }

    // Adds all the predefined alternatives to the alternative list
    private void RegisterSaveShotAlternatives()
    {
        // Asked only when both the fixed and the transform-based aim points yield no shot.
        alternatives = new List<BaseAIShotCalculator>();
        alternatives.Add(new HopelessAIShotCalculator());
    }
    #endregion

    #region shot methods

    public List<AIShot> ComputePossibleShots(List<GameObject> balls, GameObject cue, float aiSkill, List<Transform> pockets = null, GamePhase phase = GamePhase.Default)
    {
        // A null list falls back to the pockets found by Init; only the retry pass reads it.
        if (pockets == null) pockets = allPockets;

		this.balls = balls;
		this.cue = cue;

        // Create a radius to modify how the AI aims
        Vector2 circleRadius = UnityEngine.Random.insideUnitCircle * (MAX_POCKET_RADIUS * (1f - aiSkill));

		pocketPositions = new List<Vector3>();
		// First pass uses six fixed aim coordinates at one shared height, each shifted by the same
		// offset.
		pocketPositions.Add(new Vector3(17.2f + circleRadius.x, 10.24f, 6.5f + circleRadius.y));
		pocketPositions.Add(new Vector3(17.2f + circleRadius.x, 10.24f, 13.5f + circleRadius.y));
        pocketPositions.Add(new Vector3(10f + circleRadius.x, 10.24f, 6.2f + circleRadius.y));		
		pocketPositions.Add(new Vector3(10f + circleRadius.x, 10.24f, 13.8f + circleRadius.y));
		pocketPositions.Add(new Vector3(2.8f + circleRadius.x, 10.24f, 6.5f + circleRadius.y));
		pocketPositions.Add(new Vector3(2.8f + circleRadius.x, 10.24f, 13.5f + circleRadius.y));
		var tempShots = new List<AIShot>();

        // The break phase has no retry or fallback, so it can return an empty list.
        if (phase == GamePhase.Break)
        {
			tempShots = GetBreakShot();
        }
        else
        {
			tempShots = GetPossibleShots();
			if (tempShots.Count == 0) {
				// Retry pass: aim points come from the pocket transforms, with height set level
				// with the first ball, so balls must hold at least one item here.
				pocketPositions = new List<Vector3>();
				for (int i = 0; i < pockets.Count; ++i) {
					Vector3 pocketPosition = pockets [i].transform.position;
					pocketPosition.y = balls [0].transform.position.y;
					pocketPosition.x += circleRadius.x;
					pocketPosition.z += circleRadius.y;
					pocketPositions.Add (pocketPosition);
				}
				tempShots = GetPossibleShots ();
			}
            
            if (tempShots.Count == 0)
            {
				// Alternatives receive whatever pocketPositions the last pass left, which at this
				// point is the transform-based list.
				tempShots = GetShotAlternatives();
            }
        }


		return tempShots;
    }

	/// <summary>
	/// Concatenates every registered calculator's shots; an empty result is what triggers the
	/// caller's retry and fallback.
	/// </summary>
	private List<AIShot> GetPossibleShots ()
	{
		List<AIShot> shots = new List<AIShot> ();

		for (int i = 0; i < calculators.Count; i++) {
			List<AIShot> tempShots = new List<AIShot> ();
			tempShots = calculators [i].ComputeShot (balls, pocketPositions, cue);
			for (int j = 0; j < tempShots.Count; j++) {
				shots.Add (tempShots [j]);
			}	
		}
		return shots;
	}

	/// <summary>
	/// Copies the break calculator's shots into a new list.
	/// </summary>
	private List<AIShot> GetBreakShot ()
	{
		List<AIShot> shots = new List<AIShot> ();

		List<AIShot> tempShots = new List<AIShot> ();
		tempShots = breakCalculator.ComputeShot (balls, pocketPositions, cue);
		for (int j = 0; j < tempShots.Count; j++) {
			shots.Add (tempShots [j]);
		}

		return shots;
	}

	/// <summary>
	/// Concatenates the shots of every fallback calculator in registration order.
	/// </summary>
	private List<AIShot> GetShotAlternatives ()
	{
		List<AIShot> shots = new List<AIShot> ();

		for (int i = 0; i < alternatives.Count; i++) {
			List<AIShot> tempShots = new List<AIShot> ();
			tempShots = alternatives [i].ComputeShot (balls, pocketPositions, cue);
			for (int j = 0; j < tempShots.Count; j++) {
				shots.Add (tempShots [j]);
			}
		}
		return shots;
	}
	#endregion
}
