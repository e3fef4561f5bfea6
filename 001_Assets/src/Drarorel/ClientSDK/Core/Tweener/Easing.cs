namespace Drarorel.ClientSDK.Core.Tweener
{
	/// <summary>
	/// Easing direction.
	/// </summary>
	public enum Easing
	{
		/// <summary>
		/// Linear is zero and the default. The exponential variants are declared last.
		/// </summary>
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		/// <summary>
		/// Extremely perfomant exponential easing.
		/// </summary>
		EaseOutExpSq,
		/// <summary>
		/// Extremely perfomant exponential easing.
		/// </summary>
		EaseOutExpQd
	}
}
