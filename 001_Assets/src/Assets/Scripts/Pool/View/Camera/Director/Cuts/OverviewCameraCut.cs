/*
 * Wide view from the pocket opposite the given one ((pocketId + 3) % 6), placed far back, 28 units
 * out and 18 up, aiming 2 units above the ball smoothed over 2 s.
 */
using UnityEngine;

namespace Assets.Scripts.Pool.View.Camera.Director.Cuts
{
	internal class OverviewCameraCut : DynamicCameraCut
	{
		float POCKET_HOR_OFFSET = 28.0f;
		float POCKET_VERT_OFFSET = 18.0f;

		public OverviewCameraCut(int attractiveness, float time, float duration, float fadeInDuration, int pocketId, int targetBallId) : base(attractiveness, time, duration, fadeInDuration, Vector3.zero, targetBallId, new Vector3(0.0f, 2.0f, 0.0f), 2.0f)
		{
			var pocketPosition = BallUtil.GetPocketByNum((pocketId + 3) % 6).transform.position;
			var towardCentre = (Pool.UI.Table.TableCenter - pocketPosition).normalized;
			this.cameraTargetPosition = pocketPosition - towardCentre * POCKET_HOR_OFFSET + Vector3.up * POCKET_VERT_OFFSET;
		}
	}
}
