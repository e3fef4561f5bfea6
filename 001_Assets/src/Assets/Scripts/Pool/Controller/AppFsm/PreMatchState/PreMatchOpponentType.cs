/*
 * Chooses between inviting a friend and a random opponent; Friends is zero, so it is the default.
 */
using System;

namespace Assets.Scripts.Pool.Controller.AppFsm.PreMatchState
{
	public enum PreMatchOpponentType
	{
		Friends,
		Random
	}
}
