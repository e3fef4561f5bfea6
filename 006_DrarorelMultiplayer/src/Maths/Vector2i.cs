using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Maths
{
//    Path    Datatype
//    x       Int32
//    y       Int32
    /// <summary>
    /// Integer 2D vector of the wire messages: ball positions, velocities and directions in physics
    /// units. A mutable class, so callers change X and Y in place.
    /// </summary>
    [Serializable]
    public class Vector2i : Serializable
    {
        private int x;
        private int y;

        //-----------------------------------------------------------------------------
        public Vector2i()
        {
        }

        //-----------------------------------------------------------------------------
        public Vector2i( int x, int y )
        {
            this.x = x;
            this.y = y;
        }

        //-----------------------------------------------------------------------------
        public int X
        {
            get
            { return this.x; }
            set
            { this.x = value; }
        }

        //-----------------------------------------------------------------------------
        public int Y
        {
            get
            { return this.y; }
            set
            { this.y = value; }
        }

        //-----------------------------------------------------------------------------
        public override void Deserialize( Parser parser )
        {
            this.x = parser.ReadInt32( "x" );
            this.y = parser.ReadInt32( "y" );
        }

        //-----------------------------------------------------------------------------
        public override void Serialize( Builder builder )
        {
            builder.Write("x", this.x);
            builder.Write("y", this.y);
        }
    }
}
