/*
 * Cut that looks from behind the pocket opposite the given one, chosen as (pocketId + 3) % 6 so
 * pocket 1 maps to 4. The camera goes 15 units beyond that pocket away from table centre and 8 up,
 * aiming 2 units above the ball smoothed over 1 s.
 */
using UnityEngine;


namespace Assets.Scripts.Pool.View.Camera.Director.Cuts
{
	internal class FromOppositePocketCameraCut : DynamicCameraCut
	{
		float POCKET_HOR_OFFSET = 15.0f;
		float POCKET_VERT_OFFSET = 8.0f;

		public FromOppositePocketCameraCut(int attractiveness, float time, float duration, float fadeInDuration, int pocketId, int targetBallId) : base(attractiveness, time, duration, fadeInDuration, Vector3.zero, targetBallId, new Vector3(0.0f, 2.0f, 0.0f), 1.0f)
		{
			var pocketPosition = BallUtil.GetPocketByNum((pocketId + 3) % 6).transform.position;
			var towardCentre = (Pool.UI.Table.TableCenter - pocketPosition).normalized;
			this.cameraTargetPosition = pocketPosition - towardCentre * POCKET_HOR_OFFSET + Vector3.up * POCKET_VERT_OFFSET;
		}
	}
}
