/*
 * Event payload carrying a collection of user products of one product type. It is written as an
 * array under "products" and read back as a collection of the same type.
 */
using System;
using Drarorel.Collections;
using Drarorel.Multiplayer.Users;
using Drarorel.Principal;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Products.Events
{
    [Serializable]
    public sealed class UserProductsEventData<TProduct> : Serializable, IEventData
        where TProduct : UserProduct, new()
    {
        private Collection<TProduct> products;

        public UserProductsEventData()
        {
        }

        public UserProductsEventData(Collection<TProduct> products)
        {
            this.products = products;
        }

        public Collection<TProduct> Products
        {
            get { return products; }
        }

        public override void Serialize(Builder builder)
        {
            builder.WriteArray("products", products);
        }

        public override void Deserialize(Parser parser)
        {
            products = parser.ReadCollection<TProduct>("products");
        }
    }
}
