using System;






namespace Drarorel.Multiplayer.Simulation

{
	/// <summary>
	/// Byte-backed; None is 0, so a default value means no type.
	/// </summary>
	[Serializable]

	public enum BallTypes : byte

	{

		None,

		Cue,

		Solid,

		Stripe,

		Black,

		/// <summary>
		/// Every object ball, as a query of the AI.
		/// </summary>
		Active,

		Fake,

		Unknown = None,

		White = Cue,

		Red = Solid,

		Brown = Stripe,

		BT_BALL_EIGHT = Black

	}

}
