/*
 * Wire types for service calls. A request holds a header table plus parameters, either as objects
 * or as raw bytes still to be decoded. A response holds an error and an untyped result field,
 * which the base class serializes by its runtime type. ServiceResponse<T> reads and writes a typed
 * result, while ServiceUnknownResponse keeps the result undecoded (an Unknown for JSON, bytes
 * otherwise) and decodes it later with the format and version it was read with. The base response
 * cannot be deserialized, so reading goes through one of the derived responses.
 */
namespace Drarorel.Runtime.Services
{
    using Drarorel.Collections;
    using Drarorel.Runtime.Extensions;
    using Drarorel.Security;
    using Drarorel.Serialization;
    using System;

    [Serializable]
    public class ServiceRequest : Serializable
    {
        private HeaderTable headers;
        private object[] parameters;
        /// <summary>
        /// Raw parameter bytes are excluded from runtime serialization, and Serialize does not
        /// write them either.
        /// </summary>
        [NonSerialized] private byte[] parametersBytes;
        private string method;

        public ServiceRequest() {
        }

        public ServiceRequest(HeaderTable headers, byte[] parametersBytes) {
            this.headers = headers;
            // The method is copied from the headers so Method still answers if the headers are
            // later set to null.
            this.method = headers.ServiceMethod;
            this.parametersBytes = parametersBytes;
        }

        public ServiceRequest(HeaderTable headers, params object[] parameters) {
            this.headers = headers;
            this.parameters = parameters;
        }

        public HeaderTable Headers {
            get { return headers; }
            internal set { headers = value; }
        }

        public object[] Parameters {
            get { return parameters; }
        }

        public byte[] ParametersBytes {
            get { return parametersBytes; }
            internal set { parametersBytes = value; }
        }

        public string Method {
            get {
                // Headers win when present; the stored method is used only while headers are null.
                return headers != null ? headers.ServiceMethod : method;
            }
            internal set {
                this.method = value;
            }
        }

        public void Clear() {
            headers = null;
            method = null;
            parameters = null;
            parametersBytes = null;
        }

        public override void Serialize(Builder builder) {
            // Only the parameters are written; headers and method are not part of this payload.
            builder.WriteArray("parameters", parameters);
        }

        public override void Deserialize(Parser parser) {
            // The parser must supply a Type[] parameter named types, which ReadArray uses to read
            // the parameters.
            parameters = parser.ReadArray("parameters", parser.Param_GetValue<Type[]>("types"));
        }
    }

    [Serializable]
    public sealed class ServiceError : Serializable
    {
        private ServiceErrorType type;
        private short code;
        private string message;
        private Exception ex;

        public ServiceError() {
        }

        public ServiceError(ServiceErrorType type, short code, Exception ex) {
            this.type = type;
            this.code = code;
            this.message = message ?? type.ToString();
            this.ex = ex;
        }

        public ServiceError(ServiceErrorType type, short code, string message) {
            this.type = type;
            this.code = code;
            // A null message falls back to the type name, so for a type X, ToString then gives X -
            // X.
            this.message = message ?? type.ToString();
        }

        public ServiceErrorType Type {
            get { return type; }
        }

        public short Code {
            get { return code; }
        }

        public string Message {
            get { return message; }
        }

        public override string ToString() {
            return (this.message == null) ? this.type.ToString() : (this.type.ToString() + " - " + this.message);
        }

        public Exception Ex {
            get { return ex; }
        }

        /// <summary>
        /// Only type and message are written, so after Deserialize into a new instance, Code is
        /// zero and Ex is null.
        /// </summary>
        public override void Serialize(Builder builder) {
            builder.Write("type", (Enum)type);
            builder.Write("message", message);
        }

        public override void Deserialize(Parser parser) {
            this.type = (ServiceErrorType)parser.ReadEnum(typeof(ServiceErrorType), "type");
            this.message = parser.ReadString("message", false);
        }
    }

    public class ServiceResponse : Serializable
    {
        protected HeaderTable headers;
        protected ServiceError error;
        protected object bs;

        public ServiceResponse() {
        }

        public HeaderTable Headers {
            get { return headers; }
            internal set { headers = value; }
        }

        public ServiceError Error {
            get { return error; }
            set { error = value; }
        }

        public object Result {
            get { return bs; }
            set { bs = value; }
        }

        public bool HasResult {
            get {
                // An error counts as a result, so a failed call still reports HasResult.
                return (bs != null) || (error != null);
            }
        }

        public virtual void Clear() {
            error = null;
            bs = null;
        }

        public override void Serialize(Builder builder) {
            builder.Write("error", (ISerializable)error);
            this.SerializeResult(builder);
        }

        /// <summary>
        /// Checks run in order and the first match wins: null, Unknown, CustomTable, CustomList,
        /// any non-byte collection, byte arrays, then anything else as ISerializable.
        /// </summary>
        private void SerializeResult(Builder builder) {
            if (bs == null) {
                builder.Write("result", (bs as ISerializable));
                return;
            }
            if (bs is Unknown) {
                builder.Write("result", (Unknown)bs);
                return;
            }
            if (bs is CustomTable) {
                builder.Write("result", bs as CustomTable);
                return;
            }
            if (bs is CustomList) {
                builder.Write("result", bs as CustomList);
                return;
            }
            // A byte[] is itself an ICollection, so it is excluded here to reach the raw-bytes
            // overload below.
            if (bs is System.Collections.ICollection && !(bs is byte[])) {
                builder.WriteArray("result", bs as System.Collections.ICollection);
                return;
            }
            if (bs is byte[]) {
                builder.Write("result", bs as byte[], true);
                return;
            }
            // A value that is not ISerializable becomes null through the as cast and is written as
            // null.
            builder.Write("result", (bs as ISerializable));
        }

        public override void Deserialize(Parser parser) {
            // Reading needs a subclass that knows the result's shape, such as ServiceResponse<T>
            // or ServiceUnknownResponse.
            throw Utilities.ExceptionUtil.CreateNotSupported(this);
        }
    }

    public class ServiceResponse<T> : ServiceResponse where T : ISerializable, new()
    {
        public ServiceResponse() {
        }

        /// <summary>
        /// Hides the base Result with a typed view of the same field, so HasResult and Clear see it.
        /// </summary>
        public T Result {
            // A field holding something other than T reads as default(T), for example after a byte
            // array was stored through the base Result.
            get { return this.bs is T ? (T)this.bs : default(T); }
            set { this.bs = value; }
        }

        public override void Serialize(Builder builder) {
            builder.Write("error", (ISerializable)this.error);
            builder.Write("result", (ISerializable)this.Result);
        }

        public override void Deserialize(Parser parser) {
            this.error = parser.Read<ServiceError>("error");
            this.bs = parser.Read<T>("result");
        }
    }

    public class ServiceUnknownResponse : ServiceResponse
    {
        /// <summary>
        /// Version and format are captured on every Serialize and Deserialize so that GetResult
        /// later decodes with the same settings.
        /// </summary>
        [NonSerialized] private int version;
        [NonSerialized] private ContentFormat format;
        [NonSerialized] private ISerializable resultValue;

        public ServiceUnknownResponse() {
        }

        public string ResultString {
            get {
                return bs is Unknown ? bs.ToString() : null;
            }
        }

        public byte[] ResultBytes {
            get {
                return bs is byte[] ? bs as byte[] : null;
            }
        }

        public T GetResult<T>() where T : ISerializable, new() {
            // The first decoded value is cached, so a later call with another T casts the cached
            // value and throws InvalidCastException unless it is also a T.
            if (resultValue == null) {
                // Bytes decode from ResultBytes; otherwise ResultString is used, which is null
                // unless the field holds an Unknown.
                if (this.bs is byte[]) {
                    this.resultValue = Serialization.Serializer.From<T>(format, this.ResultBytes, version, null);
                } else {
                    this.resultValue = Serialization.Serializer.From<T>(format, this.ResultString, version, null);
                }
            }
            return (T)(object)resultValue;
        }

        public override void Clear() {
            base.Clear();
            // Dropping the cache keeps GetResult from returning a value decoded from an earlier
            // response.
            resultValue = null;
        }

        public override void Serialize(Builder builder) {
            this.version = builder.Version;
            this.format = builder.Format;
            base.Serialize(builder);
        }

        public override void Deserialize(Parser parser) {
            this.version = parser.Version;
            this.format = parser.Format;
            this.resultValue = null;

            this.error = parser.Read<ServiceError>("error");

            // JSON keeps the result as an Unknown value and any other format keeps raw bytes,
            // matching what ResultString and ResultBytes expose.
            if (parser.Format == ContentFormat.Json) {
                this.bs = parser.ReadUnknown("result");
            } else {
                this.bs = parser.ReadBytes("result");
            }
        }
    }
}
