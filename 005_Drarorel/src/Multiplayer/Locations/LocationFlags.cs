using System;

namespace Drarorel.Multiplayer.Locations
{
    /// <summary>
    /// Location flags mask.
    /// </summary>
    [Flags]
    [Serializable]
    public enum LocationFlags : byte
    {
        /// <summary>
        /// These are flags, so RegionToName can be combined with values added later.
        /// </summary>
        None = 0,

        /// <summary>
        /// Returns the target location with main location name.
        /// </summary>
        RegionToName = 1
    }

}
