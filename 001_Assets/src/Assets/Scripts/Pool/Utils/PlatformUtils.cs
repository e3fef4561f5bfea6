using UnityEngine;

namespace Assets.Scripts.Pool.Utils
{
	/// <summary>
	/// Platform checks for input handling: touch on phones, mouse elsewhere.
	/// </summary>
	public static class PlatformUtils
	{
		public static bool IsMobile()
		{
			return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
		}
	}
}
