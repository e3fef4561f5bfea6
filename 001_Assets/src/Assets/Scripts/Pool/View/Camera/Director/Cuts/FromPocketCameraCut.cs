/*
 * Cut that looks from behind the given pocket itself: 12 units beyond it away from table centre
 * and 7 up, aiming 1 unit above the ball smoothed over 1 s.
 */
using UnityEngine;

namespace Assets.Scripts.Pool.View.Camera.Director.Cuts
{
	internal class FromPocketCameraCut : DynamicCameraCut
	{
		float POCKET_HOR_OFFSET = 12.0f;
		float POCKET_VERT_OFFSET = 7.0f;

		public FromPocketCameraCut(int attractiveness, float time, float duration, float fadeInDuration, int pocketId, int targetBallId) : base(attractiveness, time, duration, fadeInDuration, Vector3.zero, targetBallId, new Vector3(0.0f, 1.0f, 0.0f), 1.0f)
		{
			var pocketPosition = BallUtil.GetPocketByNum(pocketId).transform.position;
			var towardCentre = (Pool.UI.Table.TableCenter - pocketPosition).normalized;
			this.cameraTargetPosition = pocketPosition - towardCentre * POCKET_HOR_OFFSET + Vector3.up * POCKET_VERT_OFFSET;
		}
	}
}
