/*
 * Declares the serializable byte period types: None, Daily, Weekly, Monthly, Overall, numbered 0
 * to 4.
 */
using System;

namespace Drarorel.Multiplayer.Games
{
    /// <summary>
    /// Period types.
    /// </summary>
    [Serializable]
	public enum PeriodType : byte
    {
        None = 0,
        Daily = 1,
        Weekly = 2,
        Monthly = 3,
        Overall = 4
    }

}
