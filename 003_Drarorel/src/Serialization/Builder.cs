/*
 * Defines the abstract writer side of serialization: a fixed format, a settable version, a
 * parameter table, and typed Write overloads that concrete builders implement. GetFactory maps a
 * ContentFormat to a builder fetched from InstanceProvider, giving the binary builder for Binary
 * and the JSON builder for both Json and Javascript. The Param_ methods give callers named access
 * to the shared parameter table. Write(object) sends a boxed value to the typed overload that
 * matches its runtime type.
 */
using System;
using System.Collections.Generic;

namespace Drarorel.Serialization {
    using Runtime;
    using Collections;
    using System.Collections;
    using Serialization.Binary;
    using Serialization.Json;
    /// <summary>
    /// Build a transmittable byte array from IActionPacket instance.
    /// </summary>
    public abstract class Builder : Poolable {
        /// <summary>
        /// format is set only in the constructor; parameters is a table owned by this instance that
        /// the Param_ methods read and change.
        /// </summary>
        protected ContentFormat format;
        protected int version;
        protected CustomTable parameters;

        public ContentFormat Format { get { return format; } }
        public int Version { get { return version; } set { version = value; } }
        protected CustomTable Parameters { get { return parameters; } set { parameters = value; } }


        /// <summary>
        /// Each builder starts with its own empty parameter table.
        /// </summary>
        protected Builder(ContentFormat cf) {
            this.format = cf;
            this.parameters = new CustomTable();
        }

        #region GetFactory
        /// <summary>
        /// Json and Javascript share JsonBuilder; any other value throws NotSupportedException
        /// naming the format.
        /// </summary>
        public static Builder GetFactory(ContentFormat format) {
            switch (format) {
                case ContentFormat.Binary: return InstanceProvider.Get<BinaryBuilder>();
                case ContentFormat.Json:
                case ContentFormat.Javascript: return InstanceProvider.Get<JsonBuilder>();
                default:
                    throw new NotSupportedException(string.Format("Serializer type '{0}' not supported!", format));
            }
        }
        #endregion

        #region Param_Add
        public void Param_Add(string name, object value) {
            this.parameters.Add(name, value);
        }
        #endregion

        #region Param_Contains
        public bool Param_Contains(string name) {
            return parameters.ContainsKey(name);
        }
        #endregion

        #region Param_GetValue
        /// <summary>
        /// A stored null gives default(T). Otherwise the value is cast directly, so a boxed int
        /// read as long throws InvalidCastException rather than being converted.
        /// </summary>
        public T Param_GetValue<T>(string name) {
            var val = parameters[name];
            return val == null ? default(T) : (T)val;
        }
        #endregion

        #region Param_Remove
        public bool Param_Remove(string name) {
            return parameters.Remove(name);
        }
        #endregion

        #region ToString [override]
        /// <summary>
        /// Builders produce bytes, so a text form is not supported.
        /// </summary>
        public override string ToString() {
            throw new NotSupportedException();
        } 
        #endregion

        #region Serialize [abstract]
        /// <summary>
        /// Implementations serialize value under the given version; the parameter table argument is
        /// optional.
        /// </summary>
        public abstract void Serialize(int version, ISerializable value, CustomTable paramsters = null);

        /// <summary>
        /// Build byte array with assigned content.
        /// </summary>
        /// <returns>Return byte array which is result of serialized packet-content data.</returns>
        public abstract byte[] ToBytes();
        /// <summary>
        /// Build byte array with assigned content.
        /// </summary>
        /// <returns>Return empty byte array and push data to parameter.</returns>
        public abstract void ToStream(ref BinaryStream output);
        #endregion

        #region Write+ [abstract]
        /// <summary>
        /// These abstract writers match the parser's readers, and Write(object) below routes values
        /// to them by runtime type.
        /// </summary>
        public abstract void WriteArray(string name, ICollection value);
        public abstract void WriteCollection<T>(string name, Collection<T> value) where T : ISerializable;
        public abstract void WriteCollectionString(string name, Collection<string> value);
        public abstract void WriteCollectionInt64(string name, Collection<long> value);
        public abstract void WriteCollectionInt32(string name, Collection<int> value);
        public abstract void WriteCollectionInt16(string name, Collection<short> value);
        public abstract void Write(string name, CustomTable value);
        public abstract void Write(string name, CustomList value);
        public abstract void WriteTable(string name, IDictionary value);
        public abstract void Write<TKey, TValue>(string name, IDictionary<TKey, TValue> value);
        public abstract void Write(string name, ISerializable value);
        public abstract void Write(string name, Identifier value);
        public abstract void Write(string name, DateTime value);
        public abstract void Write(string name, TimeSpan value);
        public abstract void Write(string name, Unknown value);
        public abstract void Write(string name, string value);
        public abstract void Write(string name, double value);
        public abstract void Write(string name, float value);
        public abstract void Write(string name, long value);
        public abstract void Write(string name, int value);
        public abstract void Write(string name, short value);
        public abstract void Write(string name, byte value);
        public abstract void Write(string name, char value);
        public abstract void Write(string name, bool value);
        public abstract void Write(string name, Enum value);
        public abstract void Write(string name, byte[] value, bool isObject = false);
        /// <summary>
        /// The type tests run in order and the first match wins. byte[] and CustomList are tested
        /// before ICollection, which arrays implement, and CustomTable before IDictionary, so each
        /// reaches its own overload. Null goes to the ISerializable overload. A value that matches
        /// none of the tests, such as a boxed uint, throws NotSupportedException naming its full
        /// type.
        /// </summary>
        public virtual void Write(string name, object value) {
            if (value == null) Write(name, (ISerializable)null);
            else if (value is CustomTable) Write(name, value as CustomTable);
            else if (value is IDictionary) WriteTable(name, value as IDictionary);
            else if (value is byte[]) Write(name, value as byte[]);
            else if (value is CustomList) Write(name, value as CustomList);
            else if (value is ICollection) WriteArray(name, value as ICollection);
            else if (value is string) Write(name, (string)value);
            else if (value is Identifier) Write(name, (Identifier)value);
            else if (value is DateTime) Write(name, (DateTime)value);
            else if (value is TimeSpan) Write(name, (TimeSpan)value);
            else if (value is Enum) Write(name, (Enum)value);
            else if (value is double) Write(name, (double)value);
            else if (value is float) Write(name, (float)value);
            else if (value is long) Write(name, (long)value);
            else if (value is int) Write(name, (int)value);
            else if (value is short) Write(name, (short)value);
            else if (value is byte) Write(name, (byte)value);
            else if (value is char) Write(name, (char)value);
            else if (value is bool) Write(name, (bool)value);
            else if (value is Unknown) Write(name, (Unknown)value);
            else if (value is ISerializable) Write(name, value as ISerializable);
            else throw new NotSupportedException(string.Format("Not supported type for serialization: '{0}'!", value.GetType().FullName));
        }
        #endregion
    }
}
