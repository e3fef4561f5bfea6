/*
 * Each frame, scrolls the texture on the first material of this object's LineRenderer by speed
 * times frame time on each axis, keeping each offset from growing past 1.
 */
using UnityEngine;

namespace Assets.Scripts.Game
{
	class UVShifter : MonoBehaviour
	{
		Vector2 offsets;
		public float speedX = 10;
		public float speedY = 0;
		Material mat;

		public void Awake () {
			this.offsets = new Vector2(0, 0);
			this.mat = GetComponent<LineRenderer>().materials[0] as Material;
		}
		
		public void Update () {
			this.offsets.x += Time.deltaTime * this.speedX;
			// Subtracting 1 rather than resetting to 0 keeps the leftover, e.g. 1.03 becomes 0.03.
			if (this.offsets.x > 1)
						this.offsets.x -= 1;
			
			this.offsets.y += Time.deltaTime * this.speedY;
			if (this.offsets.y > 1)
						this.offsets.y -= 1;
			
			this.mat.mainTextureOffset = this.offsets;
		}
	}
}
