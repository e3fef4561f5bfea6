/*
 * Pairs a tick count with a Transformation2D and serializes both, with the transform nested as a
 * whole object under key tr.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Multiplayer.Maths;
using Drarorel.Diagnostics;


namespace Drarorel.Multiplayer.Simulation
{
    [Serializable]
    public class SimulationData : Serializable
    {
        private int ticks;
        /// <summary>
        /// The constructor leaves this null; it only gets a value through the Transform setter or
        /// Deserialize.
        /// </summary>
        private Transformation2D transform;

        //-----------------------------------------------------------------------------
        public SimulationData()
        {
            
        }

        
        //-----------------------------------------------------------------------------
        public int Ticks
        {
            get
            { return this.ticks; }
            set
            { this.ticks = value; }
        }

        //-----------------------------------------------------------------------------
        public Transformation2D Transform
        {
            get
            { return this.transform; }
            set
            { this.transform = value; }
        }
        
   
        //-----------------------------------------------------------------------------
        public override void Deserialize( Parser parser )
        {   
            // Keys t and tr have to match Serialize. The transform is parsed as a complete
            // Transformation2D, which reads its own d and r keys.
            this.ticks     = parser.ReadInt32 ( "t" );
            this.transform = parser.Read<Transformation2D>( "tr" );
        }
        
        //-----------------------------------------------------------------------------
        public override void Serialize( Builder builder )
        {
            builder.Write("t", this.ticks);
            builder.Write("tr", this.transform);
        }
    }
}
