using System;



namespace Drarorel.Multiplayer.Simulation

{

	#region Enumeration



	/// <summary>
	/// Byte-backed; Live is 0 and Pocketed is 1.
	/// </summary>
	[Serializable]

	public enum BallState : byte

	{

		/// <summary>

		///  زنده

		/// </summary>

		Live,

		/// <summary>

		/// داخل گوشه

		/// </summary>

		Pocketed,

		Normal = Live,

		OnTable = Live,

		Potted = Pocketed,

	}



	/// <summary>

	/// نوع رخداد برخورد توپ-روی زمین

	/// </summary>

	[Serializable]

	public enum ShotEventType : byte

	{

		/// <summary>

		/// برخورد توپ به گوشه کیسه

		/// </summary>

		PocketCollision,

		/// <summary>

		/// رخداد برخورد توپ با توپ دیگر

		/// </summary>

		BallCollision,

		/// <summary>

		/// برخورد توپ به دنباره تخته بیلیارد

		/// </summary>

		CushionCollision,

		BallPocketed = PocketCollision,

		Pocketed = PocketCollision,

		PocketCollisionOccured = PocketCollision,

		BALL_POCKETED = PocketCollision,

		POCKET = PocketCollision,

		BallHit = BallCollision,

		BallCollisionOccured = BallCollision,

		COLLISION = BallCollision,

		BallCushionHit = CushionCollision,

		CussionCollisionOccured = CushionCollision,

		LIMITCOL = CushionCollision,

	}



	#endregion



}
