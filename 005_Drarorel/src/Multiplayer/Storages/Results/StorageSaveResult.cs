/*
 * Reports a storage save as a Result with a StorageErrorType, a long index and an expiry TimeSpan,
 * all serialized after the base fields.
 */
using System;
using Drarorel.Results;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Storages.Results
{
    [Serializable]
    public class StorageSaveResult : Result<StorageSaveResult, StorageErrorType>
    {
        private long index;
        private TimeSpan expireTime;

        public StorageSaveResult()
        { }

        /// <summary>
        /// This constructor calls no SetError; the parameterless one leaves index at 0 and
        /// expireTime at TimeSpan.Zero until Deserialize fills them.
        /// </summary>
        public StorageSaveResult(long index, TimeSpan expireTime)
        {
            this.index = index;
            this.expireTime = expireTime;
        }

        public long Index
        {
            get { return index; }
        }

        public TimeSpan ExpireTime
        {
            get { return expireTime; }
        }

        public override void Serialize(Builder builder)
        {
            base.Serialize(builder);
            builder.Write("index", index);
            builder.Write("expireTime", expireTime);
        }

        public override void Deserialize(Parser parser)
        {
            base.Deserialize(parser);
            // Keys and types match Serialize: "index" is read as Int64 and "expireTime" as
            // TimeSpan.
            index = parser.ReadInt64("index");
            expireTime = parser.ReadTimeSpan("expireTime");
        }
    }
}
