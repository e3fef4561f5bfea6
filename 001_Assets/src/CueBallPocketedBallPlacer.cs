/*
 * Puts the cue ball back on the table after it is pocketed. It starts from a fixed local spot and
 * searches for a nearby position that no other ball crowds. The highlight object is created hidden
 * in the constructor. The cue reference and the overlap test come from the base placer.
 */
using UnityEngine;
using Assets.Scripts.Pool.Events.Match;
using System.Collections.Generic;
using Pool = Assets.Scripts.Pool;

public class CueBallPocketedBallPlacer : ABallPlacer, IBallPlacer {

	public CueBallPocketedBallPlacer(List<GameObject> balls) : base(balls) {
		highlight = Object.Instantiate(Resources.Load("Prefabs/BallPlacing/HighlightCuePocketedBallPlacer")) as GameObject;
		highlight.SetActive (false);
	}

	public override void SetCueBallInitialPosition() {
		// Fixed restart spot in local space; X and Z are table coordinates and Y is the base
		// placer's resting height.
		cue.transform.localPosition = new Vector3(0.38f, startingYPos, 0.025f);

		Vector2 v = Vector2.zero;
		// The check returns true when the spot is blocked, so the search runs only if the start
		// spot is crowded.
		if (CheckSetCueInitialPosition(v)) {
			// choose left/right
			for (int i = 0; i < 10; i++) {
				v = Vector2.zero;
				// Offsets are always measured from the start spot, because a blocked check leaves
				// the cue where it is. For example, i = 3 tries 0.6 to the left. The search covers
				// left, right, down and up in that order, 40 tries in all, and leaves the cue on
				// the blocked start spot if every try fails.
				v.x = -0.2f * i;
				if (!CheckSetCueInitialPosition(v))
					return;
			}
			for (int i = 0; i < 10; i++) {
				v = Vector2.zero;
				v.x = 0.2f * i;
				if (!CheckSetCueInitialPosition(v))
					return;
			}
			// choose up/down
			for (int i = 0; i < 10; i++) {
				v = Vector2.zero;
				v.y = -0.2f * i;
				if (!CheckSetCueInitialPosition(v))
					return;
			}
			for (int i = 0; i < 10; i++) {
				v = Vector2.zero;
				v.y = 0.2f * i;
				if (!CheckSetCueInitialPosition(v))
					return;
			}
		}
	}

	/// <summary>
	/// Returns true when blocked. Otherwise it moves the cue by the offset, with offset.y applied
	/// to world Z. It then restores the local Y and announces a finished placement with the new
	/// local position.
	/// </summary>
	private bool CheckSetCueInitialPosition(Vector2 offset) {
		bool isCloseToAnother = CheckisCueCloseToAnotherBall (new Vector2 (cue.transform.position.x + offset.x, cue.transform.position.z + offset.y));
		if (!isCloseToAnother) {
			cue.transform.position = new Vector3 (cue.transform.position.x + offset.x, startingYPos, cue.transform.position.z + offset.y);
			cue.transform.localPosition = new Vector3(cue.transform.localPosition.x, startingYPos, cue.transform.localPosition.z);
			Pool.Pool.Observer.FireEvent<CueBallPlacingEvent>(new CueBallPlacingEvent(CueBallPlacingStatus.Finished, cue.transform.localPosition ));
		}
		return isCloseToAnother;
	}
}
