/*
 * Holds one ball of the simulation: its id, type, live or pocketed state and integer position,
 * plus the pocket and the rail player once it is pocketed. TableManager.CreateBalls builds the
 * balls through the id/position/type constructor. After that, Move and Set shift or place the
 * position, and Pocket and Return switch the state. Serialize and Deserialize carry every field,
 * the pocket data included, under string keys that have to match on both sides.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Multiplayer.Maths;


namespace Drarorel.Multiplayer.Simulation
{


    [Serializable]
    public class Ball : Drarorel.Serialization.Serializable
    {
        private int id;
        private BallTypes type;
        /// <summary>
        /// Neither constructor sets this, so a new ball holds BallState's zero value until Pocket,
        /// Return or Deserialize assigns it.
        /// </summary>
        private BallState state;
        private Vector2i position;
        /// <summary>
        /// Only meaningful after Pocket; read State first, since the value of an earlier pocketing
        /// stays here.
        /// </summary>
        private int pocketID;
        /// <summary>
        /// The user on whose rail the pocketed ball is shown: the shooter who pocketed it.
        /// </summary>
        private long railPlayerID;

        //-----------------------------------------------------------------------------
        public Ball()
        {
            
        }

        //-----------------------------------------------------------------------------
        public Ball( int id, Vector2i position, BallTypes type )
        {
            this.id = id;
            this.position = position;
            this.type = type;
        }

        //-----------------------------------------------------------------------------
        public int ID
        {
            get {
                return id;
            }
        }

        //-----------------------------------------------------------------------------
        public BallTypes Type
        {
            get {
                return type;
            }
        }

        //-----------------------------------------------------------------------------
        public BallState State
        {
            get {
                return state;
            }
        }

        //-----------------------------------------------------------------------------
        public Vector2i Position
        {
            get {
                return position;
            }
        }

        //-----------------------------------------------------------------------------
        public int PocketID
        {
            get {
                return pocketID;
            }
        }

        //-----------------------------------------------------------------------------
        public long RailPlayerID
        {
            get {
                return railPlayerID;
            }
        }

        //-----------------------------------------------------------------------------
        public void Move(int x, int y)
        {
            // A relative move that adds the offsets: Move(5, -3) on a ball at (100, 100) leaves it
            // at (105, 97). Set is the absolute counterpart.
            position.X += x;
            position.Y += y;
        }

        //-----------------------------------------------------------------------------
        public void Pocket(int pocketID)
        {
            state = BallState.Pocketed;
            this.pocketID = pocketID;
        }

        //-----------------------------------------------------------------------------
        public void Pocket(int pocketID, long railPlayerID)
        {
            // Runs the one-argument overload so the state change and pocket id are set in one
            // place. Called on its own, that overload keeps whatever railPlayerID an earlier
            // pocketing left.
            Pocket(pocketID);
            this.railPlayerID = railPlayerID;
        }

        //-----------------------------------------------------------------------------
        public void Return()
        {
            // Only the state flips back; pocketID and railPlayerID keep the values from the last
            // pocketing.
            state = BallState.Live;
        }

        //-----------------------------------------------------------------------------
        public void Set(int x, int y)
        {
            position.X = x;
            position.Y = y;
        }

        //-----------------------------------------------------------------------------
        public override void Serialize( Builder builder )
        {
            // Deserialize reads exactly these keys, so renaming one on a single side breaks the
            // round trip.
            builder.Write("ID",    id);
            builder.Write("type",  type);
            builder.Write("state", state);
            builder.Write("position",  position);
            builder.Write("pocketID",  pocketID);
            builder.Write("railPlayerID",  railPlayerID);
        }

        //-----------------------------------------------------------------------------
        public override void Deserialize( Parser parser )
        {
            id       = parser.ReadInt32 ("ID");
            // Both enums go through ReadEnum with the enum's Type and a cast back, the counterpart
            // of writing the enum values in Serialize.
            type     = (BallTypes)parser.ReadEnum(typeof(BallTypes), "type");
            state    = (BallState)parser.ReadEnum( typeof(BallState), "state" );
            position = parser.Read<Vector2i>("position");
            pocketID = parser.ReadInt32 ("pocketID");
            railPlayerID = parser.ReadInt64 ("railPlayerID");
        }
        
   }
}
