/*
 * Pairs a product id with a chance value, both shorts, as used in a cue package's list of chances.
 * Only the two-argument constructor and Deserialize set them, since the properties have no
 * setters.
 */
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Products
{
    public class ProductChance : ISerializable
    {
        private short productID;
        private short chance;

        public ProductChance() { }

        public ProductChance(short productID, short chance)
        {
            this.productID = productID;
            this.chance = chance;
        }

        public short ProductID
        {
            get { return productID; }
        }

        public short Chance
        {
            get { return chance; }
        }

        public void Serialize(Builder builder)
        {
            builder.Write("productID", productID);
            builder.Write("chance", chance);
        }

        public void Deserialize(Parser parser)
        {
            productID = parser.ReadInt16("productID");
            chance = parser.ReadInt16("chance");
        }
    }
}
