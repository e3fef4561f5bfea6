/*
 * Declares a byte-backed bonus perform status whose only member is None (0).
 */
using Drarorel;
using Drarorel.Net;
using Drarorel.Serialization;
using Drarorel.Collections;

namespace Drarorel.Multiplayer.Bonus.Results
{
    public enum BonusPerformStatus : byte
    {
        None = 0
    }

}
