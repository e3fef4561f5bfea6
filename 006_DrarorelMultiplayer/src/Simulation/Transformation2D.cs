/*
 * Holds a 2D integer position and a Quaternion rotation as one serializable value. Nothing changes
 * it after construction except Deserialize, which overwrites both.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Multiplayer.Maths;

namespace Drarorel.Multiplayer.Simulation
{
//    Path    Datatype
//    d       Vector2i
//    r       Quaternion
    [Serializable]
    public class Transformation2D : Serializable
    {
        private Vector2i position;
        /// <summary>
        /// Stored and transferred as is; nothing here converts or normalizes it.
        /// </summary>
        private Quaternion rotation;

        //-----------------------------------------------------------------------------
        public Transformation2D()
        {
            
        }
        
        //-----------------------------------------------------------------------------
        public Transformation2D( Vector2i position, Quaternion rotation )
        {
            // The only way to give a new instance values, since both properties are read-only.
            this.position = position;
            this.rotation = rotation;
        }
        
        //-----------------------------------------------------------------------------
        public Vector2i Position
        {
            get
            { return this.position; }
        }

        //-----------------------------------------------------------------------------
        public Quaternion Rotation
        {
            get
            { return this.rotation; }
        }

        //-----------------------------------------------------------------------------
        public override void Deserialize( Parser parser )
        {   
            // Keys d and r, as the table above lists, have to match Serialize. SimulationData
            // nests this object under its own key tr.
            this.position = parser.Read<Vector2i>( "d" );
            this.rotation = parser.Read<Quaternion>( "r" );
        }
        
        //-----------------------------------------------------------------------------
        public override void Serialize( Builder builder )
        {
            builder.Write("d", this.position);
            builder.Write("r", this.rotation);
        }
    }
}
