/*
 * Turns a general game product into a specific subtype by parsing the product's ToString text as
 * JSON into a new T.
 */
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Games
{
    public static class BaseProductExtensions
    {
        public static T ToSpecific<T>(this GameProduct gameProduct) where T : GameProduct, new()
        {
            return Serializer.FromJson<T>(gameProduct.ToString());
        }
    }
}
