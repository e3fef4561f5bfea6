/*
 * Holds two floats as a serializable message value, written and read under the keys x and y that
 * the table above lists. Unlike the message Quaternion, both components have public setters, so
 * any holder of a shared instance can change it in place.
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Maths
{
//    Path    Datatype
//    x       Single
//    y       Single
    /// <summary>
    /// Float 2D vector of the wire messages (aim direction and spin).
    /// </summary>
    [Serializable]
    public class Vector2 : Serializable
    {
        private float x;
        private float y;

        //-----------------------------------------------------------------------------
        public Vector2()
        {
        }

        //-----------------------------------------------------------------------------
        public Vector2( float x, float y )
        {
            // Stored as given, with no scaling or normalization, even when the vector is a
            // direction.
            this.x = x;
            this.y = y;
        }

        //-----------------------------------------------------------------------------
        public float X
        {
            get
            { return this.x; }
            set
            { this.x = value; }
        }

        //-----------------------------------------------------------------------------
        public float Y
        {
            get
            { return this.y; }
            set
            { this.y = value; }
        }

        //-----------------------------------------------------------------------------
        public override void Deserialize( Parser parser )
        {
            // Reads the same keys Serialize writes; renaming either side breaks the round trip.
            this.x = parser.ReadSingle( "x" );
            this.y = parser.ReadSingle( "y" );
        }

        //-----------------------------------------------------------------------------
        public override void Serialize( Builder builder )
        {
            builder.Write("x", this.x);
            builder.Write("y", this.y);
        }
    }
}
