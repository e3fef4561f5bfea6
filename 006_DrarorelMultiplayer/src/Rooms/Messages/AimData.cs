/*
 * A room message that carries an aim as two integer vectors, a direction and a spin. Serialize and
 * Deserialize use the same keys in the same order.
 */
using System;
using Drarorel.Multiplayer.Maths;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms.Messages
{
    [Serializable]
    public class AimData : Serializable
    {
        private Vector2i direction;
        private Vector2i spin;

        public AimData()
        {

        }

        public Vector2i Direction
        {
            get { return direction; }
            set { direction = value; }
        }

        public Vector2i Spin
        {
            get { return spin; }
            set { spin = value; }
        }

        public override void Deserialize(Parser parser)
        {
            direction = parser.Read<Vector2i>("direction");
            spin = parser.Read<Vector2i>("spin");
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("direction", direction);
            builder.Write("spin", spin);
        }
    }
}
