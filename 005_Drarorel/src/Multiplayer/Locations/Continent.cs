/*
 * Declares a serializable byte continent enum, with Unknown as 0 and seven continents numbered 1
 * to 7.
 */
using System;

namespace Drarorel.Multiplayer.Locations
{
    [Serializable]
    public enum Continent : byte
    {
        Unknown = 0,
        NorthAmerica = 1,
        SouthAmerica = 2,
        Antarctica = 3,
        Africa = 4,
        Europe = 5,
        Asia = 6,
        Australia = 7
    }

}
