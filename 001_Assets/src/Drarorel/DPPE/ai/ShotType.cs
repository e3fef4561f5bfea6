/*
 * Byte-backed shot kinds with fixed values: the Faul entries take 0 to 3, None is 4, and the other
 * kinds run from 5 to 17.
 */
namespace Drarorel.DPPE.ai
{
	public enum ShotType : byte
	{
        FaulCue = 0,
	    FaulCushion = 1,
	    FaulWrongBall = 2,
	    FaulOutOfTime = 3,

        None = 4,

		DirectBall = 5,
		Bank = 6,
		Kick = 7,
        Combo = 8,
		Kiss = 9,
		Swerve = 10,
        MultiBall = 11,
        MultiBall3 = 12,
        Break = 13,
		DirectSimple = 14,
		KickSimple = 15,
	    BreakBallCluster = 16,
	    FailToPocketLastBall = 17
	}

}
