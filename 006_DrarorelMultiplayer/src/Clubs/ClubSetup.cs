using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Clubs
{
    /// <summary>
    /// The user's club setup, carried under the "club" key of the game user. The client reads
    /// none of its values, so it holds none: an empty object on the wire.
    /// </summary>
    [Serializable]
    public class ClubSetup : Serializable
    {
        public ClubSetup()
        {
        }

        public override void Serialize( Builder builder )
        {
        }

        public override void Deserialize( Parser parser )
        {
        }
    }
}
