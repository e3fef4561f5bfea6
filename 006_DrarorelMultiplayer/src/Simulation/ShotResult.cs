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
	/// Byte-backed with implicit values, so None is 0 and members keep their declared order.
	/// </summary>
	[Serializable]

	public enum ShotResultState : byte

	{

		/// <summary>

		/// نامشخص

		/// </summary>

		None,

		/// <summary>

		/// برخورد/گوشه زدن درست(توپ نمادین)

		/// </summary>

		Correct,

		/// <summary>

		/// برخورد/گوشه زدن درست(بعد ازان در حال باخت قرار گرفته)

		/// </summary>

		CorrectTerminateTurn,

		/// <summary>

		/// خطا

		/// </summary>

		Foul,

		/// <summary>

		/// پیروزی

		/// </summary>

		Won,

		/// <summary>

		/// باخت

		/// </summary>

		Lost,

	}



	/// <summary>
	/// Correct results take 0 to 3; fouls start at 30, so F_HitNothing is 31 and
	/// F_ObjectBallDidntHitCushion is 40. Inserting a member shifts the values after it.
	/// </summary>
	[Serializable]

	public enum ShotResultStatus : byte

	{

		/// <summary>

		/// نامشخص

		/// </summary>

		None,

		/// <summary>

		/// گوشه زدن درست توپ نمادین

		/// </summary>

		C_PocketBall,

		/// <summary>

		/// عدم گوشه زدن درست توپ نمادین

		/// </summary>

		C_PocketNothing,

		/// <summary>

		/// گوشه زدن درست گوی سیاه پایان بازی

		/// </summary>

		C_PocketBlackBall,

		/// <summary>

		/// خطای تمام وقت

		/// </summary>

		F_TimeOut = 30,

		/// <summary>

		/// خطا در هیچ نزدن

		/// </summary>

		F_HitNothing,

		/// <summary>

		/// خطا در برخورد با گوی سیاه(گوی غیر نمادین)

		/// </summary>

		F_HitBlackBall,

		/// <summary>

		/// خطا در برخورد با گوی طرف مقابل

		/// </summary>

		F_HitOppBall,

		/// <summary>

		/// خطا در گوشه زدن توپ سفید

		/// </summary>

		F_PocketCueBall,

		/// <summary>

		/// خطا در گوشه زدن توپ سیاه غیر نمادین

		/// </summary>

		F_PocketBlackBall,

		/// <summary>

		/// خطا در گوشه زدن توپ سیاه و زدن توپی دیگر

		/// </summary>

		F_PocketBlackBallWithHitAnotherBall,

		/// <summary>

		/// خطا در گوشه زدن توپ سیاه و گوشه زدن توپی دیگر

		/// </summary>

		F_PocketBlackBallWithPocketAnotherBall,

		/// <summary>

		/// خطا در زدن توپ طرف مقابل/گوشه زدن توپ طرف مقابل

		/// </summary>

		F_PocketOppBall,

		/// <summary>

		/// خطا در نزدن کوشن بعد از برخورد توپ در مقابل

		/// </summary>

		F_ObjectBallDidntHitCushion,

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
