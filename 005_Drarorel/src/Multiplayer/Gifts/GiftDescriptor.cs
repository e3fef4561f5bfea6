/*
 * Describes a gift: its id, name, type, currency, amount, product, creation time, token
 * expiration, end of validity and rules. Read fills it from a database row, Deserialize fills it
 * from a serialized stream, and Serialize writes it out. The row and the stream use different key
 * names for the id, so the two input paths are not interchangeable. Type and currency travel as
 * 16-bit integers on both paths.
 */
using System;
using System.Text;

using Drarorel;
using Drarorel.Data;
using Drarorel.Serialization;

using Drarorel.Multiplayer;

namespace Drarorel.Multiplayer.Gifts
{
    /// <summary>
    /// It implements ISerializable directly instead of deriving from Serializable, so its Serialize
    /// and Deserialize are plain interface methods, not overrides.
    /// </summary>
    public class GiftDescriptor : IDataReadable, ISerializable
    {
        private int     id          = 0;
        private string  name        = null;
        private GiftTypes   type    = 0;
        private GiftCurrencies  currency = 0;
        private int     amount      = 0;
        private short   productID   = 0;
        private DateTime createdOn  = default(DateTime);
        private int     tokenExpiration = 0;
        private DateTime validTo    = default(DateTime);
        private string  rules       = string.Empty;

        public GiftDescriptor()
        {
        }

        public int ID                   { get { return id; } set { id = value; } }
        public string Name              { get { return name; } set { name = value; } }
        public GiftTypes Type           { get { return type; } set { type = value; } }
        public GiftCurrencies Currency  { get { return currency; } set { currency = value; } }
        public int Amount               { get { return amount; } set { amount = value; } }
        public short ProductID          { get { return productID; } set { productID = value; } }
        /// <summary>
        /// CreatedOn has no setter; only Read or Deserialize fill it, and until then it stays at
        /// default(DateTime).
        /// </summary>
        public DateTime CreatedOn       { get { return createdOn; } }
        public int TokenExpiration      { get { return tokenExpiration; } set { tokenExpiration = value; } }
        public DateTime ValidTo         { get { return validTo; } set { validTo = value; } }
        public string Rules             { get { return rules; } set { rules = value; } }

        public void Read(IDataReader reader)
        {
            // The row column is "giftDescriptorID", while Serialize and Deserialize use the key
            // "id".
            id              = reader.GetInt32("giftDescriptorID");
            name            = reader.GetString("name");
            type            = (GiftTypes)reader.GetInt16("type");
            currency        = (GiftCurrencies)reader.GetInt16("currency");
            amount          = reader.GetInt32("amount");
            productID       = reader.GetInt16("productID");
            createdOn       = reader.GetDateTime("createdOn");
            tokenExpiration = reader.GetInt32("tokenExpiration");
            validTo         = reader.GetDateTime("validTo");
            rules           = reader.GetString("rules");
        }
        public void Serialize(Builder builder)
        {
            builder.Write("id", id);
            builder.Write("name", name);
            // Both enums are narrowed to short here and cast back in Deserialize, so a value must
            // fit in 16 bits to survive the round trip.
            builder.Write("type", (short)type);
            builder.Write("currency", (short)currency);
            builder.Write("amount", amount);
            builder.Write("productID", productID);
            builder.Write("createdOn", createdOn);
            builder.Write("tokenExpiration", tokenExpiration);
            builder.Write("validTo", validTo);
            builder.Write("rules", rules);
        }
        public void Deserialize(Parser parser)
        {
            id = parser.ReadInt32("id");
            name = parser.ReadString("name");
            type = (GiftTypes)parser.ReadInt16("type");
            currency = (GiftCurrencies)parser.ReadInt16("currency");
            amount = parser.ReadInt32("amount");
            productID = parser.ReadInt16("productID");
            createdOn = parser.ReadDateTime("createdOn");
            tokenExpiration = parser.ReadInt32("tokenExpiration");
            validTo = parser.ReadDateTime("validTo");
            rules = parser.ReadString("rules");
        }
    }
}
