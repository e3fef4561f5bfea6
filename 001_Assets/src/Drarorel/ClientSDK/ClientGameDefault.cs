/*
 * Closes the generic ClientGame over CustomTable, GameProduct and GameTrophy so callers need no
 * type arguments.
 */
using Drarorel.Collections;
using Drarorel.Data;
using Drarorel.Multiplayer.Games;

namespace Drarorel.ClientSDK
{
    public class ClientGameDefault : ClientGame<CustomTable, GameProduct, GameTrophy>
    {
        #region Constructors

        public ClientGameDefault()
            : base()
        {
        }

        #endregion

    }
}
