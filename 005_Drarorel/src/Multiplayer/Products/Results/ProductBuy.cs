/*
 * Result payload for buying a product: it holds the single bought product, written and read under
 * the key "product".
 */
using System;
using Drarorel.Multiplayer.Users;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Products.Results
{
    [Serializable]
    public class ProductBuy<TProduct> : Serializable where TProduct : UserProduct, new()
    {
        private TProduct product;

        public ProductBuy()
        {
        }

        public ProductBuy(TProduct product)
        {
            this.product = product;
        }

        public TProduct Product
        {
            get { return product; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("product", product);
        }

        public override void Deserialize(Parser parser)
        {
            product = parser.Read<TProduct>("product");
        }
    }
}
