/*
 * Carries one event of a shot as data: the kind of event, the tick it belongs to, a ball id, a
 * second id and a velocity. All five values are public get/set properties, and they round-trip
 * through Serialize and Deserialize under one-letter keys.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Maths;

namespace Drarorel.Multiplayer.Simulation
{
    [Serializable]
    public class EventData : Serializable
    {
        private ShotEventType  eventType;
        /// <summary>
        /// An int tick count; SimulationData stores its ticks under the same key t.
        /// </summary>
        private int            ticks;
        /// <summary>
        /// Stored as a byte, so only ball ids 0 to 255 fit. The table that TableManager builds uses
        /// ids 0 to 15.
        /// </summary>
        private byte            ballID;
        /// <summary>
        /// A second byte id, written and read the same way as ballID; this class puts no rule on
        /// its value.
        /// </summary>
        private byte            pairId;
        private Vector2i       velocity;


        //-----------------------------------------------------------------------------
        public EventData()
        {
            
            
        }
        
        //-----------------------------------------------------------------------------
        public ShotEventType EventType
        {
            get
            { return this.eventType; }
            set
            { this.eventType = value; }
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
        public byte BallId
        {
            get
            { return this.ballID; }
            set
            { this.ballID = value; }
        }
     
        //-----------------------------------------------------------------------------
        public byte PairId
        {
            get
            { return this.pairId; }
            set
            { this.pairId = value; }
        }

        //-----------------------------------------------------------------------------
        public Vector2i Velocity
        {
            get
            { return this.velocity; }
            set
            { this.velocity = value; }
        }

        //-----------------------------------------------------------------------------
        public override void Deserialize( Parser parser )
        {   
            // These one-letter keys have to stay identical to the ones in Serialize below. The
            // enum is read back through ReadEnum and a cast.
            this.eventType = (ShotEventType) parser.ReadEnum( typeof(ShotEventType), "e" ); 
            this.ticks     = parser.ReadInt32 ( "t" );
            this.ballID    = parser.ReadByte( "b" );
            this.pairId    = parser.ReadByte( "p" );
            this.velocity  = parser.Read<Vector2i>( "v" );
        }
        
        //-----------------------------------------------------------------------------
        public override void Serialize( Builder builder )
        {
            builder.Write("e", this.eventType);
            builder.Write("t", this.ticks);
            builder.Write("b", this.ballID);
            builder.Write("p", this.pairId);
            builder.Write("v", this.velocity);
        }
    }
}
