/*
 * Holds one gift hand-off: the sender (a numeric user ID), the recipient (a string ID), the gift
 * descriptor it names, the token string, and creation, expiration and receipt stamps with their
 * counters. The same nine fields travel three ways: Read fills them from an IDataReader, Serialize
 * writes them to a Builder, and Deserialize fills them from a Parser. All three use identical key
 * names, so a token written by Serialize reads back through Deserialize, and a data row with those
 * column names loads through Read. Plain properties expose each field without checks.
 */
using System;
using Drarorel.Data;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Gifts
{
    public class GiftToken : IDataReadable, ISerializable
    {
        private string token;
        private long fromUserID;
        /// <summary>
        /// The recipient ID is a string, unlike the long sender ID, and starts as "0" until it is
        /// set or loaded.
        /// </summary>
        private string toUserID = "0";
        private int giftDescriptorID;

        private DateTime createdOn;
        /// <summary>
        /// DateTime.MinValue stands for an expiration time that has not been set; Read and
        /// Deserialize overwrite it with whatever the source holds.
        /// </summary>
        private DateTime expirationTime = DateTime.MinValue;
        private int expirationCount;

        /// <summary>
        /// Like expirationTime, this stays at DateTime.MinValue until a receipt time is assigned or
        /// loaded.
        /// </summary>
        private DateTime receivedTime = DateTime.MinValue;
        private int receivedCount;

        public GiftToken()
        {
        }

        public long FromUserID
        {
            get { return fromUserID; }
            set { fromUserID = value; }
        }

        public string ToUserID
        {
            get { return toUserID; }
            set { toUserID = value; }
        }

        public int GiftDescriptorID
        {
            get { return giftDescriptorID; }
            set { giftDescriptorID = value; }
        }

        public string Token
        {
            get { return token; }
            set { token = value; }
        }

        public DateTime CreatedOn
        {
            get { return createdOn; }
            set { createdOn = value; }
        }

        public DateTime ExpirationTime
        {
            get { return expirationTime; }
            set { expirationTime = value; }
        }

        public int ExpirationCount
        {
            get { return expirationCount; }
            set { expirationCount = value; }
        }

        public DateTime ReceivedTime
        {
            get { return receivedTime; }
            set { receivedTime = value; }
        }

        public int ReceivedCount
        {
            get { return receivedCount; }
            set { receivedCount = value; }
        }

        /// <summary>
        /// Loads every field from a data reader by name and overwrites the defaults. The key names
        /// must match those in Serialize and Deserialize for the three paths to agree.
        /// </summary>
        public void Read(Data.IDataReader reader)
        {
            fromUserID = reader.GetInt64("fromUserID");
            toUserID = reader.GetString("toUserID", false);
            giftDescriptorID = reader.GetInt32("giftDescriptorID");
            token = reader.GetString("token", false);

            createdOn = reader.GetDateTime("createdOn");
            expirationTime = reader.GetDateTime("expirationTime");
            expirationCount = reader.GetInt32("expirationCount");

            receivedTime = reader.GetDateTime("receivedTime");
            receivedCount = reader.GetInt32("receivedCount");
        }

        public void Serialize(Builder builder)
        {
            builder.Write("fromUserID", fromUserID);
            builder.Write("toUserID", toUserID);
            builder.Write("giftDescriptorID", giftDescriptorID);
            builder.Write("token", token);

            builder.Write("createdOn", createdOn);
            builder.Write("expirationTime", expirationTime);
            builder.Write("expirationCount", expirationCount);

            builder.Write("receivedTime", receivedTime);
            builder.Write("receivedCount", receivedCount);
        }

        public void Deserialize(Parser parser)
        {
            fromUserID = parser.ReadInt64("fromUserID");
            toUserID = parser.ReadString("toUserID", false);
            giftDescriptorID = parser.ReadInt32("giftDescriptorID");
            token = parser.ReadString("token", false);

            createdOn = parser.ReadDateTime("createdOn");
            expirationTime = parser.ReadDateTime("expirationTime");
            expirationCount = parser.ReadInt32("expirationCount");

            receivedTime = parser.ReadDateTime("receivedTime");
            receivedCount = parser.ReadInt32("receivedCount");
        }
    }
}
