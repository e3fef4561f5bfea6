/*
 * Carries loaded storage bytes or a StorageErrorType as a serializable Result; the error
 * constructor leaves Value null, and the bytes constructor sets no error.
 */
using System;
using Drarorel.Results;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Storages.Results
{
    [Serializable]
    public class StorageLoadResult : Result<StorageLoadResult, StorageErrorType>
    {
        private byte[] value;

        public StorageLoadResult()
        { }

        public StorageLoadResult(StorageErrorType error)
        {
            SetError(error);
        }

        public StorageLoadResult(byte[] value)
        {
            this.value = value;
        }

        public byte[] Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public override void Serialize(Builder builder)
        {
            base.Serialize(builder);
            // The base fields are written before the bytes, and Deserialize reads them back in the
            // same order under the same "value" key.
            builder.Write("value", value, false);
        }

        public override void Deserialize(Parser parser)
        {
            base.Deserialize(parser);
            value = parser.ReadBytes("value");
        }
    }
}
