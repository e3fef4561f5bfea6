/*
 * Carries four float components as a serializable message value with no arithmetic of its own. The
 * four-argument constructor sets them once; after that only Deserialize changes them, since the
 * properties have no setters. Serialize and Deserialize use the same key for each component, the
 * layout listed in the path table above the class, so a value written by one comes back unchanged
 * through the other.
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Maths
{
//    Path    Datatype
//    x       Single
//    y       Single
//    z       Single
//    w       Single
    /// <summary>
    /// Rotation of the wire messages, with the components as the physics gives them. The
    /// parameterless constructor gives all zeros.
    /// </summary>
    [Serializable]
    public class Quaternion : Serializable
    {
        private float x;
        private float y;
        private float z;
        private float w;

        //-----------------------------------------------------------------------------
        public Quaternion()
        {
        }

        //-----------------------------------------------------------------------------
        public Quaternion( float x, float y, float z, float w )
        {
            // Taken as given, with no normalization, so a non-unit quaternion stays non-unit on
            // the wire.
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        //-----------------------------------------------------------------------------
        public float X
        {
            get
            { return this.x; }
        }

        //-----------------------------------------------------------------------------
        public float Y
        {
            get
            { return this.y; }
        }

        //-----------------------------------------------------------------------------
        public float Z
        {
            get
            { return this.z; }
        }

        //-----------------------------------------------------------------------------
        public float W
        {
            get
            { return this.w; }
        }

        //-----------------------------------------------------------------------------
        public override void Deserialize( Parser parser )
        {
            // Each component is read by its own key, so this side and Serialize must keep the same
            // names x, y, z and w.
            this.x = parser.ReadSingle( "x" );
            this.y = parser.ReadSingle( "y" );
            this.z = parser.ReadSingle( "z" );
            this.w = parser.ReadSingle( "w" );
        }

        //-----------------------------------------------------------------------------
        public override void Serialize( Builder builder )
        {
            builder.Write("x", this.x);
            builder.Write("y", this.y);
            builder.Write("z", this.z);
            builder.Write("w", this.w);
        }
    }
}
