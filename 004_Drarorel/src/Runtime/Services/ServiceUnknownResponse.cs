/*
 * Holds a service result whose type is not known when the message is read. Deserialize keeps the
 * error and the raw result, as Unknown text for JSON or as bytes otherwise, along with the format
 * and version it came in. GetResult later turns that raw result into a typed object and caches it
 * until Clear or the next Deserialize.
 */
using System;

using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Runtime.Services
{
	/// <summary>
	/// 动态未知数据服务响应消息数据包。
	/// </summary>
	public class ServiceUnknownResponse : ServiceResponse
	{
	    /// <summary>
	    /// These describe how the raw result was read, not message content; Serialize and
	    /// Deserialize take them from the builder or parser.
	    /// </summary>
	    [NonSerialized]
        private int version;
        [NonSerialized]
        private ContentFormat format;
        [NonSerialized]
        private ISerializable resultValue;

		/// <summary>
		/// 构造一个Service服务响应消息数据包。
		/// </summary>
		public ServiceUnknownResponse()
		{
		}

        public string ResultString
        {
            get
            {
                // Null when the stored result is not Unknown, e.g. after a non-JSON read stored
                // bytes.
                return cw is Unknown ? cw.ToString() : null;
            }
        }

        public byte[] ResultBytes
        {
            get
            {
                return cw is byte[] ? cw as byte[] : null;
            }
        }

        public T GetResult<T>() where T : ISerializable, new()
        {
            if (resultValue == null)
            {
                // Chooses the bytes or text overload to match what Deserialize stored, using the
                // saved format and version.
                if (cw is byte[])
                {
                    resultValue = Serializer.From<T>(format, ResultBytes, version);
                }
                else
                {
                    resultValue = Serializer.From<T>(format, ResultString, version);
                }
            }
            // Only the first call converts; later calls return the cached object, so a later call
            // with a different T fails this cast.
            return (T)(object)resultValue;
        }

        public override void Clear()
        {
            base.Clear();
            // Dropping the cached result makes the next GetResult convert again.
            resultValue = null;
        }

		public override void Serialize(Builder builder)
		{
            version = builder.Version;
            format = builder.Format;
			base.Serialize(builder);
		}

		public override void Deserialize(Parser parser)
		{
            version = parser.Version;
            format = parser.Format;
            resultValue = null;
            error = parser.Read<ServiceError>("error");
            // JSON keeps the result as Unknown text; every other format keeps raw bytes.
            cw = parser.Format == ContentFormat.Json ? (object)parser.ReadUnknown("result") : parser.ReadBytes("result");
		}
	}
}
