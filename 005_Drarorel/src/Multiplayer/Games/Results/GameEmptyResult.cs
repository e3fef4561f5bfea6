/*
 * Declares a game result type with no payload of its own, using GameErrorType for its errors.
 */
using System;

using Drarorel;
using Drarorel.Principal;
using Drarorel.Serialization;

using Drarorel.Multiplayer;
using Drarorel.Results;

namespace Drarorel.Multiplayer.Games.Results
{
    [Serializable]
    public class GameEmptyResult : Result<GameEmptyResult, GameErrorType>
    {
        public GameEmptyResult()
        {
        }
    }
}
